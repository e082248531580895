/*
 * Tests the wide/narrow symbologies: Codabar start, stop and check characters, and Code 39 with
 * and without its check character, all decoded with ZXing.Net. The drawing properties are checked
 * through bitmap widths, heights and dark-pixel counts. Codabar and Code39 build the base symbols
 * that each test then changes; Pixels and DarkPixels turn a bitmap into values that can be
 * compared.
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
    /// Codabar (NW-7) and Code 39.
    /// </summary>
    public class WideNarrowTests
    {
        private static Code Codabar(char start, char stop)
        {
            // With CheckCharMode false there is no check character, so the read text is only
            // start, data and stop.
            return new Code { Type = BarCodeType.CodaBar, Value = "123456", StartChar = start, StopChar = stop, CheckCharMode = false };
        }

        [Fact]
        public void CodabarReadsWithItsStartAndStop()
        {
            // The lower-case start and stop characters come back from ZXing as A and B.
            Assert.Equal("A123456B", Read(Codabar('a', 'b'), BarcodeFormat.CODABAR).Text);
            // t and e stand for A and D.
            Assert.Equal(Pixels(Image(Codabar('A', 'D'))), Pixels(Image(Codabar('t', 'e'))));
        }

        private static string Pixels(Bitmap image)
        {
            var row = new System.Text.StringBuilder();
            // Reads one row a third of the way down as a string of 1 for dark and 0 for light, so
            // two drawings can be compared exactly.
            for (int x = 0; x < image.Width; x++) row.Append(image.GetPixel(x, image.Height / 3).GetBrightness() < 0.5f ? '1' : '0');
            return row.ToString();
        }

        [Theory]
        [InlineData(CheckPattern.Modulus16, '-')]   // A 1 2 3 4 5 6 B: 54, 16 - 54 % 16 = 10
        [InlineData(CheckPattern.Modulus11, '1')]
        [InlineData(CheckPattern.Modulus10Weight2, '7')]
        [InlineData(CheckPattern.Modulus10Weight3, '5')]
        [InlineData(CheckPattern.SevenCheckDR, '4')]  // 123456 mod 7
        [InlineData(CheckPattern.SevenCheckDSR, '3')]
        [InlineData(CheckPattern.Runes, '6')]
        public void CodabarCheckCharacterGoesBeforeTheStop(CheckPattern pattern, char check)
        {
            // The check character sits between the data and the stop character in the read text.
            var barCode = new Code { Type = BarCodeType.CodaBar, Value = "123456", StartChar = 'a', StopChar = 'b', CheckPattern = pattern };
            Assert.Equal("A123456" + check + "B", Read(barCode, BarcodeFormat.CODABAR).Text);
        }

        [Fact]
        public void Code39ReadsWithAndWithoutItsCheckCharacter()
        {
            var plain = new Code { Type = BarCodeType.Code39, Value = "CODE-39 TEST", CheckCharMode = false };
            Assert.Equal("CODE-39 TEST", Read(plain, BarcodeFormat.CODE_39).Text);
            // CheckCharMode is left at its default here and adds a check character: InternalValue
            // shows it, Y, before the stop asterisk, and ZXing checks it and strips it.
            var checkedCode = new Code { Type = BarCodeType.Code39, Value = "CODE-39 TEST" };
            var reader = new BarcodeReader();
            reader.Options.PossibleFormats = new[] { BarcodeFormat.CODE_39 };
            reader.Options.AssumeCode39CheckDigit = true;
            Assert.Equal("CODE-39 TEST", reader.Decode(Image(checkedCode)).Text);
            Assert.Equal("*CODE-39 TESTY*", checkedCode.InternalValue);
        }

        [Theory]
        [InlineData(BarCodeType.Code39, "code39")]
        [InlineData(BarCodeType.Code39, "AB#")]
        [InlineData(BarCodeType.Code39, "A*B")]
        [InlineData(BarCodeType.CodaBar, "12A4")]
        public void CharacterOutsideTheSetRaisesValue(BarCodeType type, string value)
        {
            var barCode = new Code { Type = type };
            var errors = Errors(barCode);
            barCode.Value = value;
            Assert.Null(barCode.GetBarCodeImage(System.Drawing.Imaging.ImageFormat.Png));
            // Exactly one error, Value, is raised for a character outside the set.
            Assert.Equal(new[] { ErrorNo.Value }, errors.ToArray());
            // 寸法は例外にならず、バーのない大きさを返す
            Assert.Equal(0, barCode.GetScaleSize(Unit.Pixel).Width);
        }

        [Theory]
        [InlineData(CheckPattern.Modulus10Weight3, "1-2", "A1-23A")]   // over the digits 12
        [InlineData(CheckPattern.Runes, "12-34", "A12-344A")]
        [InlineData(CheckPattern.Modulus10Weight2, "1234-5678", "A1234-56784A")]
        public void CodabarCheckCharacterSkipsTheSymbols(CheckPattern pattern, string value, string read)
        {
            // Dashes stay in the text but are left out of the check: for 1-2 with weight 3, 2 x 3
            // + 1 = 7, and 10 - 7 = 3.
            var barCode = new Code { Type = BarCodeType.CodaBar, Value = value, StartChar = 'a', StopChar = 'a', CheckPattern = pattern };
            Assert.Equal(read, Read(barCode, BarcodeFormat.CODABAR).Text);
        }

        [Fact]
        public void SizePropertiesChangeTheDrawing()
        {
            Size plain = Image(Code39()).Size;
            // "*A*": 3 characters of 6 narrow and 3 wide elements, 2 gaps; Element 2 px.
            Assert.Equal(3 * (6 * 2 + 3 * 4) + 2 * 2, plain.Width);
            Code quiet = Code39(); quiet.Quiet = 10;
            // Quiet adds its value on both sides: 10 + 10 pixels.
            Assert.Equal(plain.Width + 20, Image(quiet).Size.Width);
            Code ratio = Code39(); ratio.BarRatio = 3;
            // BarRatio 3 makes wide elements 3 x 2 = 6 pixels instead of 4.
            Assert.Equal(3 * (6 * 2 + 3 * 6) + 2 * 2, Image(ratio).Width);
            Code gap = Code39(); gap.CharGap = 7;
            // CharGap 7 widens each of the two gaps from 2 to 7 pixels.
            Assert.Equal(plain.Width + 2 * 5, Image(gap).Width);
            Code element = Code39(); element.Element = 3;
            // Element 3 makes narrow elements 3 pixels, wide ones 6 and the gaps 3.
            Assert.Equal(3 * (6 * 3 + 3 * 6) + 2 * 3, Image(element).Width);
            Code width = Code39(); width.BarWidth = 250;
            // BarWidth is met only approximately, within 10 pixels either way.
            Assert.InRange(Image(width).Width, 240, 260);
            Code height = Code39(); height.BarHeight = 100; height.ShowMessage = false;
            // With the text hidden, the height is exactly BarHeight.
            Assert.Equal(100, Image(height).Height);
            Code black = Code39(); black.BlackRatio = 125; black.Quiet = 10; black.Element = 4;
            Code blackPlain = Code39(); blackPlain.Quiet = 10; blackPlain.Element = 4;
            // BlackRatio 125 must raise the count of dark pixels, taken from row 10 down, by more
            // than 10 percent while the symbol still reads.
            Assert.True(DarkPixels(Image(black)) > DarkPixels(Image(blackPlain)) * 1.1);
            Assert.Equal("A", Read(Image(black), BarcodeFormat.CODE_39).Text);
            Code turned = Code39(); turned.Rotate = Rotate.Rotate90;
            // A quarter turn swaps width and height, and GetScaleSize reports the turned width.
            Assert.Equal(new Size(plain.Height, plain.Width), Image(turned).Size);
            Assert.Equal(turned.GetScaleSize(Unit.Pixel).Width, plain.Height, 0);
        }

        private static Code Code39()
        {
            return new Code { Type = BarCodeType.Code39, Value = "A", CheckCharMode = false };
        }

        private static int DarkPixels(Bitmap image)
        {
            int dark = 0;
            for (int x = 0; x < image.Width; x++)
                for (int y = 10; y < image.Height; y++)
                    if (image.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
            return dark;
        }

        [Fact]
        public void TextIsCentredUnderTheBars()
        {
            var shown = new Code { Type = BarCodeType.CodaBar, Value = "123456", StartChar = 'a', StopChar = 'b', CheckCharMode = false };
            var hidden = new Code { Type = BarCodeType.CodaBar, Value = "123456", StartChar = 'a', StopChar = 'b', CheckCharMode = false, ShowMessage = false };
            Bitmap image = Image(shown);
            // The height of the same symbol without text marks the row where the text begins.
            int textTop = Image(hidden).Height;
            Assert.True(image.Height > textTop);
            int left = image.Width, right = 0;
            for (int x = 0; x < image.Width; x++)
                for (int y = textTop; y < image.Height; y++)
                    if (image.GetPixel(x, y).GetBrightness() < 0.5f) { left = System.Math.Min(left, x); right = x; }
            // Centred text puts the midpoint of its dark extent within 6 pixels of the image
            // centre, so left + right lies within 12 of the width.
            Assert.InRange(left + right, image.Width - 12, image.Width + 12);
        }
    }
}
