/*
 * Encodes a string into a fixed 23-character four-state bar pattern and draws it. The Value setter
 * passes the input to ConvertValue, which maps each character through charValue to one or two code
 * values, each stored as value plus one. ConvertValue then pads or cuts the data to 20 slots,
 * appends a modulus-19 check value and a stop value, and rebuilds a readable copy in
 * internalValue. The setter expands each stored character through barCode into six pattern
 * entries. CalcZoom and CalcBarWidth set Zoom and Point, which CalcBarCodeSize, GetScaleSize and
 * Draw turn into a module of Point/6 points wide and a symbol six modules high.
 */
namespace JalvoRia.VBReport8.BarCode
{
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class CustomerBarCode : BarCodeBase
{
    /// <summary>
    /// Three element heights packed one per four-bit group into dat: b1 in bits 0-3, b2 in bits 4-7
    /// and b3 in bits 8-11. For example (1, 3, 2) gives 1 | 3&lt;&lt;4 | 2&lt;&lt;8 = 0x231. Values
    /// must stay below 16 or they spill into the next group.
    /// </summary>
    private struct BitData
    {
        public byte b1;
        public byte b2;
        public byte b3;
        public UInt16 dat;
        public BitData(byte b1, byte b2, byte b3)
        {
            this.b1 = b1;
            this.b2 = b2;
            this.b3 = b3;
            this.dat = (UInt16)((byte)((b1) & 0xff) |
             ((byte)((b2) & 0xff) << 4) |
             ((byte)((b3) & 0xff) << 8));
        }
    }

    /// <summary>
    /// Maps an input byte ch to a code value val1 and, for letters, a second code value val2; a
    /// val2 of -1 means the character fills one data slot.
    /// </summary>
    private struct CharValue
    {
        public byte ch;
        public int val1;
        public int val2;
        public CharValue(byte ch, int val1, int val2)
        {
            this.ch = ch;
            this.val1 = val1;
            this.val2 = val2;
        }
    }

    /// <summary>
    /// Searched front to back by ConvertValue and its reparse loop. Upper and lower case share
    /// pairs: A-J are 11 then 0-9, K-T are 12 then 0-9, and U-Z are 13 then 0-5, so each letter
    /// costs two of the 20 data slots. The final entry with ch 0 ends every search, so an unlisted
    /// character gets val1 21, which selects the all-zero NoChar row of barCode. Uppercase rows
    /// come first, so the reparse always emits uppercase.
    /// </summary>
    static CharValue[] charValue = {
        new CharValue((byte)'0', 0, -1),
        new CharValue((byte)'1', 1, -1),
        new CharValue((byte)'2', 2, -1),
        new CharValue((byte)'3', 3, -1),
        new CharValue((byte)'4', 4, -1),
        new CharValue((byte)'5', 5, -1),
        new CharValue((byte)'6', 6, -1),
        new CharValue((byte)'7', 7, -1),
        new CharValue((byte)'8', 8, -1),
        new CharValue((byte)'9', 9, -1),
        new CharValue((byte)'-', 10, -1),
        new CharValue(193, 11, -1),
        new CharValue(194, 12, -1),
        new CharValue(195, 13, -1),
        new CharValue(196, 14, -1),
        new CharValue(197, 15, -1),
        new CharValue(198, 16, -1),
        new CharValue(199, 17, -1),
        new CharValue(200, 18, -1),
        new CharValue((byte)'A', 11, 0),
        new CharValue((byte)'a', 11, 0),
        new CharValue((byte)'B', 11, 1),
        new CharValue((byte)'b', 11, 1),
        new CharValue((byte)'C', 11, 2),
        new CharValue((byte)'c', 11, 2),
        new CharValue((byte)'D', 11, 3),
        new CharValue((byte)'d', 11, 3),
        new CharValue((byte)'E', 11, 4),
        new CharValue((byte)'e', 11, 4),
        new CharValue((byte)'F', 11, 5),
        new CharValue((byte)'f', 11, 5),
        new CharValue((byte)'G', 11, 6),
        new CharValue((byte)'g', 11, 6),
        new CharValue((byte)'H', 11, 7),
        new CharValue((byte)'h', 11, 7),
        new CharValue((byte)'I', 11, 8),
        new CharValue((byte)'i', 11, 8),
        new CharValue((byte)'J', 11, 9),
        new CharValue((byte)'j', 11, 9),
        new CharValue((byte)'K', 12, 0),
        new CharValue((byte)'k', 12, 0),
        new CharValue((byte)'L', 12, 1),
        new CharValue((byte)'l', 12, 1),
        new CharValue((byte)'M', 12, 2),
        new CharValue((byte)'m', 12, 2),
        new CharValue((byte)'N', 12, 3),
        new CharValue((byte)'n', 12, 3),
        new CharValue((byte)'O', 12, 4),
        new CharValue((byte)'o', 12, 4),
        new CharValue((byte)'P', 12, 5),
        new CharValue((byte)'p', 12, 5),
        new CharValue((byte)'Q', 12, 6),
        new CharValue((byte)'q', 12, 6),
        new CharValue((byte)'R', 12, 7),
        new CharValue((byte)'r', 12, 7),
        new CharValue((byte)'S', 12, 8),
        new CharValue((byte)'s', 12, 8),
        new CharValue((byte)'T', 12, 9),
        new CharValue((byte)'t', 12, 9),
        new CharValue((byte)'U', 13, 0),
        new CharValue((byte)'u', 13, 0),
        new CharValue((byte)'V', 13, 1),
        new CharValue((byte)'v', 13, 1),
        new CharValue((byte)'W', 13, 2),
        new CharValue((byte)'w', 13, 2),
        new CharValue((byte)'X', 13, 3),
        new CharValue((byte)'x', 13, 3),
        new CharValue((byte)'Y', 13, 4),
        new CharValue((byte)'y', 13, 4),
        new CharValue((byte)'Z', 13, 5),
        new CharValue((byte)'z', 13, 5),
        new CharValue(0, 21, -1) /* No char */
    };

    /// <summary>
    /// Element heights for each code value, indexed by that value. Stored characters are value plus
    /// one, so STARTCHAR 20 selects row 19 (start) and STOPCHAR 21 selects row 20 (stop). Draw
    /// casts each number to ElementType.
    /// </summary>
    static BitData[] barCode =
    {
        new BitData(1, 4, 4), /* 0 */
        new BitData(1, 1, 4), /* 1 */
        new BitData(1, 3, 2), /* 2 */
        new BitData(3, 1, 2), /* 3 */
        new BitData(1, 2, 3), /* 4 */
        new BitData(1, 4, 1), /* 5 */
        new BitData(3, 2, 1), /* 6 */
        new BitData(2, 1, 3), /* 7 */
        new BitData(2, 3, 1), /* 8 */
        new BitData(4, 1, 1), /* 9 */
        new BitData(4, 1, 4), /* - */
        new BitData(3, 2, 4), /* CC1 */
        new BitData(3, 4, 2), /* CC2 */
        new BitData(2, 3, 4), /* CC3 */
        new BitData(4, 3, 2), /* CC4 */
        new BitData(2, 4, 3), /* CC5 */
        new BitData(4, 2, 3), /* CC6 */
        new BitData(4, 4, 1), /* CC7 */
        new BitData(1, 1, 1), /* CC8 */
        new BitData(0, 1, 3), /* start */
        new BitData(3, 1, 0), /* stop */
        new BitData(0, 0, 0)  /* NoChar */
    };

    /// <summary>
    /// 23 characters (start, 20 data, check, stop) times six entries each, since each of the three
    /// heights is followed by a 0 entry.
    /// </summary>
    const int MAX_PATTERN = 138;
    /// <summary>
    /// Stored forms of start and stop. ConvertValue also uses STARTCHAR as the number of data slots
    /// and STOPCHAR as the index just past the last data slot.
    /// </summary>
    const int STARTCHAR = 20;
    const int STOPCHAR = 21;
    /// <summary>
    /// Stored form of code value 14 (the CC4 row). It pads unused data slots and also serves as the
    /// first four-bit mask 0x000F in the Value setter.
    /// </summary>
    const int CC4 = 15;

    /// <summary>
    /// Readable copy of the encoded data, with control codes written as ~CC1 to ~CC8.
    /// </summary>
    string internalValue = "";

    public CustomerBarCode(BarCodeProperties barCodeProp)
        : base(barCodeProp)
    {
    }

    public string Value
    {
        set
        {
            try
            {
                errorNo = ErrorNo.NoError;
                // Must be cleared here because ConvertValue only appends to it.
                internalValue = "";
                barCodeString = ConvertValue(value);
                // The pattern size is fixed, because ConvertValue always returns 23 characters.
                patternSize = MAX_PATTERN;
                barCodePattern = new byte[MAX_PATTERN];

                int j = 0;
                int n = 0;
                for (int i = 0; i < barCodeString.Length; i++)
                {
                    char ch = barCodeString[i];
                    // The mask starts at the low four bits and moves left by four after each
                    // element, so j = 0, 1 and 2 pick b1, b2 and b3.
                    UInt16 e1 = CC4;
                    j = 0;
                    for (; j < 3; j++)
                    {
                        int charValueIndex = 0;
                        try
                        {
                            // Subtracting one from the stored character gives the barCode row.
                            charValueIndex = Convert.ToInt32(ch) - 1;
                        }
                        catch
                        {
                        }

                        int e = barCode[charValueIndex].dat & e1;
                        e >>= j * 4;
                        // For '3', stored as 4, barCode[3] = (3, 1, 2) writes 3, 0, 1, 0, 2, 0.
                        barCodePattern[n++] = (byte)e;
                        barCodePattern[n++] = 0;
                        e1 <<= 4;
                    }
                }
            }
            catch
            {
                // Any exception during conversion or expansion, such as a row outside barCode,
                // ends here as ErrorNo.Value.
                errorNo = ErrorNo.Value;
            }

            // Runs after success and failure alike; after a failure it holds whatever ConvertValue
            // appended before the exception.
            barCodeProp.InternalValue = internalValue;
        }
    }

    /// <summary>
    /// Builds the stored form: index 0 holds start, 1 to 20 hold data, 21 holds the check and 22
    /// holds stop.
    /// </summary>
    private string ConvertValue(string sourceString)
    {
        int i = 0;
        int n = 0;
        // Leaves room for the start plus up to two values per input character. The minimum of 24
        // fits the fixed layout and its terminator when the input is short.
        char[] barCodeChars = new char[Math.Max(sourceString.Length * 4, STOPCHAR + 3)];

        barCodeChars[n++] = (char)STARTCHAR;

        foreach (char ch in sourceString)
        {
            i = 0;
            // Stops at the first matching byte or at the ch 0 sentinel. A char above 255 can never
            // equal a byte, so it falls through to the sentinel.
            for (; charValue[i].ch != 0 && charValue[i].ch != ch; i++)
            {
            }
            barCodeChars[n++] = (char)(charValue[i].val1 + 1);
            if (charValue[i].val2 != -1)
            {
                barCodeChars[n++] = (char)(charValue[i].val2 + 1);
            }
        }

        // Index of the last data slot written; 20 means the data fill slots 1 to 20 exactly.
        int checkpoint = n - 1;

        // For short data, slots up to index 20 are filled with CC4. For example "1-2" fills slots
        // 1 to 3, and slots 4 to 20 get 17 CC4 values.
        if (checkpoint < STARTCHAR)
        {
            while (n < STOPCHAR)
            {
                barCodeChars[n++] = (char)CC4;
            }
        }

        // For long data, everything past slot 20 is dropped, which can split a letter's two
        // values.
        if (checkpoint > STARTCHAR)
        {
            n = STOPCHAR;
        }
        int check = 0;
        barCodeChars[n] = '\0';
        i = 1;
        // Sums the code values (stored minus one) over data slots 1 to 20.
        for (; i < n; i++)
        {
            int aValue = 0;
            try
            {
                aValue = Convert.ToInt32(barCodeChars[i]) - 1;
            }
            catch
            {
            }
            check += aValue;
        }

        // The check is (19 - sum mod 19) mod 19, so data plus check add up to a multiple of 19.
        // For "1-2" the sum is 1 + 10 + 2 + 17 × 14 = 251, 251 mod 19 = 4, so the check is 15,
        // stored as 16.
        check %= 19;

        if (check != 0)
        {
            check = 19 - check;
        }

        barCodeChars[n++] = (char)(check + 1);
        barCodeChars[n++] = (char)(STOPCHAR);
        barCodeChars[n] = '\0';

        // reparse check string for user's drawing
        for (i = 1; barCodeChars[i] != STOPCHAR; i++)
        {
            // The loop visits slots 1 to 21 (data and check), stops at the stop value, and appends
            // the readable form of each slot.
            int aValue = 0;
            int aNextValue = 0;
            try
            {
                aValue = Convert.ToInt32(barCodeChars[i]);
                // Slot 21 holds the check, so no partner is read for it.
                if (i < STOPCHAR)
                {
                    aNextValue = Convert.ToInt32(barCodeChars[i + 1]);
                }
            }
            catch
            {
            }
            if (aValue == CC4)
            {
                internalValue += "~CC4";
            }
            else if (1 <= aValue && aValue <= 11)
            {
                // Values 1 to 11 are the digits and '-', whose charValue rows sit at value minus
                // one.
                internalValue += new string((char)charValue[aValue - 1].ch, 1);
            }
            else
            {
                // Values not handled below, such as 22 from an unlisted character, add nothing.
                switch (aValue)
                {
                    case 12:
                    case 13:
                    case 14:
                        // From slot 20 on, a value of 12 to 14 has no partner inside the data, so
                        // it is shown as a control code. Earlier slots treat it as a letter's
                        // first value.
                        if (i >= STARTCHAR)
                        {
                            switch (aValue)
                            {
                                case 12:
                                    internalValue += "~CC1";
                                    break;
                                case 13:
                                    internalValue += "~CC2";
                                    break;
                                case 14:
                                    internalValue += "~CC3";
                                    break;
                            }
                        }
                        else
                        {
                            int k = 0;
                            // Finds the row whose (val1, val2) equals this value and the next one
                            // minus one each. For example 13 followed by 6 is (12, 5), which first
                            // matches 'P'.
                            for (; charValue[k].val1 != aValue - 1 || charValue[k].val2 != aNextValue - 1; k++)
                            {
                            }
                            internalValue += new string((char)charValue[k].ch, 1);
                            // Skips the partner slot just consumed.
                            i++;
                        }
                        break;
                    case 16:
                        internalValue += "~CC5";
                        break;
                    case 17:
                        internalValue += "~CC6";
                        break;
                    case 18:
                        internalValue += "~CC7";
                        break;
                    case 19:
                        internalValue += "~CC8";
                        break;
                }
            }
        }

        return new string(barCodeChars, 0, n);
    }

    protected internal override bool CalcBarCodeSize()
    {
        // With no pattern and no size yet, reports a 200 by 100 pixel placeholder in millimetres
        // and returns false.
        if (patternSize == 0 && barCodeSize.Width == 0)
        {
            barCodeSize = new BarCodeSizeD(
                ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Millimeter, 200, barCodeProp.DpiX),
                ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Millimeter, 100, barCodeProp.DpiY)
            );
            return false;
        }
        // A set BarWidth rewrites Zoom and Point through CalcBarWidth before they are read below.
        if (barCodeProp.BarWidth != 0) CalcBarWidth();
        // The module is Point/6 points, in mm. The width is patternSize (138) modules and the
        // height is six modules.
        double sbw = ConvertUnits.InternalConvertUnit(Unit.Point, Unit.Millimeter, barCodeProp.Point / 6, 0);
        double charHeight = sbw * 6;
        double symWidth = patternSize * sbw;
        double symHeight = charHeight;

