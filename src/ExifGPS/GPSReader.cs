/*
 * Reads EXIF GPS tags from a GDI+ bitmap and turns them into hemisphere signs, decimal degrees and
 * degree-minute-second text. Each constructor ends with one System.Drawing bitmap in gpsBitmap,
 * and WPF images are first re-encoded to an in-memory JPEG. Every reader looks up its tag by
 * numeric ID in the bitmap's property list and returns a sentinel ("-1", -1 or 0) when the tag is
 * absent. Coordinates come back unsigned, and the sign is read separately through the Ref methods.
 * The DMS formatters build on dGPSLatitude and dGPSLongitude.
 */
using System;
using System.Text;
using System.Drawing;

namespace ExifGPS
{
    public class GPSReader
    {
        /// <summary>
        /// The only state in the class. Every reader queries this bitmap's property list, so all
        /// results come from the image given to whichever constructor ran.
        /// </summary>
        private System.Drawing.Bitmap gpsBitmap;

        /// <summary>
        /// Wraps the caller's bitmap without re-encoding it, so tags are read from it as it stands.
        /// </summary>
        public GPSReader(System.Drawing.Bitmap bmp)
        {
            gpsBitmap = bmp;
        }

        public GPSReader(System.Windows.Media.Imaging.BitmapSource source)
        {
            // Re-encodes the WPF image as JPEG in memory so GDI+ can open it as a System.Drawing
            // bitmap. The JPEG encoder keeps the image's JPEG metadata with its GPS tags. The stream
            // stays open, because GDI+ reads it for the whole life of the bitmap.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Windows.Media.Imaging.BitmapEncoder encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(source));
            encoder.Save(ms);

            gpsBitmap = new System.Drawing.Bitmap(ms);
        }

        /// <summary>
        /// Same in-memory JPEG round trip as the BitmapSource constructor, except the frame goes to
        /// the encoder as it is instead of being wrapped by BitmapFrame.Create first.
        /// </summary>
        public GPSReader(System.Windows.Media.Imaging.BitmapFrame frame)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Windows.Media.Imaging.BitmapEncoder encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            encoder.Frames.Add(frame);
            encoder.Save(ms);

            gpsBitmap = new System.Drawing.Bitmap(ms);
        }

        /// <summary>
        /// Joins every byte of tag 0 with a dot after each one, so bytes 2, 2, 0, 0 give "2.2.0.0."
        /// with a trailing dot. Returns "-1" when the tag is missing.
        /// </summary>
        private string GPSVersionID
        {
            get
            {
                const int GpsVer = 0; //GPSVersionID
                int[] data = gpsBitmap.PropertyIdList; //get all ids'  

                int found = Array.IndexOf(data, GpsVer);
                if (found == -1)
                    return "-1"; //not found version  

                // The index found in PropertyIdList is reused on PropertyItems, which relies on
                // both arrays listing the properties in the same order.
                System.Drawing.Imaging.PropertyItem pt = gpsBitmap.PropertyItems[found];
                string result = "";
                for (int i = 0; i < pt.Len; i++)
                    result += pt.Value[i].ToString() + ".";

                return result;
            }

        }
        /// <summary>  
        /// Latitude Ref (eg: N)  
        /// </summary>  
        /// <returns></returns>  
        public string sGPSLatitudeRef()
        {
            // Tag 1 is GPSLatitudeRef, an ASCII tag, so decode_exifid returns its text without the
            // trailing NUL, e.g. "N" or "S".
            const int LatT = 1;
            string s = decode_exifid(gpsBitmap, LatT);
            if (s != "-1")
                return s;

            return "-1"; //not found Ref
        }
        /// <summary>  
        /// Latitude Ref (eg: 1 or -1)  
        /// </summary>  
        /// <returns></returns>  
        public int iGPSLatitudeRef()
        {
            const int LatT = 1;
            string s = decode_exifid(gpsBitmap, LatT);
            if (s != "-1")
            {
                // Any found value other than "N" counts as south and gives -1. The 0 below means
                // the tag is absent, so callers can tell "unknown" apart from a hemisphere.
                if (s == "N") return 1;
                else return -1;
            }

            return 0; //not found Ref
        }
        /// <summary>  
        /// Latitude (eg: 52.080)  
        /// </summary>  
        /// <returns></returns>  
        public string sGPSLatitude()
        {
            // Tag 2 holds three rationals for degrees, minutes and seconds. Each is a 4-byte
            // numerator followed by a 4-byte denominator, 24 bytes in all.
            const int Lat = 2;
            int[] data = gpsBitmap.PropertyIdList; //get all ids'  

            int found = Array.IndexOf(data, Lat);
            if (found == -1)
                return "-1"; //not found Latitude  

            System.Drawing.Imaging.PropertyItem pt = gpsBitmap.PropertyItems[found];

            //For Calculating Latitude  
            double GPSLat0 = BitConverter.ToUInt32(pt.Value, 0);
            // Numerators are held as double so each division below is floating point. Denominators
            // stay UInt32 and are widened by the division.
            UInt32 GPSLat1 = BitConverter.ToUInt32(pt.Value, 4);
            double GPSLat2 = BitConverter.ToUInt32(pt.Value, 8);
            UInt32 GPSLat3 = BitConverter.ToUInt32(pt.Value, 12);
            double GPSLat4 = BitConverter.ToUInt32(pt.Value, 16);
            UInt32 GPSLat5 = BitConverter.ToUInt32(pt.Value, 20);


            //Calculating exif Latitude  
            double GPSLatitude = 0;
            // A pair whose numerator and denominator are both zero is skipped so that 0/0 does not
            // add NaN. Example: 52/1, 4/1, 48/1 gives 52 + 4/60 + 48/3600 = 52.08.
            if (GPSLat1 != 0 || GPSLat0 != 0)
                GPSLatitude += GPSLat0 / GPSLat1;
            if (GPSLat3 != 0 || GPSLat2 != 0)
                GPSLatitude += ((GPSLat2 / GPSLat3) / 60);
            if (GPSLat5 != 0 || GPSLat4 != 0)
                GPSLatitude += ((GPSLat4 / GPSLat5) / 3600);

            // Formatted with the current culture, so the decimal separator follows the thread's
            // culture settings.
            return GPSLatitude.ToString();
        }

