/*
 * Tests GPSReader against two sample JPEGs loaded from the working folder, and a null bitmap. The
 * cases are a south-west position, a photo without GPS tags, and the degree formatter. The
 * not-found answers are "-1" strings, -1 doubles and 0 signed refs; PhotoFileListItem tests the -1
 * doubles with dGPSLatitude() < 0.
 */
using System.Drawing;
using ExifGPS;
using Xunit;

namespace PhotoLite.Tests
{
    public class GPSReaderTests
    {
        [Fact]
        public void ReadsTheSouthWestPositionOfAPhoto()
        {
            using (Bitmap bitmap = new Bitmap("gps_south_west.jpg"))
            {
                GPSReader reader = new GPSReader(bitmap);

                Assert.Equal("S", reader.sGPSLatitudeRef());
                // The integer ref carries the sign, -1 for S and W. The degree values stay
                // positive, as the checks below show.
                Assert.Equal(-1, reader.iGPSLatitudeRef());
                Assert.Equal("W", reader.sGPSLongitudeRef());
                Assert.Equal(-1, reader.iGPSLongitudeRef());

                // For example, 33 + 51/60 + 54.36/3600 = 33 + 0.85 + 0.0151 = 33.8651 degrees,
                // compared to 9 decimal places.
                Assert.Equal(33 + 51 / 60.0 + 54.36 / 3600, reader.dGPSLatitude(), 9);
                Assert.Equal(151 + 12 / 60.0 + 36 / 3600.0, reader.dGPSLongitude(), 9);
                // The string form is just the double's ToString, so it follows the current
                // culture's decimal separator.
                Assert.Equal(reader.dGPSLatitude().ToString(), reader.sGPSLatitude());
                Assert.Equal(reader.dGPSLongitude().ToString(), reader.sGPSLongitude());

                Assert.Equal("33° 51' 54.36\"", reader.sGPSLatitudeString());
                Assert.Equal("151° 12' 36.00\"", reader.sGPSLongitudeString());
                // deg2dms turns the decimal string back into the same text as sGPSLatitudeString,
                // a round trip.
                Assert.Equal("33° 51' 54.36\"", reader.deg2dms(reader.sGPSLatitude()));
            }
        }

        [Fact]
        public void AnswersNotFoundForAPhotoWithoutGPSTags()
        {
            using (Bitmap bitmap = new Bitmap("no_gps.jpg"))
            {
                GPSReader reader = new GPSReader(bitmap);

                // Without tags the string refs are "-1" while the integer refs are 0, not -1.
                Assert.Equal("-1", reader.sGPSLatitudeRef());
                Assert.Equal("-1", reader.sGPSLongitudeRef());
                Assert.Equal(0, reader.iGPSLatitudeRef());
                Assert.Equal(0, reader.iGPSLongitudeRef());
                Assert.Equal("-1", reader.sGPSLatitude());
                Assert.Equal("-1", reader.sGPSLongitude());
                Assert.Equal(-1, reader.dGPSLatitude());
                Assert.Equal(-1, reader.dGPSLongitude());
            }
        }

        [Fact]
        public void FormatsDegreesAsDegreesMinutesAndSeconds()
        {
            // A null bitmap is accepted here because deg2dms works only on its string argument.
            GPSReader reader = new GPSReader((Bitmap)null);

            // Minutes, seconds and hundredths are padded to two digits.
            Assert.Equal("7° 05' 03.09\"", reader.deg2dms((7 + 5 / 60.0 + 3.09 / 3600).ToString()));
        }
    }
}
