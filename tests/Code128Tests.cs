/*
 * Checks Code 128 and GS1-128 output by drawing each symbol to a PNG and decoding it with
 * ZXing.Net through the shared helpers. The tests compare decoded text, symbology identifiers,
 * image widths in pixels and the dark columns of the printed text. Widths are worked as symbol
 * characters of 11 modules plus a 13-module stop, at the default 2 pixels per module. Each test
 * builds fresh BarCode instances, so no state carries between them. TextSpan and DarkInRow measure
 * where the text sits below the bars.
 */
using System.Drawing;
using JalvoRia.VBReport8.BarCode;
using ZXing;
using Xunit;
using static BarCode.Tests.Helpers;
using Code = JalvoRia.VBReport8.BarCode.BarCode;

namespace BarCode.Tests
{
    /// <summary>
    /// Code 128, GS1-128 and the 44-digit utility-payment GS1-128.
    /// </summary>
    public class Code128Tests
    {
        /// <summary>
        /// Restricts decoding to Code 128, and GS1-128 symbols also decode under this format. Read
        /// asserts that something was read, so a null result fails the test here.
        /// </summary>
        private static Result Read128(Code barCode)
        {
            return Read(barCode, BarcodeFormat.CODE_128);
        }

        [Fact]
        public void TextReadsBack()
        {
            Assert.Equal("Hello 128", Read128(new Code { Type = BarCodeType.Code128, Value = "Hello 128" }).Text);
        }

        [Fact]
        public void AutoPicksTheShortestSymbol()
        {
            // Start C, four digit pairs, check, stop: 6 x 11 + 13 modules of 2 pixels.
            var auto = new Code { Type = BarCodeType.Code128, Value = "12345678" };
            // Eight digits in set C take 6 symbol characters, so the symbol is 6 x 11 + 13 = 79
            // modules, or 158 pixels. Set B would need one character per digit and more modules.
            Assert.Equal((6 * 11 + 13) * 2, Image(auto).Width);
            Assert.Equal("12345678", Read128(auto).Text);
            // Letters then digits: start B, "AB", Code C, three pairs, check, stop.
            var mixed = new Code { Type = BarCodeType.Code128, Value = "AB123456" };
            // This is 8 x 11 + 13 = 101 modules, or 202 pixels. Switching to set C pays off
            // because three digit pairs replace six single characters.
            Assert.Equal((8 * 11 + 13) * 2, Image(mixed).Width);
            Assert.Equal("AB123456", Read128(mixed).Text);
        }

        /// <summary>
        /// Each value holds a character the forced start set cannot carry. Set A has no lower case
        /// letters, set B has no control characters, and set C holds only digit pairs. The encoder
        /// must shift or change sets inside the symbol for the text to read back unchanged.
        /// </summary>
        [Theory]
        [InlineData(Codeset.CodeA, "a\tb")]
        [InlineData(Codeset.CodeA, "lower case")]
        [InlineData(Codeset.CodeB, "\t12")]
        [InlineData(Codeset.CodeC, "X1234")]
        public void ForcedStartSetStillEncodesEveryCharacter(Codeset codeset, string value)
        {
            var barCode = new Code { Type = BarCodeType.Code128, Codeset = codeset, Value = value };
            Assert.Equal(value, Read128(barCode).Text);
        }

        [Fact]
        public void FunctionEscapesEncodeFunctionCharacters()
        {
            // FNC1 after the first position reads as the group separator.
            var reader = new BarcodeReader();
            // With AssumeGS1 set, the reader turns an FNC1 that is not in first position into the
            // group separator U+001D.
            reader.Options.AssumeGS1 = true;
            Assert.Equal("AB\u001dCD", reader.Decode(Image(new Code { Type = BarCodeType.Code128, Value = "AB~FNC1CD" })).Text);
            // FNC3 carries no text, so only "AB" comes back.
            var init = Read128(new Code { Type = BarCodeType.Code128, Value = "~FNC3AB" });
            Assert.Equal("AB", init.Text);
        }