        // A 90 or 270 degree rotation swaps the reported width and height.
        if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
        {
            double temp = symWidth;
            symWidth = symHeight;
            symHeight = temp;
        }
        barCodeSize = new BarCodeSizeD(symWidth, symHeight);
        barCodeProp.BarCodeSize = barCodeSize;
        return true;
    }

    protected internal override void CalcBarWidth()
    {
        if (barCodeProp.BarWidth <= 0) return;

        // Full symbol width at zoom 100 (Point 10): 138 modules of 10/6 points equal 23 × 10
        // points, here in mm.
        double sbw = ConvertUnits.InternalConvertUnit(Unit.Point, Unit.Millimeter, 10, 0) * 23;
        // For example, a requested width 1.5 times that gives zoom 150. The result is clamped to
        // 80..200 before CalcZoom.
        int zoom = (int)(barCodeProp.InternalBarWidth * 100 / sbw);
        if (zoom < 80) zoom = 80;
        if (zoom > 200) zoom = 200;
        CalcZoom(zoom, false);
    }

    /// <summary>
    /// Sets Zoom and derives Point = Zoom / 10. In pixel mode the size is first snapped to a
    /// multiple of six pixels, so each module is a whole number of pixels, and the snapped size is
    /// kept in Point2 for GetScaleSize.
    /// </summary>
    protected internal override void CalcZoom(int zoom, bool isZoom)
    {
        barCodeProp.Zoom = zoom;
        double sbw = barCodeProp.Zoom / 10.0;

        // An out-of-range value is recorded as a Zoom or BarWidth error, depending on the caller,
        // and then clamped.
        if (barCodeProp.Zoom < 80 || barCodeProp.Zoom > 200)
        {
            errorNo = isZoom ? ErrorNo.Zoom : ErrorNo.BarWidth;
            if (barCodeProp.Zoom < 80) barCodeProp.Zoom = 80;
            if (barCodeProp.Zoom > 200) barCodeProp.Zoom = 200;
        }
        if (barCodeProp.Unit == Unit.Pixel)
        {
            double dpi = barCodeProp.DpiX;
            if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
                dpi = barCodeProp.DpiY;
            int npixel = (int)ConvertUnits.InternalConvertUnit(Unit.Point, Unit.Pixel, barCodeProp.Zoom / 10.0, dpi);
            // Rounds up to a multiple of six; for example 13 pixels become 18.
            if (npixel % 6 != 0) npixel += 6 - (npixel % 6);
            sbw = ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Point, npixel, dpi);
            // If rounding up passes 20 points (zoom 200), the value is rounded down instead, for
            // example to 12.
            if (sbw > 20)
            {
                npixel = (int)ConvertUnits.InternalConvertUnit(Unit.Point, Unit.Pixel, barCodeProp.Zoom / 10.0, dpi);
                if (npixel % 6 != 0) npixel -= npixel % 6;
                sbw = ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Point, npixel, dpi);
            }
            barCodeProp.Point2 = sbw;
            // Zoom is rewritten from the snapped size and truncated, so Point below matches Point2
            // to one decimal.
            barCodeProp.Zoom = (int)(sbw * 10);
        }
        barCodeProp.Point = barCodeProp.Zoom / 10.0;
    }

    protected internal override BarCodeSizeD GetScaleSize()
    {
        double symWidth;
        double symHeight;

        // When Point2 is set, the module is Point2/6 points, which is Point2 × 25.4 / 432 mm. The
        // height is six modules, Point2 × 25.4 / 72 mm.
        if (barCodeProp.Point2 != 0)
        {
            symWidth = Convert.ToSingle(barCodeProp.Point2 * 25.4 / 432 * patternSize);
            symHeight = Convert.ToSingle(barCodeProp.Point2 * 25.4 / 72);
        }
        else
        {
            // Otherwise the module is counted in whole pixels, truncated by the integer division.
            // For example Point 10 at 600 dpi gives 6000 / 432 = 13 pixels, so the width is 13 ×
            // 138 = 1794 pixels, about 75.9 mm.
            int nx = Convert.ToInt32(barCodeProp.Point * barCodeProp.DpiX) / 432;
            symWidth = nx * patternSize * 25.4 / barCodeProp.DpiX;
            int ny = Convert.ToInt32(barCodeProp.Point * barCodeProp.DpiY) / 432;
            symHeight = ny * 6 * 25.4 / barCodeProp.DpiY;
        }
        if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
        {
            double temp = symWidth;
            symWidth = symHeight;
            symHeight = temp;
        }
        return new BarCodeSizeD(symWidth, symHeight);
    }

    internal override void Draw(Graphics g, bool display)
    {
        // Saved before base.Draw runs and restored at the end, together with the page unit changed
        // below.
        Matrix sourceMatrix = g.Transform;
        base.Draw(g, display);
        int i = 0;
        int j = 0;
        double dpiX = barCodeProp.DpiX;
        double dpiY = barCodeProp.DpiY;
        Unit unit = Unit.Pixel;
        GraphicsUnit sourceGraphicsUnit = g.PageUnit;

        // Draw each pattern

        g.PageUnit = GraphicsUnit.Pixel;
        // Screen display or a non-pixel unit draws in millimetres at the Graphics resolution.
        // Otherwise drawing is in pixels at the property DPI.
        if (display || barCodeProp.Unit != Unit.Pixel)
        {
            g.PageUnit = GraphicsUnit.Millimeter;
            dpiX = g.DpiX;
            dpiY = g.DpiY;
            unit = Unit.Millimeter;
        }

        double sbw = ConvertUnits.InternalConvertUnit(Unit.Point, unit, barCodeProp.Point / 6, dpiX);
        // In pixel mode a module that truncates to zero pixels is widened to one pixel so it stays
        // visible.
        if (unit == Unit.Pixel && (int)sbw == 0)
        {
            sbw = 1;
        }
        double charHeight = sbw * 6;

        double symWidth = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, patternSize * sbw, dpiX);
        double symHeight = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, sbw * 6, dpiY);

        g.FillRectangle(barCodeProp.BackColorBrush,
            0, 0,
            (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, symWidth, dpiX),
            (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, symHeight, dpiY));

        // Only the reported size is swapped; the drawing below stays in the unrotated frame.
        if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
        {
            double temp = symWidth;
            symWidth = symHeight;
            symHeight = temp;
        }
        barCodeSize = new BarCodeSizeD(symWidth, symHeight);
        barCodeProp.BarCodeSize = barCodeSize;
        i = 0;
        j = 0;
        // Each entry takes one module along x, the 0 entries included. The six-module height is
        // split into thirds: Bar spans all of it, HalfShortBar the two thirds from the top edge,
        // HalfLongBar the lower two thirds, and ShortBar the middle third.
        for (; i < patternSize; i++)
        {
            switch ((ElementType)barCodePattern[i])
            {
                case ElementType.Bar:
                    FillRectangle(g, i * sbw, j, sbw, charHeight, unit, dpiX, dpiY);
                    break;
                case ElementType.HalfShortBar:
                    FillRectangle(g, i * sbw, j, sbw, charHeight * 2 / 3,
                        unit, dpiX, dpiY);
                    break;
                case ElementType.HalfLongBar:
                    FillRectangle(g, i * sbw, j + charHeight / 3, sbw, charHeight * 2 / 3,
                        unit, dpiX, dpiY);
                    break;
                case ElementType.ShortBar:
                    FillRectangle(g, i * sbw, j + charHeight / 3, sbw, charHeight / 3,
                        unit, dpiX, dpiY);
                    break;
            }
        }

        DrawDemoString(g, 0, 0, display);
        g.PageUnit = sourceGraphicsUnit;
        g.Transform = sourceMatrix;
        sourceMatrix.Dispose();
    }
}
}