        /// <summary>  
        /// Latitude (eg: 52.080)  
        /// </summary>  
        /// <returns></returns>  
        public double dGPSLatitude()
        {
            // Same decoding as sGPSLatitude but returns the number. It is non-negative when the
            // tag exists and -1 when it does not; the hemisphere sign has to come from
            // iGPSLatitudeRef.
            const int Lat = 2;
            int[] data = gpsBitmap.PropertyIdList; //get all ids'  

            int found = Array.IndexOf(data, Lat);
            if (found == -1)
                return -1;

            System.Drawing.Imaging.PropertyItem pt = gpsBitmap.PropertyItems[found];

            //For Calculating Latitude  
            double GPSLat0 = BitConverter.ToUInt32(pt.Value, 0);
            UInt32 GPSLat1 = BitConverter.ToUInt32(pt.Value, 4);
            double GPSLat2 = BitConverter.ToUInt32(pt.Value, 8);
            UInt32 GPSLat3 = BitConverter.ToUInt32(pt.Value, 12);
            double GPSLat4 = BitConverter.ToUInt32(pt.Value, 16);
            UInt32 GPSLat5 = BitConverter.ToUInt32(pt.Value, 20);


            //Calculating exif Latitude  
            double GPSLatitude = 0;
            if (GPSLat1 != 0 || GPSLat0 != 0)
                GPSLatitude += GPSLat0 / GPSLat1;
            if (GPSLat3 != 0 || GPSLat2 != 0)
                GPSLatitude += ((GPSLat2 / GPSLat3) / 60);
            if (GPSLat5 != 0 || GPSLat4 != 0)
                GPSLatitude += ((GPSLat4 / GPSLat5) / 3600);

            return GPSLatitude;
        }

        #region DMS string functions
        /// <summary>
        /// Formats dGPSLatitude as whole degrees, two-digit minutes, and seconds with two-digit
        /// hundredths.
        /// </summary>
        public string sGPSLatitudeString()
        {

            double dLatitude = dGPSLatitude();

            // Works in hundredths of an arcsecond. 52.08 becomes 18748800; sec = 187488 % 60 = 48,
            // min = 3124 % 60 = 4, deg = 52, hundredths = 0, giving 52° 04' 48.00".
            double di = Math.Round(dLatitude * 360000);
            double sec = (Math.Floor(di / 100) % 60);
            double min = (Math.Floor(di / 6000) % 60);
            double deg = Math.Floor((di / 360000));
            di %= 100;
            String sMin = min.ToString();
            String sSek = sec.ToString();
            String sMsek = di.ToString();
            // Pads minutes, seconds and hundredths below 10 with a leading zero so each part is
            // two digits.
            if (min < 10)
                sMin = "0" + min.ToString();
            if (sec < 10)
                sSek = "0" + sec.ToString();
            if (di < 10)
                sMsek = "0" + di.ToString();
            String sLatitude = deg.ToString() + "° " + sMin + "' " + sSek + "." + sMsek + "\"";

            return sLatitude;
        }
        #endregion

