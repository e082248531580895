/*
 * Builds and draws an interleaved two-of-five symbol from a digit string. The Value setter fits
 * the input to an even digit count, either at a fixed length or padded with a leading '0' in free
 * mode, and can replace the last digit with a check digit. It then writes narrow and wide bars and
 * spaces: a 10-slot margin, a start group, ten elements per digit pair, and an end group. CalcZoom
 * maps Zoom to a narrow module of 1.016 mm × Zoom / 100, snapped to whole pixels in pixel mode.
 * CalcBarCodeSize, GetScaleSize and Draw count each wide element as 1.5 extra modules and add
 * optional bearer bars and a text line. CalcBarCodeSize also sets the charHeight and Font that
 * Draw uses for the text.
 */
namespace JalvoRia.VBReport8.BarCode
{
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class ITF : BarCodeBase
{
    /// <summary>
    /// Five width flags packed into dat, b1 in bit 0 through b5 in bit 4; a set bit makes that
    /// element wide. Every digit row has exactly two set bits; for example '1' is (1,0,0,0,1) =
    /// 0b10001.
    /// </summary>
    private struct BitData
    {
        public byte b1;
        public byte b2;
        public byte b3;
        public byte b4;
        public byte b5;
        public byte dat;
        public BitData(byte b1, byte b2, byte b3, byte b4, byte b5)
        {
            this.b1 = b1;
            this.b2 = b2;
            this.b3 = b3;
            this.b4 = b4;
            this.b5 = b5;
            this.dat = (byte)((byte)((b1) & 0xff) |
             (byte)(((b2) & 0xff) << 1) |
             (byte)(((b3) & 0xff) << 2) |
             (byte)(((b4) & 0xff) << 3) |
             (byte)(((b5) & 0xff) << 4));
        }
    }

    /// <summary>
    /// A digit's index in this string is its row in barCode.
    /// </summary>
    static String charValue = "0123456789";

    /// <summary>
    /// Indexed by digit value; row 10 is all narrow.
    /// </summary>
    static BitData[] barCode =
    {
        new BitData(0, 0, 1, 1, 0), /* 0 */
        new BitData(1, 0, 0, 0, 1), /* 1 */
        new BitData(0, 1, 0, 0, 1), /* 2 */
        new BitData(1, 1, 0, 0, 0), /* 3 */
        new BitData(0, 0, 1, 0, 1), /* 4 */
        new BitData(1, 0, 1, 0, 0), /* 5 */
        new BitData(0, 1, 1, 0, 0), /* 6 */
        new BitData(0, 0, 0, 1, 1), /* 7 */
        new BitData(1, 0, 0, 1, 0), /* 8 */
        new BitData(0, 1, 0, 1, 0), /* 9 */
        new BitData(0, 0, 0, 0, 0)  /* others */
    };

    /// <summary>
    /// Number of empty slots before the start group. The pattern size formula also uses it as the
    /// ten elements per digit pair, so changing it changes both terms.
    /// </summary>
    const int LEFTMARGIN = 10;

    /// <summary>
    /// When true, the setter adds the check slot and even padding to length itself. When false,
    /// exactly length characters are used.
    /// </summary>
    bool isFree;

    public ITF(BarCodeProperties barCodeProp)
        : base(barCodeProp)
    {
    }

    public bool IsFree
    {
        set
        {
            isFree = value;
        }
        get
        {
            return isFree;
        }
    }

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
                int i, j ;
                int start = 0;
                // In fixed mode the buffer holds exactly length characters, with the input cut or
                // right-padded with '0'.
                char[] buffer = new char[length];
                if (isFree)
                {
                    if (barCodeProp.CheckCharMode == true) length++;     /* Add '0' for check sum digit. */
                    int orgLength = length;
                    length += (length % 2);                  /* Count is even number check */
                    buffer = new char[length];
                    // An odd original count gets a leading '0' so the digits pair up. For example
                    // length 7 without check mode becomes 8, and "1234567" becomes "01234567".
                    if (orgLength % 2 != 0)
                    {
                        buffer[start++] = '0';
                    }
                }

                i = start;
                j = 0;
                for (; i < length; i++)
                {
                    char ch = '0';
                    // Input shorter than the remaining slots is padded with '0' on the right.
                    if (value.Length > j)
                    {
                        ch = value[j];
                    }
                    buffer[i] = ch;
                    j++;
                }

                //
                // Calc Check Digit
                //
                if (barCodeProp.CheckCharMode == true)
                {
                    // In free mode the slot kept for the check digit is cleared, because the copy
                    // above may have filled it from a longer input.
                    if (isFree == true) buffer[i - 1] = '0';
                    buffer[length - 1] = '\0';
                    // The check digit is computed over every character before the last slot and
                    // stored in that slot, so in fixed mode it replaces the last input digit.
                    checkChar = Tools.Modulus10Weight3(new String(buffer, 0, length - 1));
                    buffer[length - 1] = checkChar;                    
                }

                barCodeString = new String(buffer, 0, length);

                //
                // Check Value
                //
                
                foreach (char ch in barCodeString)
                {
                    i = 0;

                    // A digit stops this search at its position. The string holds no '\0', so any
                    // other character runs the index past the end, and the exception lands in the
                    // catch below with ErrorNo.Value.
                    for (; charValue[i] != 0 && charValue[i] != ch; i++)
                        ;
                    if (charValue[i] == 0) errorNo = ErrorNo.Value;
                }

                //
                // Calc Pattern
                //
                int position = 0;
                int j1 = 0;

                // For example 6 digits give 3 × 10 + 7 + 20 = 57 slots: 10 margin, 4 start, 30
                // data, 3 end, and 10 trailing slots left at their default.
                patternSize = length / 2 * LEFTMARGIN + 7 + 20;    // Buffer size = bar num * data length + margin + (start/stop pattern)
                barCodePattern = new byte[patternSize];

                // The margin slots before the start group keep the array's default value.
                position += LEFTMARGIN;
                /*
                 * Draw Start Pattern
                 */
                barCodePattern[position++] = (byte)ElementType.Bar;
                barCodePattern[position++] = (byte)ElementType.Space;
                barCodePattern[position++] = (byte)ElementType.Bar;
                barCodePattern[position++] = (byte)ElementType.Space;

                //
                // Draw Pattern
                //
                for (; barCodeString[j1] != 0; j1 += 2)
                {
                    int idx1 = 0;

                    for(;charValue[idx1] !=0 && charValue[idx1] != barCodeString[j1] ; idx1++)
                        ;

                    int idx2 = 0;

                    for(;charValue[idx2] !=0 && charValue[idx2] != barCodeString[j1+1] ; idx2++)
                        ;

                    // Walks bits 0 to 4 from low to high, writing a bar from the first digit and
                    // then a space from the second. For example the pair "12" gives WideBar,
                    // Space, Bar, WideSpace, Bar, Space, Bar, Space, WideBar, WideSpace.
                    byte basePat = 1;
                    i = 0;
                    while (i < 5)
                    {
                        if ((barCode[idx1].dat & basePat) != 0)
                        {
                            barCodePattern[position++] = (byte)ElementType.WideBar;
                        }
                        else
                        {
                            barCodePattern[position++] = (byte)ElementType.Bar;
                        }
                        if ((barCode[idx2].dat & basePat) != 0)
                        {
                            barCodePattern[position++] = (byte)ElementType.WideSpace;
                        }
                        else
                        {
                            barCodePattern[position++] = (byte)ElementType.Space;
                        }
                        i++;
                        basePat <<= 1;
                    }
                    
                    // The loop header's zero test never matches a digit, so this check is what
                    // ends the loop after the last pair.
                    if (j1 + 2 >= barCodeString.Length)
                    {
                        break;
                    }
                }

                //
                // Draw End Pattern
                //
                barCodePattern[position++] = (byte)ElementType.WideBar;
                barCodePattern[position++] = (byte)ElementType.Space;
                barCodePattern[position++] = (byte)ElementType.Bar;
            }
            catch
            {
                // Exceptions from the copy, the lookups or the pattern writes set ErrorNo.Value;
                // barCodeString keeps its last assigned value.
                errorNo = ErrorNo.Value;
            }
            
