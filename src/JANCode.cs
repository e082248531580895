/*
 * Encodes a JAN/EAN-13 or EAN-8 code (Length 13 or 8) into a module pattern and draws it, as UPCA
 * does: the Value setter pads or truncates the input to Length characters and can replace the
 * last one with a Modulus10Weight3 check character. Each digit takes 7 modules from table A (odd),
 * B (even) or C (right half); in EAN-13 the first digit is not drawn as bars but chooses the A/B
 * parity of digits 2 to 7, and is printed left of the bars. barCodePattern holds 0 for space,
 * 1 for a bar and 2 for a guard bar at the taller height.
 */
using System.Drawing;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for JANCode.
    /// </summary>
    internal class JANCode : BarCodeBase
    {
        private const int LEFTMARGIN = 7;

        private static string charValue = "0123456789";

        /// <summary>
        /// Table A (odd parity), first module first. Table C is its complement and table B the
        /// reverse of C.
        /// </summary>
        private static string[] tableA = new string[] {
            "0001101", "0011001", "0010011", "0111101", "0100011",
            "0110001", "0101111", "0111011", "0110111", "0001011"
        };

        /// <summary>
        /// The A/B choice for digits 2 to 7 of EAN-13, row picked by the first digit.
        /// </summary>
        private static string[] parity = new string[] {
            "AAAAAA", "AABABB", "AABBAB", "AABBBA", "ABAABB",
            "ABBAAB", "ABBBAA", "ABABAB", "ABABBA", "ABBABA"
        };

        /// <summary>
        ///Constructor 
        /// </summary>
        /// <param name="barCodeProp">Containts information for a barcode</param>
        public JANCode(BarCodeProperties barCodeProp)
            : base(barCodeProp)
        {
        }

        /// <summary>
        /// Gets or sets the barcode string
        /// </summary>
        /// <value>barcode string</value>
        public string Value
        {
            get
            {
                return barCodeString;
            }
            set
            {
                // errorNo keeps a Zoom error from CalcZoom; a bad value replaces it.
                try
                {
                    char[] c1 = new char[length];
                    int i;
                    for (i = 0; i < length; i++)
                    {
                        char c2 = '0';
                        if (value.Length > i) c2 = value[i];
                        c1[i] = c2;
                    }
                    if (barCodeProp.CheckCharMode)
                    {
                        checkChar = Tools.Modulus10Weight3(new string(c1, 0, length - 1));
                        c1[length - 1] = checkChar;
                    }
                    barCodeString = new string(c1, 0, length);
                    foreach (char c2 in barCodeString)
                    {
                        if (charValue.IndexOf(c2) < 0) errorNo = ErrorNo.Value;
                    }
                    if (errorNo == ErrorNo.Value)
                    {
                        barCodeProp.InternalValue = barCodeString;
                        return;
                    }

                    // 13 桁は先頭の 1 桁をバーにしない
                    int first = length == 13 ? 1 : 0;
                    int half = (length - first) / 2;
                    string leftParity = length == 13 ? parity[barCodeString[0] - '0'] : "AAAA";

                    patternSize = LEFTMARGIN * 2 + 3 + half * 7 + 5 + half * 7 + 3;
                    barCodePattern = new byte[patternSize];
                    int cPos = LEFTMARGIN;
                    cPos = SetGuard(cPos, "101");
                    for (i = 0; i < half; i++)
                    {
                        cPos = SetDigit(cPos, barCodeString[first + i], leftParity[i]);
                    }
                    cPos = SetGuard(cPos, "01010");
                    for (i = 0; i < half; i++)
                    {
                        cPos = SetDigit(cPos, barCodeString[first + half + i], 'C');
                    }
                    SetGuard(cPos, "101");
                }
                catch
                {
                    errorNo = ErrorNo.Value;
                }
                barCodeProp.InternalValue = barCodeString;
            }
        }

        private int SetGuard(int cPos, string guard)
        {
            foreach (char c in guard)
            {
                barCodePattern[cPos++] = (byte)(c == '1' ? 2 : 0);
            }
            return cPos;
        }

        private int SetDigit(int cPos, char digit, char table)
        {
            string a = tableA[digit - '0'];
            for (int j = 0; j < 7; j++)
            {
                char m;
                if (table == 'A') m = a[j];
                else if (table == 'C') m = a[j] == '1' ? '0' : '1';
                else m = a[6 - j] == '1' ? '0' : '1';
                barCodePattern[cPos++] = (byte)(m == '1' ? 1 : 0);
            }
            return cPos;
        }

        /// <summary>
        /// Calculates barwidth and zoom of barcodes
        /// </summary>
        protected internal override void CalcBarWidth()
        {
            if (barCodeProp.BarWidth <= 0)
                return;
            // patternSize modules of 0.33 mm make the width at zoom 100.
            int zoom = (int)((barCodeProp.InternalBarWidth * 100.0) / (patternSize * 0.33));
            if (zoom < 50) zoom = 50;
            if (zoom > 200) zoom = 200;
            CalcZoom(zoom, true);
        }

        /// <summary>
        /// Draws barcodes
        /// </summary>
        /// <param name="g">Graphics surface for drawing</param>
        /// <param name="display">Mode of drawing depending on printer or display</param>
        internal override void Draw(Graphics g, bool display)
        {
            System.Drawing.Drawing2D.Matrix oldMatrix = g.Transform;
            GraphicsUnit oldPageUnit = g.PageUnit;
            base.Draw(g, display);
            double dpix, dpiy;
            Unit unit = SetDrawUnit(g, display, out dpix, out dpiy);
            int iCharHeight = (int)ConvertUnits.InternalConvertUnit(Unit.Millimeter, Unit.Pixel, charHeight, dpiy);

            double barWidth, doubleBarHeight, doubleMessageHeight, size1, size2;
            MeasureProductCode(unit, dpix, dpiy, out barWidth, out doubleBarHeight, out doubleMessageHeight, out size1, out size2);
            // 数字の幅は高さの 14/24 として、7 モジュールの中央に置く
            double fontPoint = barCodeProp.Font.Size * ConvertUnits.ConvertFromFontSize(barCodeProp.Font);
            double doubleMessageWidth = ConvertUnits.ConvertGraphicsUnit(GraphicsUnit.Point, unit, fontPoint, dpiy) / 24 * 14;
            double doubleFlatHeight = doubleBarHeight;
            if (barCodeProp.FlatHeight == false)
                doubleFlatHeight = doubleFlatHeight + ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.Zoom / 100.0, dpiy);

            g.FillRectangle(barCodeProp.BackColorBrush, 0, 0, (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, size1, dpix),
                (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, size2, dpiy));
            SetBarCodeSize(size1, size2);

            for (int x = 0; x < patternSize; x++)
            {
                if (barCodePattern[x] == 1)
                    FillRectangle(g, x * barWidth, 0, barWidth, doubleBarHeight, unit, dpix, dpiy);
                if (barCodePattern[x] == 2)
                    FillRectangle(g, x * barWidth, 0, barWidth, doubleFlatHeight, unit, dpix, dpiy);
            }
            if (barCodeProp.ShowMessage)
            {
                // EAN-13 の先頭の桁は左の余白に、残りは左右の半分の下に 7 モジュールずつ置く
                int first = length == 13 ? 1 : 0;
                int half = (length - first) / 2;
                double MessageHeight = doubleBarHeight + ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 0.3 * barCodeProp.Zoom / 100, dpiy);
                double offset = (barWidth * 7 - doubleMessageWidth) / 2;
                if (first == 1)
                    DrawString(g, offset, MessageHeight, barCodeString, 1, unit, dpix, dpiy, iCharHeight);
                for (int i = 0; i < half * 2; i++)
                {
                    int module = LEFTMARGIN + 3 + i * 7 + (i >= half ? 5 : 0);
                    DrawString(g, barWidth * module + offset, MessageHeight, barCodeString.Substring(first + i, 1), 1, unit, dpix, dpiy, iCharHeight);
                }
            }
            DrawDemoString(g, 0, 0, display);
            g.PageUnit = oldPageUnit;
            g.Transform = oldMatrix;
            oldMatrix.Dispose();
        }
    }
}
