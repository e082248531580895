/*
 * Encodes a 12-digit product code into a module pattern and draws it. The Value setter pads or
 * truncates the input to twelve characters and can replace the last one with a computed check
 * character. It then fills barCodePattern with one byte per module: 0 for space, 1 for a normal
 * bar and 2 for a bar at the taller guard height. CalcBarWidth turns a requested width into a zoom
 * percentage, and Draw scales each module by that zoom, draws the bars and prints the digits
 * beneath in their module slots.
 */
using System.Drawing;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for UPCA.
    /// </summary>
    internal class UPCA : BarCodeBase
    {
        private const int MAX_UPCA = 12;
        /// <summary>
        /// 109 modules: a 7-module margin, a 3-module start guard, six 7-module digits, a 5-module
        /// centre guard, six more digits and a 3-module end guard make 102, and the last 7 stay 0
        /// as trailing space.
        /// </summary>
        private const int MAX_PATTERN = 109;
        private const int LEFTMARGIN = 7;

        /// <summary>
        /// dat packs b1 into bit 0 through b7 into bit 6; the Value setter reads bits from the
        /// lowest up, so b1 becomes the first module of a digit.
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

        private static string charValue = "0123456789";

        /// <summary>
        /// Rows are picked by a digit's position in charValue. left encodes the six leading digits
        /// and right the six trailing ones.
        /// </summary>
        private static BitData[] left = new BitData[] {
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

        private static BitData[] right = new BitData[]{
        
		new BitData( 1, 1, 1, 0, 0, 1, 0),
        new BitData( 1, 1, 0, 0, 1, 1, 0),
		new BitData( 1, 1, 0, 1, 1, 0, 0),
		new BitData( 1, 0, 0, 0, 0, 1, 0),
		new BitData( 1, 0, 1, 1, 1, 0, 0),
		new BitData( 1, 0, 0, 1, 1, 1, 0),
		new BitData( 1, 0, 1, 0, 0, 0, 0),
		new BitData( 1, 0, 0, 0, 1, 0, 0),
		new BitData( 1, 0, 0, 1, 0, 0, 0),
		new BitData( 1, 1, 1, 0, 1, 0, 0),
		new BitData( 0, 0, 0, 0, 0, 0, 0)
    };

        /// <summary>
        ///Constructor 
        /// </summary>
        /// <param name="barCodeProp">Containts information for a barcode</param>
        public UPCA(BarCodeProperties barCodeProp)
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
                    length = MAX_UPCA;
                    char[] c1 = new char[length];

                    int i;
                    // Missing positions become '0' and characters past the twelfth are dropped, so
                    // "123" becomes "123000000000" before any check character is applied.
                    for (i = 0; i < length; i++)
                    {
                        char c2 = '0';
                        if (value.Length > i) c2 = value[i];
                        c1[i] = c2;
                    }
                    if (barCodeProp.CheckCharMode)
                    {
                        c1[length - 1] = (char)0;
                        // The check character is computed from the first eleven characters only.
                        checkChar = Tools.Modulus10Weight3(new string(c1, 0, length - 1));
                        c1[length - 1] = checkChar;
                    }
                    barCodeString = new string(c1, 0, length);
                    foreach (char c2 in barCodeString)
                    {
                        // The search stops at a match. A non-digit runs i to 10, and reading
                        // charValue[10] throws into the catch, which sets ErrorNo.Value.
                        for (i = 0; charValue[i] != '\0' && charValue[i] != c2; i++) ;
                        if (charValue[i] == '\0') errorNo = ErrorNo.Value;
                    }
                    int cPos = 0;
                    int i1 = 0, j = 0, l = 0;

                    patternSize = MAX_PATTERN;
                    barCodePattern = new byte[patternSize];

                    // Modules 0 to 6 stay 0 as the leading margin.
                    cPos = cPos + LEFTMARGIN;
                    barCodePattern[cPos++] = 2;
                    barCodePattern[cPos++] = 0;
                    barCodePattern[cPos++] = 2;

                    // The first digit is written at level 2 so its bars extend with the guards;
                    // the next five use level 1.
                    for (i = 0; charValue[i] != '\0' && charValue[i] != barCodeString[l]; i++) ;
                    byte ck = 0x01;
                    for (j = 0; j < 7; j++)
                    {
                        if ((left[i].dat & ck) != 0) barCodePattern[cPos++] = 2; else barCodePattern[cPos++] = 0;
                        ck <<= 1;
                    }
                    l++;
                    for (i1 = 0; i1 < 5; i1++)
                    {
                        for (i = 0; charValue[i] != '\0' && charValue[i] != barCodeString[l]; i++) ;
                        ck = 0x01;
                        for (j = 0; j < 7; j++)
                        {
                            if ((left[i].dat & ck) != 0) barCodePattern[cPos++] = 1; else barCodePattern[cPos++] = 0;
                            ck <<= 1;
                        }
                        l++;
                    }

                    // The five-module centre guard separates the left and right halves.
                    barCodePattern[cPos++] = 0;
                    barCodePattern[cPos++] = 2;
                    barCodePattern[cPos++] = 0;
                    barCodePattern[cPos++] = 2;
                    barCodePattern[cPos++] = 0;

                    for (i1 = 0; i1 < 5; i1++)
                    {
                        for (i = 0; charValue[i] != '\0' && charValue[i] != barCodeString[l]; i++) ;
                        ck = 0x01;
                        for (j = 0; j < 7; j++)
                        {
                            if ((right[i].dat & ck) != 0) barCodePattern[cPos++] = 1; else barCodePattern[cPos++] = 0;
                            ck <<= 1;
                        }
                        l++;
                    }
                    // The twelfth digit is written at level 2 like the first, then comes the end
                    // guard, after which cPos is 102.
                    for (i = 0; charValue[i] != '\0' && charValue[i] != barCodeString[l]; i++) ;
                    ck = 0x01;
                    for (j = 0; j < 7; j++)
                    {
                        if ((right[i].dat & ck) != 0) barCodePattern[cPos++] = 2; else barCodePattern[cPos++] = 0;
                        ck <<= 1;
                    }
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
        /// Calculates barwidth and zoom of barcodes
        /// </summary>
        protected internal override void CalcBarWidth()
        {
            // A non-positive BarWidth leaves the current zoom untouched.
            if (barCodeProp.BarWidth <= 0)
                return;
            double fBarWidth = 0;

            fBarWidth = 35.97; // UPCA_BAR_WIDTH
            // 35.97 equals 109 modules times the 0.33 mm module width used in Draw, so zoom is the
            // percentage that makes the whole pattern span InternalBarWidth. For example, 71.94
            // gives 200, and results outside 50..200 are clamped.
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
            // The transform is captured before base.Draw and restored, along with the page unit,
            // at the end, so the caller's Graphics state is left as it was found.
            System.Drawing.Drawing2D.Matrix oldMatrix = g.Transform;
            base.Draw(g, display);

            int x = 0, y = 0;
            double dpix = barCodeProp.DpiX;
            double dpiy = barCodeProp.DpiY;
            double doubleBarHeight;
            Unit unit = Unit.Pixel;
            GraphicsUnit oldPageUnit = g.PageUnit;
            g.PageUnit = GraphicsUnit.Pixel;
            // Drawing to a display, or in any unit other than pixels, switches to millimetres and
            // uses the graphics' own DPI; only pixel output keeps the DPI from barCodeProp.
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
            // Digit width is estimated as 14/24 of the text height and is used only to centre each
            // digit in its 7-module slot.
            double doubleMessageWidth = (doubleMessageHeight / 24) * 14;

            if (barCodeProp.ShowMessage == false)
                doubleMessageHeight = 0;

            // One module is 0.33 mm scaled by Zoom, so zoom 150 gives 0.495 mm; in pixel output a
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
            // Level-2 bars are taller by Zoom/100 mm unless FlatHeight is set, in which case every
            // bar has the same height.
            if (barCodeProp.FlatHeight == false)
                doubleFlatHeight = doubleFlatHeight + ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.Zoom / 100.0, dpiy);
            // Sizes are converted back to millimetres, and the height gains a 0.3 mm gap, scaled
            // by Zoom, when digits are shown.
            double size1 = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, (patternSize * barWidth), dpix);
            double size2 = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, (doubleBarHeight + doubleMessageHeight), dpiy);

            if (barCodeProp.ShowMessage)
                size2 = size2 + 0.3 * barCodeProp.Zoom / 100;

            // The background is filled in unrotated coordinates; only the reported size is swapped
            // for 90 and 270 degree rotation.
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
                // Digit positions follow the pattern layout. The first digit is centred in the
                // 7-module margin, and digits 1 to 5 start at module 17 (margin, guard and first
                // digit). Digits 6 to 10 start at 17 + 35 + 5 = 57, and the last digit at 92 + 10
                // = 102, in the trailing space.
                double LeftMessageStart = ((barWidth * 7) - doubleMessageWidth) / 2;
                double MessageHeight = doubleBarHeight + ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 0.3 * barCodeProp.Zoom / 100, dpiy);
                string charBarCode = barCodeString.Substring(0, 1);
                DrawString(g, LeftMessageStart, MessageHeight, charBarCode, 1, unit, dpix, dpiy, iCharHeight);
                LeftMessageStart = barWidth * 17;
                LeftMessageStart = LeftMessageStart + (barWidth * 7 - doubleMessageWidth) / 2;
                for (x = 1; x < 6; x++)
                {
                    charBarCode = barCodeString.Substring(x, 1);
                    DrawString(g, LeftMessageStart, MessageHeight, charBarCode, 1, unit, dpix, dpiy, iCharHeight);
                    LeftMessageStart += barWidth * 7;
                }
                LeftMessageStart += barWidth * 5;
                for (x = 6; x < 11; x++)
                {
                    charBarCode = barCodeString.Substring(x, 1);
                    DrawString(g, LeftMessageStart, MessageHeight, charBarCode, 1, unit, dpix, dpiy, iCharHeight);
                    LeftMessageStart += barWidth * 7;
                }
                LeftMessageStart += barWidth * 10;
                charBarCode = barCodeString.Substring(11, 1);
                DrawString(g, LeftMessageStart, MessageHeight, charBarCode, 1, unit, dpix, dpiy, iCharHeight);
            }
            DrawDemoString(g, 0, 0, display);
            g.PageUnit = oldPageUnit;
            g.Transform = oldMatrix;
            oldMatrix.Dispose();
        }
    }
}
