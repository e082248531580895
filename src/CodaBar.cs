/*
 * Encodes Codabar (NW-7): the data characters 0-9 - $ : / . + between a start and a stop character
 * A to D (StartChar and StopChar; t n * e stand for A B C D). With CheckCharMode, a check character
 * computed by CheckPattern goes before the stop. Each character is 7 elements, bar first.
 */
namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for CodaBar.
    /// </summary>
    internal class CodaBar : WideNarrowBarCode
    {
        private const string charValue = "0123456789-$:/.+ABCD";

        /// <summary>
        /// One pattern per character of charValue: 7 bits, the first element in bit 6, 1 = wide.
        /// </summary>
        private static int[] barCode = new int[] {
            0x03, 0x06, 0x09, 0x60, 0x12, 0x42, 0x21, 0x24, 0x30, 0x48,
            0x0C, 0x18, 0x45, 0x51, 0x54, 0x15, 0x1A, 0x29, 0x0B, 0x0E
        };

        public CodaBar(BarCodeProperties barCodeProp)
            : base(barCodeProp)
        {
        }

        /// <summary>
        /// Gets or sets the barcode string (data characters only)
        /// </summary>
        public string Value
        {
            get
            {
                return barCodeString;
            }
            set
            {
                errorNo = ErrorNo.NoError;
                try
                {
                    foreach (char c in value)
                    {
                        int i = charValue.IndexOf(c);
                        if (i < 0 || i >= 16) errorNo = ErrorNo.Value;
                    }
                    string data = value;
                    char start = StartStop(barCodeProp.StartChar);
                    char stop = StartStop(barCodeProp.StopChar);
                    if (barCodeProp.CheckCharMode && errorNo == ErrorNo.NoError)
                    {
                        data += CheckCharacter(start + value + stop, value);
                    }
                    barCodeString = start + data + stop;
                    if (errorNo == ErrorNo.NoError)
                        SetPattern(barCode, 7);
                }
                catch
                {
                    errorNo = ErrorNo.Value;
                }
                barCodeProp.InternalValue = barCodeString;
            }
        }

        protected override int CharIndex(char c)
        {
            return charValue.IndexOf(c);
        }

        /// <summary>
        /// a-d and A-D are themselves; t n * e stand for A B C D.
        /// </summary>
        private static char StartStop(char c)
        {
            int i = "tn*e".IndexOf(c);
            return i >= 0 ? "ABCD"[i] : char.ToUpperInvariant(c);
        }

        /// <summary>
        /// The check character by CheckPattern: Modulus16 over every character including start and
        /// stop, the other methods over the data digits.
        /// </summary>
        private char CheckCharacter(string all, string data)
        {
            switch (barCodeProp.CheckPattern)
            {
                case CheckPattern.Modulus11:
                    return Tools.Modulus11(data);
                case CheckPattern.Modulus10Weight2:
                    return Tools.Modulus10Weight2(data);
                case CheckPattern.Modulus10Weight3:
                    return Tools.Modulus10Weight3(data);
                case CheckPattern.SevenCheckDR:
                    return Tools.SevenCheckDR(data);
                case CheckPattern.SevenCheckDSR:
                    return (char)('0' + 7 - (Tools.SevenCheckDR(data) - '0'));
                case CheckPattern.Runes:
                    return Tools.Runes(data);
                default:
                    int sum = 0;
                    foreach (char c in all) sum += charValue.IndexOf(c);
                    return charValue[(16 - sum % 16) % 16];
            }
        }
    }
}
