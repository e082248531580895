/*
 * Encodes an 8-character compressed product code into a module pattern and draws it. The Value
 * setter pads or truncates the input to eight characters and can replace the last one with a check
 * character that SetCheckChar computes from an expanded digit string. It then encodes characters 1
 * to 6, choosing a table for each position from the value of the last character. CalcBarWidth and
 * Draw scale and render the pattern, using 0 for space, 1 for a normal bar and 2 for a taller
 * guard bar.
 */
using System.Drawing;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for UPCE.
    /// </summary>
    internal class UPCE : BarCodeBase
    {
        private const int MAX_UPCE = 8;
        /// <summary>
        /// 65 modules: a 7-module margin, a 3-module start guard, six 7-module digits and a
        /// 6-module end guard make 58, and the last 7 stay 0 as trailing space.
        /// </summary>
        private const int MAX_PATTERN = 65;
        private const int LEFTMARGIN = 7;

        /// <summary>
        /// dat packs b1 into bit 0 through b7 into bit 6; the Value setter reads bits from the
        /// lowest up, so b1 becomes a digit's first module.
        /// </summary>
        private struct BitData
        {
            public byte b1, b2, b3, b4, b5, b6, b7, dat;

            public BitData(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7)
            {
                this.b1 = b1; this.b2 = b2; this.b3 = b3; this.b4 = b4; this.b5 = b5; this.b6 = b6; this.b7 = b7;
                dat = (byte)((b1 & 0xFF) + ((b2 & 0xFF) << 1) + ((b3 & 0xFF) << 2) + ((b4 & 0xFF) << 3) + ((b5 & 0xFF) << 4) + ((b6 & 0xFF) << 5) + ((b7 & 0xFF) << 6));
            }
        }
        /// <summary>
        /// Holds one table reference per encoded position, so barCode[p][d] is the BitData for
        /// digit d at position p.
        /// </summary>
        private struct ParityBits
        {
            public BitData[][] barCode;

            public ParityBits(BitData[] bar1, BitData[] bar2, BitData[] bar3, BitData[] bar4, BitData[] bar5, BitData[] bar6)
            {
                barCode = new BitData[6][];
                barCode[0] = bar1;
                barCode[1] = bar2;
                barCode[2] = bar3;
                barCode[3] = bar4;
                barCode[4] = bar5;
                barCode[5] = bar6;
            }

        }

        private static string charValue = "0123456789";

        /// <summary>
        /// chrO and chrE are both indexed by digit value; which of them a position uses is decided
        /// by parity.
        /// </summary>
        private static BitData[] chrO = new BitData[] {
		new BitData(0, 0, 0, 1, 1, 0, 1),
		new BitData(0, 0, 1, 1, 0, 0, 1),
		new BitData(0, 0, 1, 0, 0, 1, 1),
		new BitData(0, 1, 1, 1, 1, 0, 1),
		new BitData(0, 1, 0, 0, 0, 1, 1),
		new BitData(0, 1, 1, 0, 0, 0, 1),
		new BitData(0, 1, 0, 1, 1, 1, 1),
		new BitData(0, 1, 1, 1, 0, 1, 1),
		new BitData(0, 1, 1, 0, 1, 1, 1),
		new BitData(0, 0, 0, 1, 0, 1, 1),
		new BitData(0, 0, 0, 0, 0, 0, 0)
    };

        private static BitData[] chrE = new BitData[] {
		new BitData(0, 1, 0, 0, 1, 1, 1),
		new BitData(0, 1, 1, 0, 0, 1, 1),
		new BitData(0, 0, 1, 1, 0, 1, 1),
		new BitData(0, 1, 0, 0, 0, 0, 1), 
		new BitData(0, 0, 1, 1, 1, 0, 1),
		new BitData(0, 1, 1, 1, 0, 0, 1),
		new BitData(0, 0, 0, 0, 1, 0, 1),
		new BitData(0, 0, 1, 0, 0, 0, 1),
		new BitData(0, 0, 0, 1, 0, 0, 1),
		new BitData(0, 0, 1, 0, 1, 1, 1),
		new BitData(0, 0, 0, 0, 0, 0, 0)
    };

        /// <summary>
        /// The row is chosen by the value of the last character and the column by position 0 to 5.
        /// For example, a last character '0' encodes positions 0 to 2 with chrE and 3 to 5 with
        /// chrO.
        /// </summary>
        private static ParityBits[] parity = new ParityBits[] {
        new ParityBits( chrE, chrE, chrE, chrO, chrO, chrO ),
		new ParityBits( chrE, chrE, chrO, chrE, chrO, chrO ),
		new ParityBits( chrE, chrE, chrO, chrO, chrE, chrO ),
		new ParityBits( chrE, chrE, chrO, chrO, chrO, chrE ),
		new ParityBits( chrE, chrO, chrE, chrE, chrO, chrO ),
		new ParityBits( chrE, chrO, chrO, chrE, chrE, chrO ),
		new ParityBits( chrE, chrO, chrO, chrO, chrE, chrE ),
		new ParityBits( chrE, chrO, chrE, chrO, chrE, chrO ),
		new ParityBits( chrE, chrO, chrE, chrO, chrO, chrE ),
		new ParityBits( chrE, chrO, chrO, chrE, chrO, chrE ),
		new ParityBits( chrE, chrE, chrE, chrE, chrE, chrE )
    };


        /// <summary>
        ///Constructor 
        /// </summary>
        /// <param name="barCodeProp">Containts information for a barcode</param>  
        public UPCE(BarCodeProperties barCodeProp)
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
                // errorNo is reset on every assignment. Any exception below, including a null
                // value failing at value.Length, sets it to ErrorNo.Value.
                errorNo = ErrorNo.NoError;
                try
                {
                    length = MAX_UPCE;
                    char[] c1 = new char[length];

                    int i;
                    // Missing positions become '0' and characters past the eighth are dropped, so
                    // "12" becomes "12000000".
                    for (i = 0; i < length; i++)
                    {
                        char chr = '0';
                        if (value.Length > i) chr = value[i];
                        c1[i] = chr;
                    }
                    if (barCodeProp.CheckCharMode)
                    {
                        c1[length - 1] = (char)0;
                        // The check character is computed from the first seven characters only.
                        checkChar = SetCheckChar(new string(c1, 0, length - 1));
                        c1[length - 1] = checkChar;
                    }
                    barCodeString = new string(c1, 0, length);
                    foreach (char chr2 in barCodeString)
                    {
                        // A non-digit runs i to 10, and reading charValue[10] throws into the
                        // catch, which sets ErrorNo.Value.
                        for (i = 0; charValue[i] != '\0' && charValue[i] != chr2; i++) ;
                        if (charValue[i] == '\0') errorNo = ErrorNo.Value;
                    }
                    int cPos = 0;
                    int i1 = 0, j = 0, l2 = 0, l = 0;

                    patternSize = MAX_PATTERN;
                    barCodePattern = new byte[patternSize];

                    // Modules 0 to 6 stay 0 as the leading margin.
                    cPos = cPos + LEFTMARGIN;
                    barCodePattern[cPos++] = 2;
                    barCodePattern[cPos++] = 0;
                    barCodePattern[cPos++] = 2;

                    // l2 is the digit value of the last character and selects the parity row.
                    // Character 0 is never encoded into bars and appears only in the printed text.
                    for (l2 = 0; charValue[l2] != '\0' && charValue[l2] != barCodeString[7]; l2++) ;
                    l = 1;
                    for (i1 = 0; i1 < 6; i1++)
                    {
                        for (i = 0; charValue[i] != '\0' && charValue[i] != barCodeString[l]; i++) ;
                        byte ck = 0x01;
                        for (j = 0; j < 7; j++)
                        {
                            // All six digits are written at level 1; positions differ only in
                            // which table supplies their BitData.
                            if ((parity[l2].barCode[i1][i].dat & ck) != 0) barCodePattern[cPos++] = 1; else barCodePattern[cPos++] = 0;
                            ck <<= 1;
                        }
                        l++;
                    }
                    // The end guard is six modules whose last is at level 2, after which cPos is
                    // 58.
                    barCodePattern[cPos++] = 0;
                    barCodePattern[cPos++] = 2;
                    barCodePattern[cPos++] = 0;
                    barCodePattern[cPos++] = 2;
                    barCodePattern[cPos++] = 0;
                    barCodePattern[cPos++] = 2;
                }
                catch
                {
                    errorNo = ErrorNo.Value;
                }
                barCodeProp.InternalValue = barCodeString;
            }
        }

        /// <summary>
        /// Builds a 10-digit string in upces[1] through upces[10] from sourceString, with the layout
        /// chosen by sourceString[6]. Only that range is passed to Tools.Modulus10Weight3, so upces[0]
        /// does not affect the result.
        /// </summary>
        private char SetCheckChar(string sourceString)
        {
            char[] upces = new char[20];
            upces[0] = sourceString[0];
            int i = 0;
            switch (sourceString[6])
            {
                // For '0' to '2': positions 1 and 2 take sourceString[1..2], position 3 takes sourceString[6],
                // four zeros follow, and positions 8 to 10 take sourceString[3..5]. So "0123452" gives
                // "1220000345".
                case '0':
                case '1':
                case '2':
                    sourceString.CopyTo(1, upces, 1, 2);
                    sourceString.CopyTo(6, upces, 3, 1);
                    for (i = 4; i < 8; i++) upces[i] = '0';
                    sourceString.CopyTo(3, upces, 8, 3);
                    break;
                // For '3': sourceString[1..3], five zeros, then sourceString[4..5], so "0123453" gives
                // "1230000045".
                case '3':
                    sourceString.CopyTo(1, upces, 1, 3);
                    for (i = 4; i < 9; i++) upces[i] = '0';
                    sourceString.CopyTo(4, upces, 9, 2);
                    break;
                // For '4': sourceString[1..4], five zeros, then sourceString[5], so "0123454" gives
                // "1234000005".
                case '4':
                    sourceString.CopyTo(1, upces, 1, 4);
                    for (i = 5; i < 10; i++) upces[i] = '0';
                    sourceString.CopyTo(5, upces, 10, 1);
                    break;
                // Any other character: sourceString[1..5], four zeros, then sourceString[6], so "0123457"
                // gives "1234500007".
                default:
                    sourceString.CopyTo(1, upces, 1, 5);
                    for (i = 6; i < 10; i++) upces[i] = '0';
                    sourceString.CopyTo(6, upces, 10, 1);
                    break;
            }
            upces[11] = '\0';

            return Tools.Modulus10Weight3(new string(upces, 1, 10));
        }

        /// <summary>
        /// Calculates barwidth and zoom of barcodes
        /// </summary>
        protected internal override void CalcBarWidth()
        {
            // A non-positive BarWidth leaves the current zoom untouched.
            if (barCodeProp.BarWidth <= 0)
                return;
            double fBarWidth = 0;

            fBarWidth = 21.45; // UPCE_BAR_WIDTH
            // 21.45 equals 65 modules times the 0.33 mm module width used in Draw, so zoom is the
            // percentage that makes the pattern span InternalBarWidth. For example, 10.725 gives
            // 50; results are clamped to 50..200.
            int zoom = (int)((barCodeProp.InternalBarWidth * 100.0) / fBarWidth);
            if (zoom < 50) zoom = 50;
            if (zoom > 200) zoom = 200;
            CalcZoom(zoom, true);
        }
        /// <summary>
        /// Draws barcodes
        /// </summary>
        /// <param name="g">Graphics surface for drawing</param>
        /// <param name="display">Mode of drawing depending on 
        /// printer or display
        /// </param>
        internal override void Draw(Graphics g, bool display)
        {
            // The transform captured before base.Draw and the page unit are both restored at the
            // end, leaving the caller's Graphics state as it was found.
            System.Drawing.Drawing2D.Matrix oldMatrix = g.Transform;
            base.Draw(g, display);


            int x = 0, y = 0;
            double dpix = barCodeProp.DpiX;
            double dpiy = barCodeProp.DpiY;
            double doubleBarHeight;
            Unit unit = Unit.Pixel;
            GraphicsUnit oldPageUnit = g.PageUnit;
            g.PageUnit = GraphicsUnit.Pixel;
            // Display output, or any unit other than pixels, switches to millimetres and uses the
            // graphics' own DPI; only pixel output keeps the DPI from barCodeProp.
            if (display || barCodeProp.Unit != Unit.Pixel)
            {
                g.PageUnit = GraphicsUnit.Millimeter;
                dpix = g.DpiX;
                dpiy = g.DpiY;
                unit = Unit.Millimeter;
            }
            int iCharHeight = (int)ConvertUnits.InternalConvertUnit(Unit.Millimeter, Unit.Pixel, charHeight, dpiy);

            double fontSize = ConvertUnits.ConvertFromFontSize(barCodeProp.Font);
            double fontPoint = barCodeProp.Font.Size * fontSize;
            double doubleMessageHeight = ConvertUnits.ConvertGraphicsUnit(GraphicsUnit.Point, unit, fontPoint, dpiy);
            // Digit width is estimated as 14/24 of the text height, used only for centring; the
            // height drops to 0 when digits are hidden, so the total size excludes text.
            double doubleMessageWidth = (doubleMessageHeight / 24) * 14;

            if (barCodeProp.ShowMessage == false)
                doubleMessageHeight = 0;

            // One module is 0.33 mm scaled by Zoom, so zoom 50 gives 0.165 mm; in pixel output a
            // width below one pixel is raised to one.
            double barWidth = ModuleWidth(unit, dpix);
            if (unit == Unit.Pixel && (int)barWidth == 0)
                barWidth = 1;
            // An explicit BarHeight takes precedence; otherwise the height is 22.86 mm scaled by
            // Zoom.
            if (barCodeProp.BarHeight != 0)
                doubleBarHeight = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalBarHeight, dpiy);
            else
                doubleBarHeight = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 22.86 * barCodeProp.Zoom / 100, dpiy);
            double doubleFlatHeight = doubleBarHeight;
            // Level-2 guard bars are taller by Zoom/100 mm unless FlatHeight is set, in which case
            // every bar has the same height.
            if (barCodeProp.FlatHeight == false)
                doubleFlatHeight = doubleFlatHeight + ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.Zoom / 100.0, dpiy);
            // Sizes are converted back to millimetres, and the height gains a 0.3 mm gap, scaled
            // by Zoom, when digits are shown.
            double size1 = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, (patternSize * barWidth), dpix);
            double size2 = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, (doubleBarHeight + doubleMessageHeight), dpiy);

            if (barCodeProp.ShowMessage)
                size2 = size2 + 0.3 * barCodeProp.Zoom / 100;

            // The background is filled in unrotated coordinates; only the reported size, which is
            // also stored in barCodeProp, is swapped for 90 and 270 degree rotation.
            g.FillRectangle(barCodeProp.BackColorBrush, 0, 0, (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, size1, dpix),
                (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, size2, dpiy));
            if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
            { // rotate
                double doubletemp = size1;
                size1 = size2;
                size2 = doubletemp;
            }

            barCodeSize = new BarCodeSizeD(size1, size2);
            barCodeProp.BarCodeSize = barCodeSize;

            x = 0;
            y = 0;
            // Each module is a column barWidth wide starting at x * barWidth, and a 0 module draws
            // nothing.
            for (x = 0; x < patternSize; x++)
            {
                if (barCodePattern[x] == 1)
                    FillRectangle(g, x * barWidth, y, barWidth, doubleBarHeight, unit, dpix, dpiy);
                if (barCodePattern[x] == 2)
                    FillRectangle(g, x * barWidth, y, barWidth, doubleFlatHeight, unit, dpix, dpiy);
            }
            if (barCodeProp.ShowMessage)
            {
                // The first character is centred in the 7-module margin. Characters 1 to 6 start
                // at module 10 (margin plus start guard), and after them the position is 10 + 42 =
                // 52; adding 6 puts the last character at module 58, in the trailing space.
                double LeftMessageStart = ((barWidth * 7) - doubleMessageWidth) / 2;
                double MessageHeight = doubleBarHeight + ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 0.3 * barCodeProp.Zoom / 100, dpiy);
                string charBarCode = barCodeString.Substring(0, 1);
                DrawString(g, LeftMessageStart, MessageHeight, charBarCode, 1, unit, dpix, dpiy, iCharHeight);
                LeftMessageStart = barWidth * 10;
                LeftMessageStart = LeftMessageStart + (barWidth * 7 - doubleMessageWidth) / 2;
                for (x = 1; x < 7; x++)
                {
                    charBarCode = barCodeString.Substring(x, 1);
                    DrawString(g, LeftMessageStart, MessageHeight, charBarCode, 1, unit, dpix, dpiy, iCharHeight);
                    LeftMessageStart += barWidth * 7;
                }
                LeftMessageStart += barWidth * 6;
                charBarCode = barCodeString.Substring(7, 1);
                DrawString(g, LeftMessageStart, MessageHeight, charBarCode, 1, unit, dpix, dpiy, iCharHeight);
            }
            DrawDemoString(g, 0, 0, display);
            g.PageUnit = oldPageUnit;
            g.Transform = oldMatrix;
            oldMatrix.Dispose();
        }
    }
}