        /// <summary>  
        /// Longitude Ref (eg: E for +, W or -)  
        /// </summary>  
        /// <returns></returns>  
        public string sGPSLongitudeRef()
        {
            // Tag 3 is GPSLongitudeRef, decoded as ASCII like the latitude ref, e.g. "E" or "W".
            const int LongT = 3;
            string s = decode_exifid(gpsBitmap, LongT);
            if (s != "-1")
                return s;

            return "-1"; //not found Ref
        }
        /// <summary>  
        /// Longitude Ref (eg: E for +, W or -)  
        /// </summary>  
        /// <returns></returns>  
        public int iGPSLongitudeRef()
        {
            const int LongT = 3;
            string s = decode_exifid(gpsBitmap, LongT);
            if (s != "-1")
            {
                // Only "E" maps to 1 and any other found value gives -1. The 0 below means the tag
                // is absent.
                if (s == "E") return 1;
                else return -1;
            }

            return 0; //not found Ref
        }
        /// <summary>  
        /// Longitude (eg: 52.080)  
        /// </summary>  
        /// <returns></returns>  
        public string sGPSLongitude()
        {
            // Tag 4 has the same 24-byte degrees-minutes-seconds rational layout as tag 2 and is
            // decoded the same way.
            const int Long = 4;
            int[] data = gpsBitmap.PropertyIdList; //get all ids'  

            int found = Array.IndexOf(data, Long);
            if (found == -1)
                return "-1"; //not found Longitude  

            System.Drawing.Imaging.PropertyItem pt = gpsBitmap.PropertyItems[found];

            //For Calculating Longitude  
            double GPSLong0 = BitConverter.ToUInt32(pt.Value, 0);
            UInt32 GPSLong1 = BitConverter.ToUInt32(pt.Value, 4);
            double GPSLong2 = BitConverter.ToUInt32(pt.Value, 8);
            UInt32 GPSLong3 = BitConverter.ToUInt32(pt.Value, 12);
            double GPSLong4 = BitConverter.ToUInt32(pt.Value, 16);
            UInt32 GPSLong5 = BitConverter.ToUInt32(pt.Value, 20);

            //Calculating Longitude  
            double GPSLongitude = 0;
            if (GPSLong1 != 0 || GPSLong0 != 0)
                GPSLongitude += GPSLong0 / GPSLong1;
            if (GPSLong3 != 0 || GPSLong2 != 0)
                GPSLongitude += ((GPSLong2 / GPSLong3) / 60);
            if (GPSLong5 != 0 || GPSLong4 != 0)
                GPSLongitude += ((GPSLong4 / GPSLong5) / 3600);

            return GPSLongitude.ToString();
        }

        /// <summary>  
        /// Longitude (eg: 52.080)  
        /// </summary>  
        /// <returns></returns>  
        public double dGPSLongitude()
        {
            // Returns the unsigned longitude, or -1 when tag 4 is missing. The sign comes from
            // iGPSLongitudeRef.
            const int Long = 4;
            int[] data = gpsBitmap.PropertyIdList; //get all ids'  

            int found = Array.IndexOf(data, Long);
            if (found == -1)
                return -1;

            System.Drawing.Imaging.PropertyItem pt = gpsBitmap.PropertyItems[found];

            //For Calculating Longitude  
            double GPSLong0 = BitConverter.ToUInt32(pt.Value, 0);
            UInt32 GPSLong1 = BitConverter.ToUInt32(pt.Value, 4);
            double GPSLong2 = BitConverter.ToUInt32(pt.Value, 8);
            UInt32 GPSLong3 = BitConverter.ToUInt32(pt.Value, 12);
            double GPSLong4 = BitConverter.ToUInt32(pt.Value, 16);
            UInt32 GPSLong5 = BitConverter.ToUInt32(pt.Value, 20);

            //Calculating Longitude  
            double GPSLongitude = 0;
            if (GPSLong1 != 0 || GPSLong0 != 0)
                GPSLongitude += GPSLong0 / GPSLong1;
            if (GPSLong3 != 0 || GPSLong2 != 0)
                GPSLongitude += ((GPSLong2 / GPSLong3) / 60);
            if (GPSLong5 != 0 || GPSLong4 != 0)
                GPSLongitude += ((GPSLong4 / GPSLong5) / 3600);

            return GPSLongitude;
        }

