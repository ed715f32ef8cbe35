using System.Drawing;
using System.IO;
using ExifGPS;
using HDX4ImageProcessor;

namespace PhotoFileListData
{
    /// <summary>
    /// What the image information shows of the loaded photo.
    /// </summary>
    public class PhotoFileListItem
    {
        public string FileName { get; private set; }

        public string Folder { get; private set; }

        /// <summary>
        /// Size of the file in bytes.
        /// </summary>
        public long FileSize { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// The rotation angle the proxy had when the photo loaded.
        /// </summary>
        public int Angle { get; private set; }

        /// <summary>
        /// GPS latitude as degrees, minutes and seconds with its reference (N or S); empty where
        /// the photo has no GPS tags.
        /// </summary>
        public string Latitude { get; private set; }

        /// <summary>
        /// GPS longitude as degrees, minutes and seconds with its reference (E or W); empty where
        /// the photo has no GPS tags.
        /// </summary>
        public string Longitude { get; private set; }

        /// <summary>
        /// Fills this item in place from the photo file and the proxy that loaded it.
        /// </summary>
        public void SetFromFilename(string filename, HDX4ImageProcessorProxy proxy)
        {
            FileInfo fileInfo = new FileInfo(filename);
            FileName = fileInfo.Name;
            Folder = fileInfo.DirectoryName;
            FileSize = fileInfo.Length;
            Width = proxy.SourceImage.PixelWidth;
            Height = proxy.SourceImage.PixelHeight;
            Angle = proxy.CurrentRotationAngle;

            using (Bitmap bitmap = new Bitmap(filename))
            {
                GPSReader gpsReader = new GPSReader(bitmap);
                Latitude = (gpsReader.dGPSLatitude() < 0) ? "" : gpsReader.sGPSLatitudeString() + " " + gpsReader.sGPSLatitudeRef();
                Longitude = (gpsReader.dGPSLongitude() < 0) ? "" : gpsReader.sGPSLongitudeString() + " " + gpsReader.sGPSLongitudeRef();
            }
        }
    }
}
