/*
 * Encodes Code 39: 0-9 A-Z space - . $ / + % framed by the start/stop character *, with the
 * modulus 43 check character before the stop when CheckCharMode is set. Each character is 9
 * elements, bar first, 3 of them wide.
 */
namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for Code39.
    /// </summary>
    internal class Code39 : WideNarrowBarCode
    {
        /// <summary>
        /// The data characters in the order of their check values 0 to 42, then *.
        /// </summary>
        private const string charValue = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%*";

        /// <summary>
        /// One pattern per character of charValue: 9 bits, the first element in bit 8, 1 = wide.
        /// </summary>
        private static int[] barCode = new int[] {
            0x034, 0x121, 0x061, 0x160, 0x031, 0x130, 0x070, 0x025, 0x124, 0x064,
            0x109, 0x049, 0x148, 0x019, 0x118, 0x058, 0x00D, 0x10C, 0x04C, 0x01C,
            0x103, 0x043, 0x142, 0x013, 0x112, 0x052, 0x007, 0x106, 0x046, 0x016,
            0x181, 0x0C1, 0x1C0, 0x091, 0x190, 0x0D0, 0x085, 0x184, 0x0C4, 0x0A8,
            0x0A2, 0x08A, 0x02A, 0x094
        };

        public Code39(BarCodeProperties barCodeProp)
            : base(barCodeProp)
        {
        }

        /// <summary>
        /// Gets or sets the barcode string (without the * framing)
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
                    int sum = 0;
                    foreach (char c in value)
                    {
                        int i = charValue.IndexOf(c);
                        if (i < 0 || i > 42) errorNo = ErrorNo.Value;
                        sum += i;
                    }
                    string data = value;
                    if (barCodeProp.CheckCharMode && errorNo == ErrorNo.NoError)
                    {
                        data += charValue[sum % 43];
                    }
                    barCodeString = "*" + data + "*";
                    if (errorNo == ErrorNo.NoError)
                        SetPattern(barCode, 9);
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
    }
}