            barCodeProp.InternalValue = barCodeString;
        }
    }

    protected internal override void CalcBarWidth()
    {
        if (barCodeProp.BarWidth <= 0) return;

        double symWidth = 0;
        int nWideBar = 0;

        int i = 0;
        for (i = 0; i < patternSize; i++)
        {
            if (barCodePattern[i] == (byte)ElementType.WideBar || barCodePattern[i] == (byte)ElementType.WideSpace)
            {
                nWideBar++;
            }
        }
        // Width in mm at zoom 100: every slot is one 1.016 mm module, and each wide element adds
        // 1.5 more.
        symWidth = (patternSize + nWideBar * 1.5) * 1.016;

        // For example, a requested width of half that gives zoom 50. The result is clamped to
        // 25..120.
        int zoom = (int)(barCodeProp.InternalBarWidth * 100 / symWidth);
        if (zoom < 25) zoom = 25;
        if (zoom > 120) zoom = 120;
        CalcZoom(zoom, true);
    }

    protected internal override void CalcZoom(int zoom, bool isZoom)
    {
        barCodeProp.Zoom = zoom;
        double symWidth = 1.016;
        // An out-of-range zoom records a Zoom or BarWidth error, depending on the caller, and is
        // then clamped.
        if (barCodeProp.Zoom < 25 || barCodeProp.Zoom > 120)
        {
            errorNo = isZoom ? ErrorNo.Zoom : ErrorNo.BarWidth;
            if (zoom < 25) barCodeProp.Zoom = 25;
            if (zoom > 120) barCodeProp.Zoom  = 120;
        }

        if (barCodeProp.Unit == Unit.Pixel)
        {
            double dpi = barCodeProp.DpiX;
            if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
                dpi = barCodeProp.DpiY;

            // Convert zoom value to pixel
            double sbw = symWidth * barCodeProp.Zoom / 100;
            // Module width in whole pixels. The +0.1 lets a value just under an integer reach it,
            // and at least one pixel is kept.
            int npixel = (int)(sbw * dpi / 25.4 + 0.1);
            if (npixel == 0) npixel++;

            // Adjust value to Even
            if (npixel % 2 != 0)
            {
                // An odd count is made even: upward below zoom 70, downward from 70 on. For
                // example 96 dpi at zoom 100 gives 3.84 + 0.1, truncated to 3, then 2.
                if (barCodeProp.Zoom < 70)
                {
                    npixel++;
                }
                else
                {
                    npixel--;
                }
            }

            // Convert pixel to point
            while (true)
            {
                // Zoom is recomputed from the snapped pixel width and rounded up. The width grows
                // a pixel at a time until Zoom reaches 25. For example 2 pixels at 96 dpi are
                // 0.529 mm, giving Zoom 53.
                sbw = npixel * (25.4 / dpi);
                barCodeProp.Zoom = (int)Math.Ceiling(100 * sbw / symWidth);
                if (barCodeProp.Zoom >= 25) break;
                npixel++;
            }
            
        }
        barCodeProp.Point = barCodeProp.Zoom / 10.0;
    }

    protected internal override BarCodeSizeD GetScaleSize()
    {
        // The narrow module is counted in whole pixels at DpiX, rounded, so this width follows the
        // pixel grid.
        int nx = Convert.ToInt32(1.016 * barCodeProp.Zoom / 100 * barCodeProp.DpiX / 25.4);
        double bearerBarWidth = barCodeProp.ShowBearer ? 4.8 * barCodeProp.Zoom / 100 : 0;

        // Count wide bars
        int nWideBar = 0;
        int i = 0;
        for (i = 0; i < patternSize; i++)
        {
            if (barCodePattern[i] == (byte)ElementType.WideBar || barCodePattern[i] == (byte)ElementType.WideSpace)
            {
                nWideBar++;
            }
        }
        // Adds one module per slot, 1.5 extra per wide element, and a bearer on both sides.
        double symWidth = (patternSize + nWideBar * 1.5) * nx * 25.4 / barCodeProp.DpiX
            + bearerBarWidth * 2;
        double symHeight;

        // The height comes from the barCodeSize computed earlier. After a 90 or 270 degree
        // rotation that size is stored swapped, so its Width holds the unrotated height before the
        // swap below.
        if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
        {
            symHeight = barCodeSize.Width;
        }
        else
        {
            symHeight = barCodeSize.Height;
        }

        if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
        {
            double temp = symWidth;
            symWidth = symHeight;
            symHeight = temp;
        }

        return new BarCodeSizeD(symWidth, symHeight);
    }

    protected internal override bool CalcBarCodeSize()
    {
        if (patternSize == 0 && barCodeSize.Width == 0)
        {
            barCodeSize = new BarCodeSizeD(
                ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Millimeter, 200, barCodeProp.DpiX),
                ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Millimeter, 100, barCodeProp.DpiY)
            );
            return false;
        }
        if (barCodeProp.BarWidth != 0) CalcBarWidth();
        int nWideBar = 0;
        int i = 0;
        for (i = 0; i < patternSize; i++)
        {
            if (barCodePattern[i] == (byte)ElementType.WideBar || barCodePattern[i] == (byte)ElementType.WideSpace)
            {
                nWideBar++;
            }
        }
        // After a 90 or 270 degree rotation the text size is converted with DpiX instead.
        double dpiY = barCodeProp.DpiY;
        if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
        {
            dpiY = barCodeProp.DpiX;
        }

        double charSize = barCodeProp.InternalCharSize;
        // Sizes below 0.352778 mm, one point, are raised to it. Zero or less selects the default
        // of 5.72 mm × Zoom / 100.
        if (0 < charSize && charSize < 0.352778)
        {
            charSize = 0.352778;
        }
        // charHeight is also read by Draw to size the message text.
        charHeight = charSize > 0 ? charSize : 5.72 * barCodeProp.Zoom / 100;

        // Replaces the Font with one whose point size equals charHeight, keeping its name and
        // style.
        barCodeProp.Font = new Font(barCodeProp.Font.Name,
            (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, Unit.Point, charHeight, dpiY),
            barCodeProp.Font.Style);

        double fontSize = ConvertUnits.InternalConvertUnit(Unit.Point, Unit.Millimeter, barCodeProp.Font.Size, dpiY);
        double fontWidth = ConvertUnits.ConvertFromFontSize(barCodeProp.Font);
        // Height of the text line: font size in mm times the factor from ConvertFromFontSize. It
        // is added below the bars only when the message is shown.
        double charWidth = fontSize * fontWidth;

        
        // At zoom 100 the module is 1.016 mm, the bars are 31.8 mm unless BarHeight is set, and
        // shown bearers are 4.8 mm on all four sides.
        double barWidth = 1.016 * barCodeProp.Zoom / 100;
        double barHeight = barCodeProp.BarHeight != 0 ? barCodeProp.InternalBarHeight : 31.8 * barCodeProp.Zoom / 100;
        if (barCodeProp.ShowMessage)
        {
            barHeight += charWidth;
        }
        double bearerBarWidth = barCodeProp.ShowBearer ? 4.8 * barCodeProp.Zoom / 100 : 0;
        double bearerBarHeight = bearerBarWidth;
        // For example 2 digits at zoom 100 without bearers give 37 slots with 5 wide elements: (37
        // + 7.5) × 1.016 = 45.212 mm.
        double symWidth = (patternSize + nWideBar * 1.5) * barWidth + bearerBarWidth * 2;
        double symHeight = barHeight + bearerBarHeight * 2;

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

        int nWideBar = 0;

        for (i = 0; i < patternSize; i++)
        {
            if (barCodePattern[i] == (byte)ElementType.WideBar || barCodePattern[i] == (byte)ElementType.WideSpace)
            {
                nWideBar++;
            }
        }

        // Text height in pixels for DrawString, taken from the charHeight set by CalcBarCodeSize.
        int charHeightD = (int)ConvertUnits.InternalConvertUnit(Unit.Millimeter, Unit.Pixel, charHeight, dpiY);

        double fontWidth = ConvertUnits.ConvertFromFontSize(barCodeProp.Font);
        double charWidth = barCodeProp.Font.Size * fontWidth;
               
        double msgHeight = ConvertUnits.ConvertGraphicsUnit(GraphicsUnit.Point, unit, charWidth, dpiY);

        // Horizontal step per message digit, fixed at 36.5/57.2 of the text line height.
        double spaceCharWidth = msgHeight / 57.2 * 36.5;   // For Data Character spaces

        // With the message hidden, the text line adds nothing to the height.
        if (!barCodeProp.ShowMessage)
        {
            msgHeight = 0;
        }

        double barWidth = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 1.016 * barCodeProp.Zoom / 100, dpiX);
        // In pixel mode, a module whose whole-pixel part is 1 or less is drawn 2 pixels wide.
        if (unit == Unit.Pixel && (int)barWidth <= 1)
        {
            barWidth = 2;
        }
        
        double barHeight = barCodeProp.BarHeight != 0 ? 
            ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalBarHeight, dpiY) :
            ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 31.8 * barCodeProp.Zoom / 100, dpiY);
        double bearerBarWidth = barCodeProp.ShowBearer ?
            ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 4.8 * barCodeProp.Zoom / 100, dpiX) :
            0;
        double bearerBarHeight = barCodeProp.ShowBearer ?
            ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 4.8 * barCodeProp.Zoom / 100, dpiY) :
            0;

        double symWidth = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, (patternSize + nWideBar * 1.5) * barWidth + bearerBarWidth * 2, dpiX);
        double symHeight = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, barHeight + msgHeight + bearerBarHeight * 2, dpiY);

        g.FillRectangle(barCodeProp.BackColorBrush,
            0, 0,
            (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, symWidth, dpiX), 
            (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, symHeight, dpiY));

        if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
        {
            double temp = symWidth;
            symWidth = symHeight;
            symHeight = temp;
        }
        barCodeSize = new BarCodeSizeD(symWidth, symHeight);
        barCodeProp.BarCodeSize = barCodeSize;

        double symWidthNoMargin;

        // Four bearer rectangles on the left, top, right and bottom edges frame the bars and
        // margin slots.
        if (barCodeProp.ShowBearer)
        {
            symWidthNoMargin = (patternSize + nWideBar * 1.5) * barWidth;
            FillRectangle(g, 0, 0, bearerBarWidth, barHeight + bearerBarHeight * 2, unit, dpiX, dpiY);
            FillRectangle(g, 0, 0, symWidthNoMargin + bearerBarWidth * 2, bearerBarHeight, unit, dpiX, dpiY);
            FillRectangle(g, symWidthNoMargin + bearerBarWidth, 0, bearerBarWidth, barHeight + bearerBarHeight * 2, 
                unit, dpiX, dpiY);
            FillRectangle(g, 0, barHeight + bearerBarHeight, symWidthNoMargin + bearerBarWidth * 2, bearerBarHeight, 
                unit, dpiX, dpiY);
        }

        // The x of each slot is the bearer plus i modules plus 1.5 modules for every wide element
        // already passed, so a wide bar or space spans 2.5 modules. Spaces and margin slots draw
        // nothing but still move x on.
        double wideBarWidth = 0;
        j = 0;
        for (i = 0; i < patternSize; i++)
        {
            switch ((ElementType)barCodePattern[i])
            {
                case ElementType.Bar:
                    FillRectangle(g,
                        bearerBarWidth + i * barWidth + wideBarWidth,
                        bearerBarHeight + j,
                        barWidth, barHeight,
                        unit, dpiX, dpiY);
                    break;
                case ElementType.WideSpace:
                    wideBarWidth += barWidth * 1.5;
                    break;
                case ElementType.WideBar:
                    FillRectangle(g,
                        bearerBarWidth + i * barWidth + wideBarWidth,
                        bearerBarHeight + j,
                        barWidth * 2.5, barHeight,
                        unit, dpiX, dpiY);
                    wideBarWidth += barWidth * 1.5;
                    break;
            }
        }

        if (barCodeProp.ShowMessage)
        {
            int szbuffer = barCodeString.Length;
            // Digit slots plus one gap slot for each gap added below; for example 12 digits give
            // 12 + 15 / 5 = 15.
            int msgCount = szbuffer + ((szbuffer + 3) / 5);
            // Centres the text under the full width, bars and bearers included.
            double defPositionX = (patternSize * barWidth + wideBarWidth + bearerBarWidth * 2 - spaceCharWidth * msgCount) / 2;
            double defPositionY = barHeight + bearerBarHeight * 2;

            int i1 = 0;
            int cntr = szbuffer;
            for (; i1 < szbuffer; i1++)
            {
                String token = barCodeString.Substring(i1, 1);
                DrawString(g, defPositionX, defPositionY,
                    token, 1, unit, dpiX, dpiY, charHeightD);
                defPositionX += spaceCharWidth;
                // cntr counts the digits left, this one included, so a gap follows whenever 2, 7,
                // 12 and so on remain. For example 12 digits are grouped 1, 5, 5, 1.
                if ((cntr-2) % 5 == 0 )
                {
                    defPositionX += spaceCharWidth;
                }
                cntr--;
            }
        }
        
        DrawDemoString(g, bearerBarWidth, bearerBarHeight, display);
        // Restores the caller's page unit and transform changed above.
        g.PageUnit = sourceGraphicsUnit;
        g.Transform = sourceMatrix;
        sourceMatrix.Dispose();
    }
} // ITF;
}
