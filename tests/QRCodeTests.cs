/*
 * Renders QR Code symbols at 3 pixels per module with a 12-pixel quiet zone and checks them in two
 * ways. Model 2 symbols are decoded with ZXing.Net, and their metadata (level, symbology
 * identifier, structured append) is compared. Grid rebuilds the module matrix from pixel samples,
 * so Format and VSlot can read format bits and codewords directly. QR sets Model 2 explicitly,
 * while the Model 1 tests leave QRModel unset. The error tests take the Errors list before setting
 * the value and then expect a null image.
 */
using System.Collections.Generic;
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
    /// QR Code: Model 2 read back with ZXing.Net, Model 1 (which ZXing.Net cannot read) checked
    /// module by module against the standard's worked example.
    /// </summary>
    public class QRCodeTests
    {
        /// <summary>
        /// Grid samples pixel offset 1 inside each module, which is the centre of a 3-pixel module.
        /// </summary>
        private const int Module = 3, Quiet = 12;

        private static Code QR(string value)
        {
            return new Code { Type = BarCodeType.QRCode, QRModel = QRModel.Model2, Element = Module, Quiet = Quiet, Value = value };
        }

        private static Result ReadQR(Code barCode)
        {
            return Read(barCode, BarcodeFormat.QR_CODE);
        }

        /// <summary>
        /// The module grid of a symbol drawn with Module and Quiet.
        /// </summary>
        private static bool[,] Grid(Code barCode)
        {
            Bitmap image = Image(barCode);
            // The grid side comes from the image width: version 7 gives (45 x 3 + 24 - 24) / 3 =
            // 45.
            int size = (image.Width - 2 * Quiet) / Module;
            var grid = new bool[size, size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    grid[y, x] = image.GetPixel(Quiet + x * Module + 1, Quiet + y * Module + 1).GetBrightness() < 0.5f;
            return grid;
        }

        /// <summary>
        /// The 15 format bits of the first copy, most significant first.
        /// </summary>
        private static int Format(bool[,] grid)
        {
            // Pairs are (x, y): along row 8 from the left, then up column 8, skipping index 6
            // where the timing pattern lies; the first pair gives the most significant bit.
            int[][] at = { new[] { 0, 8 }, new[] { 1, 8 }, new[] { 2, 8 }, new[] { 3, 8 }, new[] { 4, 8 }, new[] { 5, 8 }, new[] { 7, 8 }, new[] { 8, 8 },
                new[] { 8, 7 }, new[] { 8, 5 }, new[] { 8, 4 }, new[] { 8, 3 }, new[] { 8, 2 }, new[] { 8, 1 }, new[] { 8, 0 } };
            int bits = 0;
            // Each dark module is shifted in as the next lower bit.
            foreach (int[] p in at) bits = bits << 1 | (grid[p[1], p[0]] ? 1 : 0);
            return bits;
        }

        [Fact]
        public void Model2ChoosesTheSmallestVersion()
        {
            Code barCode = QR("HELLO WORLD 123");
            Result result = ReadQR(barCode);
            Assert.Equal("HELLO WORLD 123", result.Text);
            // ]Q1 identifies a plain Model 2 symbol; the GS1 case below expects ]Q3 instead.
            Assert.Equal("]Q1", result.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
            Assert.Equal(QRVersion.Version1, barCode.InternalQRVersion);
            // 15 alphanumerics take 4 + 9 + 83 bits: version 1-M holds 128.
            Code longer = QR("HELLO WORLD 123 HELLO WORLD");
            Assert.Equal("HELLO WORLD 123 HELLO WORLD", ReadQR(longer).Text);
            // 27 characters take 4 + 9 + 149 = 162 bits, over the 128 of version 1-M, so version 2
            // is chosen.
            Assert.Equal(QRVersion.Version2, longer.InternalQRVersion);
        }

        [Theory]
        [InlineData(QRLevel.LevelL, "L")]
        [InlineData(QRLevel.LevelM, "M")]
        [InlineData(QRLevel.LevelQ, "Q")]
        [InlineData(QRLevel.LevelH, "H")]
        public void EveryLevelReads(QRLevel level, string name)
        {
            Code barCode = QR("HELLO WORLD 123");
            // ZXing reports the level that the symbol carries by its letter in the metadata.
            barCode.QRLevel = level;
            Result result = ReadQR(barCode);
            Assert.Equal("HELLO WORLD 123", result.Text);
            Assert.Equal(name, result.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL]);
        }

        [Fact]
        public void FixedVersionAndEveryMask()
        {
            for (int mask = 0; mask < 8; mask++)
            {
                Code barCode = QR("HELLO WORLD 123");
                barCode.QRVersion = QRVersion.Version7;
                // QRMask values start at 1 for mask 0, so the loop adds one.
                barCode.QRMask = (QRMask)(mask + 1);
                bool[,] grid = Grid(barCode);
                // Version 7 is 17 + 4 x 7 = 45 modules across, even for a short text.
                Assert.Equal(45, grid.GetLength(0));
                // XOR with 0x5412, the standard's format mask, removes the masking; bits 12 to 10
                // then hold the mask pattern number.
                Assert.Equal(mask, ((Format(grid) ^ 0x5412) >> 10) & 7);
                Assert.Equal("HELLO WORLD 123", ReadQR(barCode).Text);
            }
        }

        [Fact]
        public void Model1MatchesTheStandardsExample()
        {
            // V2-M, mask 5, byte text "QR Code Model 1 ": data 04 10 51 ..., last EC codeword B9.
            var barCode = new Code { Type = BarCodeType.QRCode, Element = Module, Quiet = Quiet, QRVersion = QRVersion.Version2, QRMask = QRMask.Mask5, Value = "QR Code Model 1 " };
            bool[,] grid = Grid(barCode);
            int d = grid.GetLength(0);
            Assert.Equal(25, d);
            // The first format copy must equal the fixed value expected for this level and mask.
            Assert.Equal(0x3CF9, Format(grid));
            // Extension pattern at s = 13 on the right edge (the bottom one lies under the DEMO
            // mark); the fixed 2x2 corner.
            for (int j = 13; j < 17; j++)
            {
                // Rows 13 to 16 of the last column are dark, and the column beside them is light.
                Assert.True(grid[j, d - 1] && !grid[j, d - 2]);
            }
            // In the bottom right 2x2, only the corner module is dark.
            Assert.True(grid[d - 1, d - 1] && !grid[d - 1, d - 2] && !grid[d - 2, d - 1] && !grid[d - 2, d - 2]);
            // Codewords 0 (low nibble), 1 and 2 in the right-edge V-slots; codeword 45 in the last.
            Assert.Equal(0x04, VSlot(grid, d - 1, d - 1) & 0x0F);
            // The slot ending at row d - 13 = 12 follows the one at d - 5, because rows 13 to 16
            // in these columns hold the extension pattern checked above.
            Assert.Equal(0x10, VSlot(grid, d - 1, d - 5));
            Assert.Equal(0x51, VSlot(grid, d - 1, d - 13));
            Assert.Equal(0xB9, VSlot(grid, 1, 12));
            Assert.Equal(QRVersion.Version2, barCode.InternalQRVersion);
        }

        /// <summary>
        /// A Model 1 V-slot's codeword (mask 5 removed): MSB bottom right, right to left, bottom up.
        /// </summary>
        private static int VSlot(bool[,] grid, int x, int y)
        {
            int value = 0;
            for (int b = 0; b < 8; b++)
            {
                // Bit b comes from column x - b % 2 and row y - b / 2, so the bits alternate right
                // and left while climbing the two columns.
                int mx = x - b % 2, my = y - b / 2;
                // Mask 5 inverts modules where (x*y) mod 2 + (x*y) mod 3 is 0; comparing against
                // that restores the data bit.
                bool masked = mx * my % 2 + mx * my % 3 == 0;
                value = value << 1 | (grid[my, mx] != masked ? 1 : 0);
            }
            return value;
        }

        [Fact]
        public void Model1ChoosesItsVersionAndRefusesEci()
        {
            var barCode = new Code { Type = BarCodeType.QRCode, Value = "HELLO WORLD 123" };
            // With QRModel left unset, a 15-character text still fits version 1.
            Assert.NotNull(barCode.GetBarCodeImage(ImageFormat.Png));
            Assert.Equal(QRVersion.Version1, barCode.InternalQRVersion);
            var eci = new Code { Type = BarCodeType.QRCode, QREscapeCode = 27 };
            var errors = Errors(eci);
            // An ECI escape is refused with QRECIAssin when QRModel is left unset.
            eci.Value = "\u001bX000026abc";
            Assert.Null(eci.GetBarCodeImage(ImageFormat.Png));
            Assert.Equal(ErrorNo.QRECIAssin, errors[0]);
        }

        [Theory]
        [InlineData("0123456789012345678901234567890123456789")]
        [InlineData("THE QUICK BROWN FOX 0123")]
        [InlineData("lower case bytes")]
        [InlineData("ネットワーク")]   // UTF-8: byte pairs that look like Shift_JIS stay out of Kanji mode
        public void ModesReadBack(string value)
        {
            // Numeric, alphanumeric, byte and UTF-8 text must each come back unchanged.
            Assert.Equal(value, ReadQR(QR(value)).Text);
        }

        [Fact]
        public void KanjiGoesInAsShiftJis()
        {
            // No QREscapeCode is set, so Kanji mode is chosen from the byte pairs alone.
            var barCode = new Code { Type = BarCodeType.QRCode, QRModel = QRModel.Model2, Element = Module, Quiet = Quiet };
            barCode.BinaryValue = new byte[] { 0x93, 0xFA, 0x96, 0x7B, 0x8C, 0xEA };   // 日本語 in code page 932
            Assert.Equal("日本語", ReadQR(barCode).Text);
            // Three Kanji take 4 + 8 + 39 bits, bytes would take 4 + 8 + 48.
            Assert.Equal(QRVersion.Version1, barCode.InternalQRVersion);
        }

        [Fact]
        public void MixedDataIsCutIntoSegments()
        {
            // "abc" as bytes and 40 digits as numbers: 184 bits, version 2-M; all bytes would need 4.
            string value = "abc" + new string('7', 40);
            // "abc" as bytes is 4 + 8 + 24 = 36 bits and 40 digits are 4 + 10 + 134 = 148; the
            // total of 184 bits is over 1-M's 128 but fits version 2.
            Code barCode = QR(value);
            Assert.Equal(value, ReadQR(barCode).Text);
            Assert.Equal(QRVersion.Version2, barCode.InternalQRVersion);
        }

        [Fact]
        public void SizeLimits()
        {
            // Fifteen hundred single-byte characters still decode; 3000 are too many and give
            // QRSourceIsLarge.
            string longText = new string('x', 1500);
            Code large = QR(longText);
            Assert.Equal(longText, ReadQR(large).Text);
            Assert.True(large.InternalQRVersion >= QRVersion.Version30);

            Code tooLarge = new Code { Type = BarCodeType.QRCode, QRModel = QRModel.Model2 };
            var errors = Errors(tooLarge);
            tooLarge.Value = new string('x', 3000);
            var empty = new Code { Type = BarCodeType.QRCode, QREscapeCode = 27 };
            var emptyErrors = Errors(empty);
            // An escape with no data after it leaves nothing to encode.
            empty.Value = "\u001b1";
            Assert.Null(tooLarge.GetBarCodeImage(ImageFormat.Png));
            Assert.Null(empty.GetBarCodeImage(ImageFormat.Png));
            Assert.Equal(ErrorNo.QRSourceIsLarge, errors[0]);
            Assert.Equal(ErrorNo.QRSourceIsEmpty, emptyErrors[0]);
        }

        [Theory]
        [InlineData("ABCDEFGHIJKLMNOPQRSTUVWXYZ abcdefghijklmnopqrstuvwxyz 0123456")]
        [InlineData("aお問い合わせは日本語")]   // UTF-8: no Shift_JIS pairs in the parity, no character cut between symbols
        public void ConnectAutoSplitsIntoNumberedSymbols(string text)
        {
            int parity = 0;
            // The structured append parity is the XOR of every data byte, here of the UTF-8
            // encoding.
            foreach (byte b in Encoding.UTF8.GetBytes(text)) parity ^= b;
            var parts = new StringBuilder();
            int count = 0;
            // Symbol numbers climb from 0 until the library refuses one with QRSymbolOver, which
            // ends the loop.
            for (int i = 0; ; i++)
            {
                Code barCode = QR(text);
                barCode.QRConnect = QRConnect.ConnectAuto;
                barCode.QRVersion = QRVersion.Version1;
                barCode.QRSymbolNumber = i;
                var errors = Errors(barCode);
                if (barCode.GetBarCodeImage(ImageFormat.Png) == null)
                {
                    Assert.Equal(ErrorNo.QRSymbolOver, errors[0]);
                    break;
                }
                Result result = ReadQR(barCode);
                int sequence = (int)result.ResultMetadata[ResultMetadataType.STRUCTURED_APPEND_SEQUENCE];
                // The sequence value holds the position in the high nibble and the total minus one
                // in the low nibble.
                Assert.Equal(i, sequence >> 4);
                Assert.Equal(parity, (int)result.ResultMetadata[ResultMetadataType.STRUCTURED_APPEND_PARITY]);
                count = (sequence & 15) + 1;
                parts.Append(result.Text);
            }
            // More than two symbols shows the text was really split at version 1, and joining the
            // parts in order must restore it.
            Assert.True(count > 2);
            Assert.Equal(text, parts.ToString());
        }

        [Fact]
        public void ConnectManualSplitsAtEscS()
        {
            var texts = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                Code barCode = QR("X");
                barCode.QREscapeCode = 27;
                barCode.QRConnect = QRConnect.ConnectManual;
                barCode.QRVersion = QRVersion.Version1;
                barCode.QRSymbolNumber = i;
                // ESC S splits the value into two parts, so each symbol carries a total of 2 (low
                // nibble 1) and its own position.
                barCode.Value = "PART ONE\u001bSPART TWO";
                Result result = ReadQR(barCode);
                Assert.Equal(i << 4 | 1, (int)result.ResultMetadata[ResultMetadataType.STRUCTURED_APPEND_SEQUENCE]);
                texts.Add(result.Text);
            }
            Assert.Equal(new[] { "PART ONE", "PART TWO" }, texts.ToArray());
        }

        [Theory]
        [InlineData(QRConnect.ConnectAuto, QRVersion.VersionAuto, "ABC", ErrorNo.QRConnectAct)]
        [InlineData(QRConnect.ConnectAuto, QRVersion.Version1, "1500x", ErrorNo.QRTooManySymbol)]
        [InlineData(QRConnect.ConnectManual, QRVersion.Version1, "30x\u001bSA", ErrorNo.QRConnectPos)]
        [InlineData(QRConnect.NotConnect, QRVersion.Version1, "A\u001bSB", ErrorNo.QRConnectMode)]
        public void ConnectErrors(QRConnect connect, QRVersion version, string value, ErrorNo expected)
        {
            var barCode = new Code { Type = BarCodeType.QRCode, QRModel = QRModel.Model2, QRConnect = connect, QRVersion = version, QREscapeCode = 27 };
            var errors = Errors(barCode);
            // Compact case data: "1500x" means 1500 x's, and "30x" puts 30 x's before the rest;
            // other values are used as written.
            barCode.Value = value.EndsWith("x") ? new string('x', int.Parse(value.TrimEnd('x'))) : value.StartsWith("30x") ? new string('x', 30) + value.Substring(3) : value;
            Assert.Null(barCode.GetBarCodeImage(ImageFormat.Png));
            Assert.Equal(expected, errors[0]);
        }

        [Fact]
        public void EscapesForceModesAndMarkData()
        {
            // ESC B on digits: bytes make version 2, numbers would fit version 1.
            Code bytes = QR("X");
            bytes.QREscapeCode = 27;
            // Twenty ones as bytes take 4 + 8 + 160 = 172 bits, over 128, while numeric mode would
            // need only 4 + 10 + 67 = 81.
            bytes.Value = "\u001bB" + new string('1', 20);
            Assert.Equal(new string('1', 20), ReadQR(bytes).Text);
            Assert.Equal(QRVersion.Version2, bytes.InternalQRVersion);

            Code mixed = QR("X");
            mixed.QREscapeCode = 27;
            // ESC ESC puts one literal escape character into the data.
            mixed.Value = "\u001bN123\u001bAABC\u001b8abc\u001b\u001b!";
            Assert.Equal("123ABCabc\u001b!", ReadQR(mixed).Text);

            Code kanji = new Code { Type = BarCodeType.QRCode, QRModel = QRModel.Model2, Element = Module, Quiet = Quiet, QREscapeCode = 27 };
            // ESC K takes the Shift_JIS pairs that follow as Kanji.
            kanji.BinaryValue = new byte[] { 27, (byte)'K', 0x93, 0xFA, 0x96, 0x7B };
            Assert.Equal("日本", ReadQR(kanji).Text);

            Code eci = QR("X");
            eci.QREscapeCode = 27;
            // ECI 26 marks the bytes that follow as UTF-8.
            eci.BinaryValue = Encoding.UTF8.GetBytes("\u001bX000026日本語テキスト");
            Assert.Equal("日本語テキスト", ReadQR(eci).Text);

            Code gs1 = QR("X");
            gs1.QREscapeCode = 27;
            // ESC 1 starts GS1 data (FNC1 in first position), which ZXing reports as ]Q3.
            gs1.Value = "\u001b10104912345678904";
            Assert.Equal("]Q3", ReadQR(gs1).ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
            // FNC1 の英数字モードでは 1 つの % が区切り (GS) なので、データの % は %% と書く
            gs1.Value = "\u001b110AB%CD";
            Assert.Equal("10AB%CD", ReadQR(gs1).Text);
        }

        [Theory]
        [InlineData("\u001bN12A", ErrorNo.QRNumChar)]
        [InlineData("\u001bAABc", ErrorNo.QRAnkChar)]
        [InlineData("\u001bQ", ErrorNo.QREscSeq)]
        [InlineData("\u001bX12", ErrorNo.QRECIAssin)]
        [InlineData("\u001bKAB", ErrorNo.QRKanjiChar)]
        public void EscapeErrors(string value, ErrorNo expected)
        {
            // Each malformed escape sequence must stop the image with its own error number.
            var barCode = new Code { Type = BarCodeType.QRCode, QRModel = QRModel.Model2, QREscapeCode = 27 };
            var errors = Errors(barCode);
            barCode.Value = value;
            Assert.Null(barCode.GetBarCodeImage(ImageFormat.Png));
            Assert.Equal(expected, errors[0]);
        }

        [Fact]
        public void DrawingProperties()
        {
            Code plain = QR("HELLO WORLD 123");
            // Version 1 is 21 modules: 63 + 24 = 87 pixels.
            Assert.Equal(21 * Module + 2 * Quiet, Image(plain).Width);
            // A BarWidth of 21 x 5 + 24 = 129 pixels gives 5 pixels per module and keeps the quiet
            // zones.
            Code wide = QR("HELLO WORLD 123"); wide.BarWidth = 21 * 5 + 2 * Quiet;
            Assert.Equal(21 * 5 + 2 * Quiet, Image(wide).Width);
            Code turned = QR("HELLO WORLD 123"); turned.Rotate = Rotate.Rotate90;
            Assert.Equal("HELLO WORLD 123", ReadQR(turned).Text);
            // For a square symbol, a quarter turn leaves the scaled width unchanged.
            Assert.Equal(Image(plain).Width, turned.GetScaleSize(Unit.Pixel).Width, 0);
            Code colours = QR("HELLO WORLD 123"); colours.BarColor = Color.DarkBlue; colours.BackColor = Color.LightYellow;
            Bitmap image = Image(colours);
            // Pixel (Quiet + 1, Quiet + 1) lies in the dark corner of the finder pattern, and (1,
            // 1) lies in the quiet zone.
            Assert.Equal(Color.DarkBlue.ToArgb(), image.GetPixel(Quiet + 1, Quiet + 1).ToArgb());
            Assert.Equal(Color.LightYellow.ToArgb(), image.GetPixel(1, 1).ToArgb());
            Assert.Equal("HELLO WORLD 123", ReadQR(colours).Text);
        }
    }
}