        /// <summary>
        /// The rejected values are an unknown escape, a tilde that forms no escape, a character
        /// outside Code 128, a payment value two digits shorter than Payment, and a payment value
        /// ending in a letter.
        /// </summary>
        [Theory]
        [InlineData(BarCodeType.Code128, "AB~FNC5")]
        [InlineData(BarCodeType.Code128, "A~B")]
        [InlineData(BarCodeType.Code128, "caf\u00e9")]
        [InlineData(BarCodeType.GS1Fixed, "91123456789012345678901234567890123456789")]
        [InlineData(BarCodeType.GS1Fixed, "911234567890123456789012345678901234567890A")]
        public void BadValueRaisesValue(BarCodeType type, string value)
        {
            var barCode = new Code { Type = type };
            // Errors subscribes before Value is set, so the event raised by the setter is caught.
            // Exactly one Value error must arrive, and the image call must return null instead of
            // drawing.
            var errors = Errors(barCode);
            barCode.Value = value;
            Assert.Null(barCode.GetBarCodeImage(System.Drawing.Imaging.ImageFormat.Png));
            Assert.Equal(new[] { ErrorNo.Value }, errors.ToArray());
        }

        [Theory]
        [InlineData("(01)04912345678904(10)ABC123")]
        [InlineData("0104912345678904")]
        public void Gs1ReadsAsGs1128(string value)
        {
            Result result = Read128(new Code { Type = BarCodeType.GS1, Value = value });
            // ]C1 marks Code 128 with FNC1 in first position, which identifies a GS1-128 reading.
            // The parentheses are only printed, so the expected text drops them. The
            // variable-length (10) comes last and needs no separator.
            Assert.Equal("]C1", result.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
            Assert.Equal(value.Replace("(", "").Replace(")", ""), result.Text);
        }

        [Fact]
        public void Gs1PrintsTheParentheses()
        {
            // Both values encode the same digits; only the printed text differs.
            var with = new Code { Type = BarCodeType.GS1, Value = "(01)04912345678904" };
            var without = new Code { Type = BarCodeType.GS1, Value = "0104912345678904" };
            // Same bars, wider text.
            Assert.Equal(Image(without).Width, Image(with).Width);
            Assert.True(TextSpan(Image(with)).Item2 - TextSpan(Image(with)).Item1 > TextSpan(Image(without)).Item2 - TextSpan(Image(without)).Item1);
        }

        private const string Payment = "9112345678901234567890123456789012345678901";

        [Fact]
        public void Gs1FixedAddsTheCheckDigitOrTakesTheGivenOne()
        {
            // With the default check mode a 44th digit is computed and appended, and for Payment
            // it is "9".
            var barCode = new Code { Type = BarCodeType.GS1Fixed, Value = Payment };
            Result result = Read128(barCode);
            Assert.Equal("]C1", result.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
            Assert.Equal(Payment + "9", result.Text);
            // With CheckCharMode off, the 44th digit is taken as given, here "0", and encoded
            // without being replaced by the computed "9".
            var given = new Code { Type = BarCodeType.GS1Fixed, CheckCharMode = false, Value = Payment + "0" };
            Assert.Equal(Payment + "0", Read128(given).Text);
        }

        [Fact]
        public void Gs1FixedTextFollowsMessageAlign()
        {
            // spans is indexed by the enum's integer value, so spans[0], [1] and [2] are read as
            // Left, Center and Right. width keeps the last image's width, and all three images are
            // taken to be the same size.
            var spans = new System.Tuple<int, int>[3];
            int width = 0;
            foreach (MessageAlign align in new[] { MessageAlign.Left, MessageAlign.Center, MessageAlign.Right })
            {
                Bitmap image = Image(new Code { Type = BarCodeType.GS1Fixed, Value = Payment, MessageAlign = align });
                spans[(int)align] = TextSpan(image);
                width = image.Width;
            }
            // 描いた幅で置く: 右寄せは切れずにバーの右端で終わり、中央寄せはバーの中央に来る
            int textWidth = spans[0].Item2 - spans[0].Item1;
            // Left text must start within 3 pixels of the edge. Right text must end within 3
            // pixels of the last column and keep the left text's width within one pixel.
            Assert.InRange(spans[0].Item1, 0, 3);
            Assert.InRange(spans[2].Item2, width - 3, width - 1);
            Assert.InRange(spans[2].Item2 - spans[2].Item1, textWidth - 1, textWidth + 1);
            // For centred text, left + right is about width - 1. In a 400-pixel image, text from
            // 150 to 249 sums to 399, which lies inside 396 to 402.
            Assert.InRange(spans[1].Item1 + spans[1].Item2, width - 4, width + 2);
        }

        /// <summary>
        /// Leftmost and rightmost dark columns below the bars.
        /// </summary>
        private static System.Tuple<int, int> TextSpan(Bitmap image)
        {
            // The scan starts at mid-height, which must cross the bars, and walks down to the
            // first row with no dark pixel, the gap above the text. Every column is then scanned
            // from there to the bottom. If no dark pixel is found, the result stays (Width, 0).
            int top = image.Height / 2, left = image.Width, right = 0;
            while (DarkInRow(image, top)) top++;
            for (int x = 0; x < image.Width; x++)
                for (int y = top; y < image.Height; y++)
                    if (image.GetPixel(x, y).GetBrightness() < 0.5f) { left = System.Math.Min(left, x); right = x; }
            return System.Tuple.Create(left, right);
        }

        /// <summary>
        /// True when any pixel of row y is below half brightness.
        /// </summary>
        private static bool DarkInRow(Bitmap image, int y)
        {
            for (int x = 0; x < image.Width; x++)
                if (image.GetPixel(x, y).GetBrightness() < 0.5f) return true;
            return false;
        }

        [Fact]
        public void SizePropertiesChangeTheDrawing()
        {
            Bitmap plain = Image(Short());
            // This gives 57 modules, so the default image is 114 pixels wide, at 2 pixels per
            // module.
            int modules = 4 * 11 + 13;   // start, "A", "B", check, stop
            Assert.Equal(modules * 2, plain.Width);
            Code element = Short(); element.Element = 3;
            Assert.Equal(modules * 3, Image(element).Width);
            // Quiet 20 adds 20 pixels on each side.
            Code quiet = Short(); quiet.Quiet = 20;
            Assert.Equal(modules * 2 + 40, Image(quiet).Width);
            // BarWidth sets the whole image width, here 228 pixels, which is 4 per module.
            Code width = Short(); width.BarWidth = modules * 4;
            Assert.Equal(modules * 4, Image(width).Width);
            Code height = Short(); height.BarHeight = 80; height.ShowMessage = false;
            Assert.Equal(80, Image(height).Height);
            // Each of the 4 x 3 + 4 bars grows by one pixel, each of the 4 x 3 + 3 spaces shrinks by one.
            Code revised = Short(); revised.BlackBarRevision = 1; revised.WhiteBarRevision = -1; revised.Element = 3; revised.Quiet = 20;
            // The width is 57 x 3 + 40 + 16 - 15 = 212 pixels: the 16 wider bars and 15 narrower
            // spaces leave a net gain of one pixel.
            Assert.Equal(modules * 3 + 40 + 16 - 15, Image(revised).Width);
            Assert.Equal("AB", Read128(revised).Text);
            Code turned = Short(); turned.Rotate = Rotate.Rotate270;
            Assert.Equal(new Size(plain.Height, plain.Width), Image(turned).Size);
            Assert.Equal("AB", Read128(turned).Text);
            // GetScaleSize reports the rotated size, so its height equals the unrotated width.
            Assert.Equal(plain.Width, turned.GetScaleSize(Unit.Pixel).Height, 0);
        }

        private static Code Short()
        {
            return new Code { Type = BarCodeType.Code128, Value = "AB" };
        }
    }
}
