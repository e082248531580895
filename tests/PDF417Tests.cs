/*
 * Builds PDF417 symbols through the report library's barcode class and checks each one by decoding
 * it with ZXing.Net or by measuring the rendered bitmap. Pdf fixes a 2-pixel module and an 8-pixel
 * quiet zone, so widths, heights and module positions can be worked out exactly; ReadPdf and
 * Codeword read the result back. The error tests take the list from Errors before setting the
 * value, then expect a null image and check the first entry.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using JalvoRia.VBReport8.BarCode;
using ZXing;
using Xunit;
using static BarCode.Tests.Helpers;
using Code = JalvoRia.VBReport8.BarCode.BarCode;

namespace BarCode.Tests
{
    /// <summary>
    /// PDF417 and truncated PDF417, read back with ZXing.Net.
    /// </summary>
    public class PDF417Tests
    {
        /// <summary>
        /// Module is the pixel width of one module (Element), and Quiet is the margin on each side;
        /// the size assertions and Codeword's pixel coordinates depend on both.
        /// </summary>
        private const int Module = 2, Quiet = 8;
        private const string Text = "PDF417 test 123";

        private static Code Pdf(string value)
        {
            return new Code { Type = BarCodeType.PDF417, Element = Module, Quiet = Quiet, Value = value };
        }

        private static Result ReadPdf(Code barCode)
        {
            return Read(barCode, BarcodeFormat.PDF_417);
        }

        [Fact]
        public void EveryLevelReads()
        {
            // The default level is checked first, then every level from 1 to 8, which ZXing
            // reports back as the error correction level string.
            Assert.Equal(Text, ReadPdf(Pdf(Text)).Text);
            for (int level = 1; level <= 8; level++)
            {
                Code barCode = Pdf(Text);
                barCode.PDFLevel = level;
                Result result = ReadPdf(barCode);
                Assert.Equal(Text, result.Text);
                Assert.Equal(level.ToString(), result.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL]);
            }
        }

        [Fact]
        public void ColumnsAndRowsAsGiven()
        {
            Code columns = Pdf(Text); columns.PDFColumn = 5;
            // Each data column is 17 modules, and the start pattern, stop pattern and two row
            // indicators add 69: 5 columns give (85 + 69) x 2 + 16 = 324 pixels.
            Assert.Equal((17 * 5 + 69) * Module + 2 * Quiet, Image(columns).Width);
            Assert.Equal(Text, ReadPdf(columns).Text);
            // Ten rows of 15 pixels give 150 + 16 = 166 pixels in height.
            Code rows = Pdf(Text); rows.PDFRow = 10;
            // Row height is Element x PDFRatio (7.5): 15 pixels.
            Assert.Equal(10 * 15 + 2 * Quiet, Image(rows).Height);
            Assert.Equal(Text, ReadPdf(rows).Text);
        }

        [Fact]
        public void SizeErrors()
        {
            // One column by three rows cannot hold the text (PDFSymbolOver), 1200 bytes are too
            // many (PDFSourceIsLarge), and an escape with nothing after it leaves no data
            // (PDFSourceIsEmpty).
            var over = new Code { Type = BarCodeType.PDF417, PDFColumn = 1, PDFRow = 3 };
            var overErrors = Errors(over);
            over.Value = Text;
            Assert.Null(over.GetBarCodeImage(ImageFormat.Png));
            var large = new Code { Type = BarCodeType.PDF417 };
            var largeErrors = Errors(large);
            large.BinaryValue = new byte[1200];
            Assert.Null(large.GetBarCodeImage(ImageFormat.Png));
            var empty = new Code { Type = BarCodeType.PDF417, QREscapeCode = 27 };
            var emptyErrors = Errors(empty);
            empty.Value = "\u001bB";
            Assert.Null(empty.GetBarCodeImage(ImageFormat.Png));
            // The asserts come after all three renderings, so each list is read only after its own
            // failed attempt.
            Assert.Equal(ErrorNo.PDFSymbolOver, overErrors[0]);
            Assert.Equal(ErrorNo.PDFSourceIsLarge, largeErrors[0]);
            Assert.Equal(ErrorNo.PDFSourceIsEmpty, emptyErrors[0]);
        }

        [Fact]
        public void CompactionSuitsTheData()
        {
            // Sixty digits, made by inserting the ten-digit string six times.
            string digits = new StringBuilder().Insert(0, "1234567890", 6).ToString();
            Code numeric = Pdf(digits);
            Assert.Equal(digits, ReadPdf(numeric).Text);
            // Forced text compaction takes more codewords than the automatic numeric compaction.
            Code text = Pdf("X"); text.QREscapeCode = 27; text.Value = "\u001bA" + digits;
            // The forced text version must still decode before the two areas are compared.
            Assert.Equal(digits, ReadPdf(text).Text);
            // Area compares width times height, because the symbol can grow in rows or in columns.
            Assert.True(Area(Image(numeric)) < Area(Image(text)));

            // Every byte value 0 to 255 goes in through BinaryValue; ZXing returns byte data as
            // ISO-8859-1, so the expected string maps each byte to the same code point.
            var bytes = new Code { Type = BarCodeType.PDF417, Element = Module, Quiet = Quiet };
            byte[] all = new byte[256];
            for (int i = 0; i < 256; i++) all[i] = (byte)i;
            bytes.BinaryValue = all;
            Assert.Equal(Encoding.GetEncoding("ISO-8859-1").GetString(all), ReadPdf(bytes).Text);
        }

        private static int Area(Bitmap image)
        {
            return image.Width * image.Height;
        }

        [Fact]
        public void TruncatedDropsTheRightIndicatorAndStop()
        {
            Code truncated = Pdf(Text); truncated.PDFModel = PDFModel.Truncated; truncated.PDFColumn = 3;
            // Truncated PDF417 keeps the start pattern and left indicator but drops the right
            // indicator and cuts the stop to one module, 17 + 17 + 1 = 35: 3 columns give (51 +
            // 35) x 2 + 16 = 188 pixels.
            Assert.Equal((17 * 3 + 35) * Module + 2 * Quiet, Image(truncated).Width);
            Assert.Equal(Text, ReadPdf(truncated).Text);
        }

        [Fact]
        public void InitialSymbolComesFirst()
        {
            // PDFInitialSymbol must not change the decoded text; it only adds a codeword at the
            // start of the data.
            Code barCode = Pdf(Text); barCode.PDFInitialSymbol = true;
            Bitmap image = Image(barCode);
            Assert.Equal(Text, ReadPdf(barCode).Text);
            // Row 0, data column 1 (after the length descriptor): codeword 921 in cluster 0.
            Assert.Equal("11100111100110010", Codeword(image, 0, 1));
        }

        /// <summary>
        /// The 17 modules at a row's data column (rows of Element x PDFRatio = 15 pixels).
        /// </summary>
        private static string Codeword(Bitmap image, int row, int column)
        {
            var modules = new StringBuilder();
            for (int m = 0; m < 17; m++)
                modules.Append(image.GetPixel(Quiet + (34 + 17 * column + m) * Module, Quiet + row * 15 + 7).GetBrightness() < 0.5f ? '1' : '0');
            return modules.ToString();
        }

        [Fact]
        public void EscapesForceCompactionAndEci()
        {
            var barCode = new Code { Type = BarCodeType.PDF417, Element = Module, Quiet = Quiet, QREscapeCode = 27 };
            // ESC N forces numeric, ESC A text and ESC 8 byte compaction, and ESC X with six
            // digits inserts ECI 26 (UTF-8), so the UTF-8 bytes of 日本 decode as those characters.
            var data = new System.Collections.Generic.List<byte>(Encoding.ASCII.GetBytes("\u001bN0123\u001bAHello\u001b8raw\u001bX000026"));
            data.AddRange(Encoding.UTF8.GetBytes("日本"));
            barCode.BinaryValue = data.ToArray();
            Assert.Equal("0123Helloraw日本", ReadPdf(barCode).Text);
            // 奇数個のテキストを埋めた PS は ECI を越えて残るので、後のテキストはラッチ 900 から:
            // 長さ 1 63 149 927 26 | 900 156 ... (行 1 の最初、クラスタ 3)
            var odd = new Code { Type = BarCodeType.PDF417, Element = Module, Quiet = Quiet, QREscapeCode = 27, PDFColumn = 6, Value = "ABCDE\u001bX000026FGHIJ" };
            Assert.Equal("ABCDEFGHIJ", ReadPdf(odd).Text);
            // With six columns, row 0 holds the length descriptor and five codewords, so the latch
            // is the first data codeword of row 1.
            Assert.Equal("10111111010110000", Codeword(Image(odd), 1, 0));
        }

        [Theory]
        [InlineData("\u001bN12A", ErrorNo.PDFNumChar)]
        [InlineData("\u001bAAB\u0001", ErrorNo.PDFTextChar)]
        [InlineData("\u001bX999999", ErrorNo.PDFGLIValue)]
        [InlineData("\u001bX12", ErrorNo.PDFGLIValue)]
        public void EscapeErrors(string value, ErrorNo expected)
        {
            // Each malformed numeric, text or ECI escape must stop the image with the listed error
            // number.
            var barCode = new Code { Type = BarCodeType.PDF417, QREscapeCode = 27 };
            var errors = Errors(barCode);
            barCode.Value = value;
            Assert.Null(barCode.GetBarCodeImage(ImageFormat.Png));
            Assert.Equal(expected, errors[0]);
        }

        [Fact]
        public void DrawingProperties()
        {
            Code plain = Pdf(Text);
            Bitmap image = Image(plain);
            Code ratio = Pdf(Text); ratio.PDFRatio = 3;
            // A smaller PDFRatio shortens every row, so the whole symbol gets lower.
            Assert.True(Image(ratio).Height < image.Height);
            Assert.Equal(Text, ReadPdf(ratio).Text);
            // The unscaled width W is 2 pixels per module, so W + W / 2 + 16 is exactly 3 pixels
            // per module plus the quiet zones: for W = 308, that is 154 x 3 + 16 = 478.
            Code wide = Pdf(Text); wide.BarWidth = image.Width - 2 * Quiet + (image.Width - 2 * Quiet) / Module + 2 * Quiet;
            Assert.Equal(Text, ReadPdf(wide).Text);
            Assert.Equal((image.Width - 2 * Quiet) / Module * 3 + 2 * Quiet, Image(wide).Width);
            Code turned = Pdf(Text); turned.Rotate = Rotate.Rotate180;
            // A half turn keeps the size, and GetScaleSize in pixels matches the unrotated width.
            Assert.Equal(image.Size, Image(turned).Size);
            Assert.Equal(Text, ReadPdf(turned).Text);
            Assert.Equal(image.Width, turned.GetScaleSize(Unit.Pixel).Width, 0);
        }
    }
}