        #region DMS string functions
        public string sGPSLongitudeString()
        {

            double dLongitude = dGPSLongitude();

            // Same hundredths-of-arcsecond arithmetic as sGPSLatitudeString. For example, 13.5
            // becomes 4860000, giving sec 0, min 30, deg 13, so 13° 30' 00.00".
            double di = Math.Round(dLongitude * 360000);
            double sec = (Math.Floor(di / 100) % 60);
            double min = (Math.Floor(di / 6000) % 60);
            double deg = Math.Floor((di / 360000));
            di %= 100;
            String sMin = min.ToString();
            String sSek = sec.ToString();
            String sMsek = di.ToString();
            if (min < 10)
                sMin = "0" + min.ToString();
            if (sec < 10)
                sSek = "0" + sec.ToString();
            if (di < 10)
                sMsek = "0" + di.ToString();
            String sLongitude = deg.ToString() + "° " + sMin + "' " + sSek + "." + sMsek + "\"";
            return sLongitude;

        }
        #endregion

        /// <summary>
        /// Help function to decode some exif id's.
        /// </summary>
        /// <param name="bitmap">Bitmap from file</param>
        /// <param name="id">ID of exif property to decode</param>
        /// <returns>If could decode then string cotaining data, else -1</returns>
        private string decode_exifid(System.Drawing.Bitmap bitmap, int id)
        {

            // Any exception while reading the property ends in the catch and yields "-1". One
            // example is a value array too short for the conversion.
            try
            {
                int[] PropList = bitmap.PropertyIdList;
                int found = Array.IndexOf(PropList, id);
                if (found == -1) return "-1";


                System.Drawing.Imaging.PropertyItem pt = bitmap.PropertyItems[found];
                // Type codes follow the EXIF/TIFF field types: 1 BYTE, 2 ASCII, 3 SHORT, 4 LONG, 7
                // UNDEFINED. Any other type, such as the rationals in tags 2 and 4, falls through
                // to "-1".
                if (pt.Type == 1)
                {
                    // Reads the first two bytes as a UTF-16 char and returns its numeric code as
                    // decimal text.
                    return ((int)BitConverter.ToChar(pt.Value, 0)).ToString();
                }
                else if (pt.Type == 2)
                {
                    // Drops the final byte, the NUL terminator of an EXIF ASCII value, so "N\0"
                    // becomes "N".
                    return Encoding.ASCII.GetString(pt.Value, 0, pt.Len - 1);
                }
                else if (pt.Type == 3)
                {
                    return BitConverter.ToUInt16(pt.Value, 0).ToString();
                }
                else if (pt.Type == 4)
                {
                    return BitConverter.ToUInt32(pt.Value, 0).ToString();
                }
                else if (pt.Type == 7)
                {
                    return Encoding.ASCII.GetString(pt.Value, 0, pt.Len - 1);
                }
                return "-1";
            }
            catch
            {
                return "-1";
            }
        }

        /// <summary>
        /// Converts a decimal-degree string, such as the output of sGPSLatitude, to the same DMS
        /// text that sGPSLatitudeString builds.
        /// </summary>
        public string deg2dms(string deg2)
        {
            // Parsed with the current culture. Text that is not a number makes double.Parse throw,
            // and nothing here catches it.
            double deg = double.Parse(deg2);

            double di = Math.Round(deg * 360000);
            double sec = (Math.Floor(di / 100) % 60);
            double min = (Math.Floor(di / 6000) % 60);
            double wholeDeg = Math.Floor((di / 360000));
            di %= 100;
            String sMin = min.ToString();
            String sSek = sec.ToString();
            String sMsek = di.ToString();
            if (min < 10)
                sMin = "0" + min.ToString();
            if (sec < 10)
                sSek = "0" + sec.ToString();
            if (di < 10)
                sMsek = "0" + di.ToString();
            String szGPS = wholeDeg.ToString() + "° " + sMin + "' " + sSek + "." + sMsek + "\"";
            
            return szGPS;
        }

    }
}
