/*
 * Exercises the output paths of the BarCode component on one JAN-13 symbol at Zoom 150. The tests
 * cover saving to file and stream in five raster formats, embedded resolution, rotation, units,
 * DPI, the drawing properties and the Error event. Most tests rebuild the symbol with Jan() and
 * compare it against an unmodified one. They decode through Helpers to show each change leaves the
 * symbol readable. GuardBottom measures how far the start guard reaches down, for the FlatHeight
 * check.
 */
using System;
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
    /// Saving, rotation, units and the drawing properties, shown on JAN-13.
    /// </summary>
    public class OutputTests
    {
        private static Code Jan()
        {
            return new Code { Type = BarCodeType.JAN13, Value = "490123456789", Zoom = 150 };
        }

        [Fact]
        public void SavesEveryRasterFormatToFileAndStream()
        {
            ImageFormat[] formats = { ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Jpeg, ImageFormat.Gif, ImageFormat.Tiff };
            foreach (ImageFormat format in formats)
            {
                // Each format writes to a fixed name in the temp folder, replacing any earlier
                // file of that name.
                string path = Path.Combine(Path.GetTempPath(), "jan-test." + format);
                Assert.True(Jan().Save(path, format));
                var stream = new MemoryStream();
                Assert.True(Jan().Save(stream, format));
                // Rewinds the stream so the Bitmap reads it from the start.
                stream.Position = 0;
                using (var fromFile = new Bitmap(path))
                using (var fromStream = new Bitmap(stream))
                {
                    // RawFormat must show the requested format, and the file and stream outputs
                    // must have the same size.
                    Assert.Equal(format.Guid, fromFile.RawFormat.Guid);
                    Assert.Equal(fromFile.Size, fromStream.Size);
                    Assert.Equal("4901234567894", Read(fromFile, BarcodeFormat.EAN_13).Text);
                }
            }
        }

        [Fact]
        public void ImageCarriesTheResolutionWhenAsked()
        {
            Code barCode = Jan();
            barCode.DpiX = 300;
            barCode.DpiY = 200;
            // The second argument stores DpiX and DpiY as the image's resolution.
            Image image = barCode.GetBarCodeImage(ImageFormat.Png, true);
            Assert.Equal(300f, image.HorizontalResolution);
            Assert.Equal(200f, image.VerticalResolution);
        }

        [Theory]
        [InlineData(Rotate.Rotate90, true)]
        [InlineData(Rotate.Rotate180, false)]
        [InlineData(Rotate.Rotate270, true)]
        public void RotatedSymbolStillReads(Rotate rotate, bool swapped)
        {
            Bitmap plain = Image(Jan());
            Code barCode = Jan();
            barCode.Rotate = rotate;
            Bitmap turned = Image(barCode);
            // Turning by 90 or 270 degrees swaps width and height, while 180 degrees keeps them.
            Assert.Equal(swapped ? new Size(plain.Height, plain.Width) : plain.Size, turned.Size);
            Assert.Equal("4901234567894", Read(turned, BarcodeFormat.EAN_13).Text);
            // The turned image is the plain one turned clockwise.
            plain.RotateFlip(rotate == Rotate.Rotate90 ? RotateFlipType.Rotate90FlipNone
                : rotate == Rotate.Rotate180 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone);
            int differ = 0;
            for (int x = 0; x < plain.Width; x++)
                for (int y = 0; y < plain.Height; y++)
                    if (plain.GetPixel(x, y).GetBrightness() < 0.5f != turned.GetPixel(x, y).GetBrightness() < 0.5f) differ++;
            // Fewer than one pixel in fifty may differ in darkness between the turned plain image
            // and the drawn one.
            Assert.True(differ < plain.Width * plain.Height / 50, differ + " pixels differ");
        }

        [Theory]
        [InlineData(Unit.Millimeter)]
        [InlineData(Unit.Inch)]
        [InlineData(Unit.Point)]
        public void UnitsDrawAtTheScaleSize(Unit unit)
        {
            Code barCode = Jan();
            barCode.Unit = unit;
            BarCodeSizeD mm = barCode.GetScaleSize(Unit.Millimeter);
            BarCodeSizeD inUnit = barCode.GetScaleSize(unit);
            Bitmap image = Image(barCode);
            // Images in units other than pixels are drawn at 96 dpi.
            Assert.InRange(image.Width, mm.Width / 25.4 * 96 - 1, mm.Width / 25.4 * 96 + 1);
            // The size in the set unit, converted back to millimetres, must match within 0.01.
            // Inches are multiplied by 25.4, and points by 25.4 / 72, so 72 points gives 25.4 mm.
            Assert.InRange(unit == Unit.Inch ? inUnit.Width * 25.4 : unit == Unit.Point ? inUnit.Width * 25.4 / 72 : inUnit.Width, mm.Width - 0.01, mm.Width + 0.01);
            Assert.Equal("4901234567894", Read(image, BarcodeFormat.EAN_13).Text);
        }

        [Fact]
        public void PixelSizeFollowsDpi()
        {
            Code high = Jan();
            high.DpiX = 300;
            high.DpiY = 300;
            Bitmap image = Image(high);
            // 300 dpi is over three times 96, so more than twice the default width is a safe lower
            // bound.
            Assert.True(image.Width > Image(Jan()).Width * 2);
            BarCodeSizeD mm = high.GetScaleSize(Unit.Millimeter);
            Assert.InRange(image.Width, mm.Width / 25.4 * 300 - 1, mm.Width / 25.4 * 300 + 1);
            Assert.InRange(image.Height, mm.Height / 25.4 * 300 - 1, mm.Height / 25.4 * 300 + 1);
        }

        [Fact]
        public void DrawingPropertiesTakeEffect()
        {
            Size plain = Image(Jan()).Size;
            Code zoomed = Jan(); zoomed.Zoom = 200;
            Assert.True(Image(zoomed).Width > plain.Width);
            Code wide = Jan(); wide.Unit = Unit.Millimeter; wide.BarWidth = 50;
            // BarWidth in millimetres sets the whole scale width to about 50 mm.
            Assert.InRange(wide.GetScaleSize(Unit.Millimeter).Width, 49, 51);
            Code tall = Jan(); tall.BarHeight = 200;
            Assert.True(Image(tall).Height > 200);
            Code quiet = Jan(); quiet.ShowMessage = false;
            Assert.True(Image(quiet).Height < plain.Height);
            Code flat = Jan(); flat.FlatHeight = true;
            // FlatHeight makes the guard bars end higher, so their lowest dark row has a smaller
            // y.
            Assert.True(GuardBottom(Image(flat)) < GuardBottom(Image(Jan())));
            Code big = Jan(); big.CharSize = 20;
            Assert.True(Image(big).Height > plain.Height);
            Code font = Jan(); font.Font = new Font(FontFamily.GenericMonospace, 9);
            Bitmap monoText = Image(font), sansText = Image(Jan());
            // A different font must keep the image size and change some pixel in the bottom fifth,
            // where the text is.
            Assert.Equal(sansText.Size, monoText.Size);
            bool differ = false;
            for (int x = 0; x < sansText.Width; x++)
                for (int y = sansText.Height * 4 / 5; y < sansText.Height; y++)
                    differ |= sansText.GetPixel(x, y) != monoText.GetPixel(x, y);
            Assert.True(differ);

            Code colours = Jan(); colours.BarColor = Color.Blue; colours.BackColor = Color.Yellow;
            Bitmap coloured = Image(colours);
            bool blue = false;
            for (int x = 0; x < coloured.Width; x++)
                blue |= coloured.GetPixel(x, coloured.Height / 3).ToArgb() == Color.Blue.ToArgb();
            Assert.True(blue);
            // Column 1 at mid-height lies in the quiet zone and must show the back colour.
            Assert.Equal(Color.Yellow.ToArgb(), coloured.GetPixel(1, coloured.Height / 2).ToArgb());
            Assert.Equal("4901234567894", Read(coloured, BarcodeFormat.EAN_13).Text);
        }

        /// <summary>
        /// The lowest dark row under the start guard (modules 7 to 9 of 109).
        /// </summary>
        private static int GuardBottom(Bitmap image)
        {
            int lowest = -1;
            // Modules 7 to 9 of 109 set the columns: at 218 pixels wide, x runs from 14 to 19. The
            // result stays -1 if no dark pixel is found.
            for (int x = image.Width * 7 / 109; x < image.Width * 10 / 109; x++)
                for (int y = 0; y < image.Height; y++)
                    if (image.GetPixel(x, y).GetBrightness() < 0.5f && y > lowest) lowest = y;
            return lowest;
        }

        [Fact]
        public void BadSettingsRaiseTheErrorEvent()
        {
            Code barCode = Jan();
            var errors = Errors(barCode);
            // The empty value and the value with a letter each raise one Value error. Zoom 300,
            // DpiX 0 and Rotate 7 each raise their own error.
            barCode.Value = "";
            barCode.Value = "49012345678A";
            Assert.Null(barCode.GetBarCodeImage(ImageFormat.Png));
            barCode.Value = "490123456789";
            barCode.Zoom = 300;
            Assert.Null(barCode.GetBarCodeImage(ImageFormat.Png));
            barCode.DpiX = 0;
            barCode.Rotate = (Rotate)7;
            // The list holds only these five errors, so the image calls that return null add no
            // event. ErrorNo keeps the last error, and the message must contain kana or CJK
            // ideographs.
            Assert.Equal(new[] { ErrorNo.Value, ErrorNo.Value, ErrorNo.Zoom, ErrorNo.DpiX, ErrorNo.Rotate }, errors.ToArray());
            Assert.Equal(ErrorNo.Rotate, barCode.ErrorNo);
            Assert.Matches("[\u3040-\u30ff\u4e00-\u9fff]", barCode.ErrorMessage);
        }
    }
}
