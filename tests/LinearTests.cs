/*
 * Drives JAN/EAN, UPC, ITF and the customer barcode through the public BarCode component. Each
 * test draws a PNG, decodes it with ZXing.Net in one expected format and compares the text. Some
 * tests also check InternalValue, the encoded string including any computed check digit. Pixel
 * checks sample fixed rows with Dark, so the bars must cross a third and the middle of the image
 * height. ReadPostalBars turns the customer barcode into a string of bar kinds.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using JalvoRia.VBReport8.BarCode;
using ZXing;
using Xunit;
using static BarCode.Tests.Helpers;
using Code = JalvoRia.VBReport8.BarCode.BarCode;

namespace BarCode.Tests
{
    /// <summary>
    /// JAN/EAN, UPC, ITF and the customer barcode through the BarCode component.
    /// </summary>
    public class LinearTests
    {
        [Fact]
        public void JanAddsCheckDigitOrKeepsTheGivenOne()
        {
            // Twelve digits become 13 with the computed check digit 4, and seven digits become 8
            // with the check digit 7.
            Assert.Equal("4901234567894", Read(new Code { Type = BarCodeType.JAN13, Value = "490123456789" }, BarcodeFormat.EAN_13).Text);
            Assert.Equal("49012347", Read(new Code { Type = BarCodeType.JAN8, Value = "4901234" }, BarcodeFormat.EAN_8).Text);
            // With CheckCharMode off, the given eighth digit is kept in both the symbol and
            // InternalValue.
            var kept = new Code { Type = BarCodeType.JAN8, CheckCharMode = false, Value = "49012347" };
            Assert.Equal("49012347", Read(kept, BarcodeFormat.EAN_8).Text);
            Assert.Equal("49012347", kept.InternalValue);
        }

        [Fact]
        public void UpcAAndUpcERead()
        {
            Assert.Equal("012345678905", Read(new Code { Type = BarCodeType.UPCA, Value = "01234567890" }, BarcodeFormat.UPC_A).Text);
            Assert.Equal("01234565", Read(new Code { Type = BarCodeType.UPCE, Value = "0123456", Zoom = 200 }, BarcodeFormat.UPC_E).Text);
        }

        /// <summary>
        /// The module counts follow each standard's layout. EAN-8 is 3 + 28 + 5 + 28 + 3 = 67,
        /// UPC-A is 95, and UPC-E is 3 + 42 + 6 = 51, counted from the first guard bar to the last.
        /// </summary>
        [Theory]
        [InlineData(BarCodeType.JAN8, "5512345", "55123457", BarcodeFormat.EAN_8, 67)]
        [InlineData(BarCodeType.UPCA, "18514832221", "185148322211", BarcodeFormat.UPC_A, 95)]
        [InlineData(BarCodeType.UPCE, "0043889", "00438896", BarcodeFormat.UPC_E, 51)]
        public void ModulesAreWholePixelsAtTheDefaults(BarCodeType type, string value, string read, BarcodeFormat format, int modules)
        {
            var barCode = new Code { Type = type, Value = value };
            Bitmap image = Image(barCode);
            Assert.Equal(read, Read(image, format).Text);
            // 96 dpi、Zoom 80 のモジュールは 1 ピクセル: ガードからガードまでがモジュール数と同じ
            int first = image.Width, last = 0;
            // Scans one row a third of the way down, above the text, for the outermost dark
            // columns. Their span in pixels equals the module count only when each module is one
            // pixel.
            for (int x = 0; x < image.Width; x++)
                if (Dark(image, x, image.Height / 3)) { first = System.Math.Min(first, x); last = x; }
            Assert.Equal(modules, last - first + 1);
            // GetScaleSize in pixels must agree with the width actually drawn.
            Assert.Equal(image.Width, barCode.GetScaleSize(Unit.Pixel).Width);
        }

        [Theory]
        [InlineData(BarCodeType.ITF14, "1234567890123", "12345678901231")]
        [InlineData(BarCodeType.ITF6, "12345", "123457")]
        [InlineData(BarCodeType.ITF16, "123456789012345", "1234567890123452")]
        [InlineData(BarCodeType.ITF, "123456", "01234565")]
        public void ItfAddsCheckDigit(BarCodeType type, string value, string expected)
        {
            // ITF needs an even number of digits. "123456" plus its check digit is seven digits,
            // so a leading 0 is added to give 01234565.
            var barCode = new Code { Type = type, Value = value };
            Assert.Equal(expected, Read(barCode, BarcodeFormat.ITF).Text);
            Assert.Equal(expected, barCode.InternalValue);
        }

        [Fact]
        public void ItfWithoutBearerBarsIsSmaller()
        {
            var with = new Code { Type = BarCodeType.ITF14, Value = "1234567890123" };
            var without = new Code { Type = BarCodeType.ITF14, Value = "1234567890123", ShowBearer = false };
            Bitmap a = Image(with), b = Image(without);
            // Bearer bars enlarge both dimensions, so without them the image is narrower and lower
            // and must still decode.
            Assert.True(b.Width < a.Width && b.Height < a.Height);
            Assert.Equal("12345678901231", Read(b, BarcodeFormat.ITF).Text);
        }

        [Fact]
        public void CustomerBarCodeDrawsThePostalBars()
        {
            var barCode = new Code { Type = BarCodeType.CustomerBarCode, Value = "91000673-80-25J1-2B", Zoom = 200 };
            Bitmap image = Image(barCode);
            // 1 long, 2 upper semi-long, 3 lower semi-long, 4 timing: start, 9100067, 3-80-25,
            // CC1 9 (J), 1-2, CC1 (B cut at 20 positions), check digit 9, stop.
            string expected = "13" + "411" + "114" + "144" + "144" + "144" + "321" + "213"
                + "312" + "414" + "231" + "144" + "414" + "132" + "141"
                + "324" + "411" + "114" + "414" + "132" + "324" + "411" + "31";
            Assert.Equal(67, expected.Length);
            Assert.Equal(expected, ReadPostalBars(image));
            Assert.Equal("91000673-80-25J1-2~CC19", barCode.InternalValue);
        }

        /// <summary>
        /// Classifies each bar of a customer barcode image by the thirds of the height it covers.
        /// </summary>
        private static string ReadPostalBars(Bitmap image)
        {
            int h = image.Height;
            var bars = new System.Text.StringBuilder();
            bool inBar = false;
            for (int x = 0; x < image.Width; x++)
            {
                // Samples rows at a sixth, a half and five sixths of the height. Every bar crosses
                // the middle row; long bars reach both outer rows, semi-long bars reach one, and
                // timing bars reach neither.
                bool top = Dark(image, x, h / 6), middle = Dark(image, x, h / 2), bottom = Dark(image, x, h - 1 - h / 6);
                // A bar is counted once, on the column where the middle row turns dark, so bars
                // must be separated by at least one light column.
                if (middle && !inBar)
                    bars.Append(top && bottom ? '1' : top ? '2' : bottom ? '3' : '4');
                inBar = middle;
            }
            return bars.ToString();
        }

        private static bool Dark(Bitmap image, int x, int y)
        {
            // Anything below half brightness counts as dark, whatever the bar colour.
            return image.GetPixel(x, y).GetBrightness() < 0.5f;
        }
    }
}
