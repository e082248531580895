/*
 * The base of every symbology class. It holds the state that the Value setters fill (the encoded
 * string, the check character and the module pattern) and the size that CalcBarCodeSize measures
 * before an image of that size is made. The virtual CalcZoom, CalcBarWidth, CalcBarCodeSize and
 * GetScaleSize serve the JAN/UPC family, whose module is 0.33 mm times Zoom. Draw turns the
 * Graphics for Rotate, and the helpers fill bars, print the text and draw the DEMO mark, which every
 * symbol carries.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// バーコードの基本クラス
    /// </summary>
    internal abstract class BarCodeBase
    {
        protected BarCodeProperties barCodeProp;
        protected ErrorNo errorNo;
        protected string barCodeString = "";
        protected char checkChar;
        protected int length;
        protected int patternSize;
        protected byte[] barCodePattern;
        protected BarCodeSizeD barCodeSize;
        /// <summary>
        /// バーコードキャラクタの高さ (ミリメートル)
        /// </summary>
        protected double charHeight;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="barCodeProp">Containts information for a barcode</param>
        protected BarCodeBase(BarCodeProperties barCodeProp)
        {
            this.barCodeProp = barCodeProp;
        }

        /// <summary>
        /// バーコードの桁数
        /// </summary>
        public int Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// 処理結果
        /// </summary>
        public ErrorNo ErrorNo
        {
            get { return errorNo; }
        }

        /// <summary>
        /// Sets Zoom (50 to 200) and, in pixel output, rounds the 0.33 mm module to whole pixels.
        /// </summary>
        protected internal virtual void CalcZoom(int zoom, bool isZoom)
        {
            barCodeProp.Zoom = zoom;
            double symWidth = 0.33;
            if (barCodeProp.Zoom < 50 || barCodeProp.Zoom > 200)
            {
                errorNo = isZoom ? ErrorNo.Zoom : ErrorNo.BarWidth;
                if (zoom < 50) barCodeProp.Zoom = 50;
                if (zoom > 200) barCodeProp.Zoom = 200;
            }

            if (barCodeProp.Unit == Unit.Pixel)
            {
                double dpi = barCodeProp.DpiX;
                if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
                    dpi = barCodeProp.DpiY;

                // モジュール幅をピクセルにする
                double sbw = symWidth * barCodeProp.Zoom / 100;
                int npixel = (int)(sbw * dpi / 25.4 + 0.1);
                if (npixel == 0) npixel++;

                // ピクセルから倍率に戻す
                while (true)
                {
                    sbw = npixel * (25.4 / dpi);
                    barCodeProp.Zoom = (int)Math.Ceiling(100 * sbw / symWidth);
                    if (barCodeProp.Zoom >= 50) break;
                    npixel++;
                }
            }
            barCodeProp.Point = barCodeProp.Zoom / 10.0;
        }

        /// <summary>
        /// Turns BarWidth into a zoom; the subclasses that honour BarWidth override it.
        /// </summary>
        protected internal virtual void CalcBarWidth()
        {
        }

        /// <summary>
        /// Measures the symbol in millimetres, as the JAN/UPC Draw methods lay it out, sets the
        /// font to the character height and stores the size in barCodeProp.BarCodeSize.
        /// </summary>
        protected internal virtual bool CalcBarCodeSize()
        {
            if (patternSize == 0 && barCodeSize.Width == 0)
            {
                SetBarCodeSize(Unit.Pixel, 200, 100);
                return false;
            }
            if (barCodeProp.BarWidth != 0) CalcBarWidth();
            SetCharHeight(2.4 * barCodeProp.Zoom / 100);
            double barWidth, barHeight, messageHeight, symWidth, symHeight;
            MeasureProductCode(barCodeProp.Unit == Unit.Pixel ? Unit.Pixel : Unit.Millimeter, barCodeProp.DpiX, barCodeProp.DpiY,
                out barWidth, out barHeight, out messageHeight, out symWidth, out symHeight);
            SetBarCodeSize(symWidth, symHeight);
            return true;
        }

        /// <summary>
        /// The JAN/UPC measures in the drawing unit: module (ModuleWidth),
        /// bar height (BarHeight, or 22.86 mm x Zoom) and text height (the font's, 0 when hidden);
        /// and the symbol in millimetres, with a 0.3 mm x Zoom gap above the text.
        /// </summary>
        protected void MeasureProductCode(Unit unit, double dpix, double dpiy, out double barWidth, out double barHeight,
            out double messageHeight, out double symWidth, out double symHeight)
        {
            double fontPoint = barCodeProp.Font.Size * ConvertUnits.ConvertFromFontSize(barCodeProp.Font);
            messageHeight = barCodeProp.ShowMessage ? ConvertUnits.ConvertGraphicsUnit(GraphicsUnit.Point, unit, fontPoint, dpiy) : 0;
            barWidth = ModuleWidth(unit, dpix);
            barHeight = barCodeProp.BarHeight != 0 ?
                ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalBarHeight, dpiy) :
                ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 22.86 * barCodeProp.Zoom / 100, dpiy);
            symWidth = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, patternSize * barWidth, dpix);
            symHeight = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, barHeight + messageHeight, dpiy);
            if (barCodeProp.ShowMessage)
                symHeight += 0.3 * barCodeProp.Zoom / 100;
        }

        /// <summary>
        /// The JAN/UPC module, 0.33 mm x Zoom, in the given unit; in pixel output the whole number
        /// of pixels (at least one) that CalcZoom settled on, so that every module is that wide.
        /// </summary>
        protected double ModuleWidth(Unit unit, double dpix)
        {
            double barWidth = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, 0.33 * barCodeProp.Zoom / 100, dpix);
            return unit == Unit.Pixel ? Math.Max(1, Math.Round(barWidth)) : barWidth;
        }

        /// <summary>
        /// Sets charHeight (millimetres) from CharSize, or the given default when CharSize is 0,
        /// and makes the font that height.
        /// </summary>
        protected void SetCharHeight(double defaultHeight)
        {
            double dpiY = barCodeProp.DpiY;
            if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
                dpiY = barCodeProp.DpiX;
            double charSize = barCodeProp.InternalCharSize;
            if (0 < charSize && charSize < 0.352778)
                charSize = 0.352778;
            charHeight = charSize > 0 ? charSize : defaultHeight;
            barCodeProp.Font = new Font(barCodeProp.Font.Name,
                (float)ConvertUnits.InternalConvertUnit(Unit.Millimeter, Unit.Point, charHeight, dpiY),
                barCodeProp.Font.Style);
        }

        /// <summary>
        /// Stores a size measured in the given unit (pixels or millimetres), as SetBarCodeSize.
        /// </summary>
        protected void SetBarCodeSize(Unit unit, double symWidth, double symHeight)
        {
            SetBarCodeSize(ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, symWidth, barCodeProp.DpiX),
                ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, symHeight, barCodeProp.DpiY));
        }

        /// <summary>
        /// A size in whole pixels as millimetres, swapped for quarter turns (GetScaleSize).
        /// </summary>
        protected BarCodeSizeD ScaleSize(double symWidth, double symHeight)
        {
            double width = ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Millimeter, symWidth, barCodeProp.DpiX);
            double height = ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Millimeter, symHeight, barCodeProp.DpiY);
            if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
                return new BarCodeSizeD(height, width);
            return new BarCodeSizeD(width, height);
        }

        /// <summary>
        /// The height of the text line under the bars (1.2 x charHeight) in the given unit, 0 when
        /// it is hidden; whole pixels in pixel output.
        /// </summary>
        protected double MessageHeight(Unit unit, double dpiY)
        {
            double height = barCodeProp.ShowMessage ? ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, charHeight * 1.2, dpiY) : 0;
            return unit == Unit.Pixel ? Math.Round(height) : height;
        }

        /// <summary>
        /// Sets the page unit a symbol is drawn in: pixels (with DpiX/DpiY) for pixel output, else
        /// millimetres (with the Graphics' resolution).
        /// </summary>
        protected Unit SetDrawUnit(Graphics g, bool display, out double dpiX, out double dpiY)
        {
            if (display || barCodeProp.Unit != Unit.Pixel)
            {
                g.PageUnit = GraphicsUnit.Millimeter;
                dpiX = g.DpiX;
                dpiY = g.DpiY;
                return Unit.Millimeter;
            }
            g.PageUnit = GraphicsUnit.Pixel;
            dpiX = barCodeProp.DpiX;
            dpiY = barCodeProp.DpiY;
            return Unit.Pixel;
        }

        /// <summary>
        /// Stores the unrotated size in millimetres, swapped for quarter turns.
        /// </summary>
        protected void SetBarCodeSize(double symWidth, double symHeight)
        {
            if (barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270)
                barCodeSize = new BarCodeSizeD(symHeight, symWidth);
            else
                barCodeSize = new BarCodeSizeD(symWidth, symHeight);
            barCodeProp.BarCodeSize = barCodeSize;
        }

        /// <summary>
        /// The size in millimetres with each module a whole number of device pixels.
        /// </summary>
        protected internal virtual BarCodeSizeD GetScaleSize()
        {
            double nx = ModuleWidth(Unit.Pixel, barCodeProp.DpiX);
            double symWidth = patternSize * nx * 25.4 / barCodeProp.DpiX;
            bool turned = barCodeProp.Rotate == Rotate.Rotate90 || barCodeProp.Rotate == Rotate.Rotate270;
            double symHeight = turned ? barCodeSize.Width : barCodeSize.Height;
            return turned ? new BarCodeSizeD(symHeight, symWidth) : new BarCodeSizeD(symWidth, symHeight);
        }

        /// <summary>
        /// The 6-digit number after ESC X/Y/Z that starts at value[at], or -1 when it is not six
        /// digits.
        /// </summary>
        protected static int EscapeNumber(byte[] value, int at)
        {
            int number = 0;
            for (int j = at; j < at + 6; j++)
            {
                if (j >= value.Length || Tools.isdigit(value[j]) == 0)
                    return -1;
                number = number * 10 + value[j] - '0';
            }
            return number;
        }

        /// <summary>
        /// Turns the Graphics so that the rotated symbol sits at 0,0 and sets the text quality.
        /// The subclass draws after this in pixels (pixel output) or millimetres.
        /// </summary>
        /// <param name="g">Graphics surface for drawing</param>
        /// <param name="display">Mode of drawing depending on printer or display</param>
        internal virtual void Draw(Graphics g, bool display)
        {
            g.TextRenderingHint = barCodeProp.TextRenderingHint;
            double width = barCodeSize.Width;
            double height = barCodeSize.Height;
            if (!display && barCodeProp.Unit == Unit.Pixel)
            {
                // 画像と同じ大きさ (ピクセル) にする
                width = (int)ConvertUnits.ConvertUnit(Unit.Millimeter, Unit.Pixel, width, barCodeProp.DpiX);
                height = (int)ConvertUnits.ConvertUnit(Unit.Millimeter, Unit.Pixel, height, barCodeProp.DpiY);
            }
            switch (barCodeProp.Rotate)
            {
                case Rotate.Rotate90:
                    g.TranslateTransform((float)width, 0);
                    g.RotateTransform(90);
                    break;
                case Rotate.Rotate180:
                    g.TranslateTransform((float)width, (float)height);
                    g.RotateTransform(180);
                    break;
                case Rotate.Rotate270:
                    g.TranslateTransform(0, (float)height);
                    g.RotateTransform(270);
                    break;
            }
        }

        /// <summary>
        /// Fills a bar with the bar colour; in pixel output the edges fall on whole pixels.
        /// </summary>
        protected void FillRectangle(Graphics g, double x, double y, double w, double h, Unit unit, double dpiX, double dpiY)
        {
            if (unit == Unit.Pixel)
            {
                double left = Math.Round(x), top = Math.Round(y);
                g.FillRectangle(barCodeProp.BarColorBrush, (float)left, (float)top,
                    (float)(Math.Round(x + w) - left), (float)(Math.Round(y + h) - top));
                return;
            }
            g.FillRectangle(barCodeProp.BarColorBrush, (float)x, (float)y, (float)w, (float)h);
        }

        /// <summary>
        /// Draws the first count characters of text with the barcode font; in pixel output the
        /// font is charHeightInPixels high.
        /// </summary>
        protected void DrawString(Graphics g, double x, double y, string text, int count, Unit unit, double dpiX, double dpiY, int charHeightInPixels)
        {
            string s = text.Length > count ? text.Substring(0, count) : text;
            if (unit == Unit.Pixel)
            {
                using (Font font = PixelFont(charHeightInPixels))
                {
                    g.DrawString(s, font, barCodeProp.BarColorBrush, (float)x, (float)y);
                }
                return;
            }
            DrawText(g, s, barCodeProp.Font, x, y);
        }

        /// <summary>
        /// The width of text as DrawString draws it, in the drawing unit. Millimetres are measured
        /// in pixels: libgdiplus gives MeasureString in pixels whatever the page unit.
        /// </summary>
        protected double MeasureString(Graphics g, string text, Unit unit, double dpiX, int charHeightInPixels)
        {
            if (unit != Unit.Pixel)
            {
                GraphicsUnit pageUnit = g.PageUnit;
                g.PageUnit = GraphicsUnit.Pixel;
                double pixels = g.MeasureString(text, barCodeProp.Font).Width;
                g.PageUnit = pageUnit;
                return ConvertUnits.InternalConvertUnit(Unit.Pixel, Unit.Millimeter, pixels, dpiX);
            }
            using (Font font = PixelFont(charHeightInPixels))
            {
                return g.MeasureString(text, font).Width;
            }
        }

        /// <summary>
        /// The barcode font charHeightInPixels (at least one) pixels high, for pixel output.
        /// </summary>
        private Font PixelFont(int charHeightInPixels)
        {
            return new Font(barCodeProp.Font.FontFamily, Math.Max(1, charHeightInPixels), barCodeProp.Font.Style, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Draws text at x,y through the world transform: libgdiplus places the point given to
        /// DrawString wrongly when the page unit is not pixels.
        /// </summary>
        private void DrawText(Graphics g, string s, Font font, double x, double y)
        {
            GraphicsState state = g.Save();
            g.TranslateTransform((float)x, (float)y);
            g.DrawString(s, font, barCodeProp.BarColorBrush, 0, 0);
            g.Restore(state);
        }

        /// <summary>
        /// 評価版の印 "DEMO" をバーの色で描きます。すべてのシンボルに描かれます。
        /// </summary>
        protected void DrawDemoString(Graphics g, double x, double y, bool display)
        {
            DrawText(g, "DEMO", barCodeProp.Font, x, y);
        }
    }
}
