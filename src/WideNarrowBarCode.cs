/*
 * The layout that Codabar and Code 39 share. Their Value setters fill barCodePattern with one
 * ElementType per element (Bar, Space, WideBar, WideSpace) and GAP between characters. A narrow
 * element is Element wide (or worked out from BarWidth), a wide one Element x BarRatio, the gap
 * CharGap (0: one narrow element), with Quiet on each side. Black bars gain (or lose) BlackRatio - 100
 * percent of a narrow element without moving the elements after them. In pixel output every element
 * is a whole number of pixels. The text is centred under the bars.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// 細エレメントと太エレメントで作るバーコード (Codabar、Code39)
    /// </summary>
    internal abstract class WideNarrowBarCode : BarCodeBase
    {
        /// <summary>
        /// キャラクタ間ギャップ
        /// </summary>
        protected const byte GAP = 9;
        /// <summary>
        /// BarHeight が 0 のときのバーの高さ (ミリメートル)
        /// </summary>
        private const double DEFAULT_BAR_HEIGHT = 10.0;
        /// <summary>
        /// CharSize が 0 のときのキャラクタの高さ (ミリメートル)
        /// </summary>
        private const double DEFAULT_CHAR_HEIGHT = 2.4;

        protected WideNarrowBarCode(BarCodeProperties barCodeProp)
            : base(barCodeProp)
        {
        }

        /// <summary>
        /// Sets barCodePattern from the encoded string, each character's elements taken from the
        /// bits of its pattern (1 = wide, first element in the highest bit), with GAP between
        /// characters.
        /// </summary>
        protected void SetPattern(int[] patterns, int elements)
        {
            patternSize = barCodeString.Length * (elements + 1) - 1;
            barCodePattern = new byte[patternSize];
            int n = 0;
            foreach (char c in barCodeString)
            {
                if (n > 0) barCodePattern[n++] = GAP;
                int pattern = patterns[CharIndex(c)];
                for (int j = elements - 1; j >= 0; j--)
                {
                    bool wide = ((pattern >> j) & 1) != 0;
                    bool bar = (elements - 1 - j) % 2 == 0;
                    barCodePattern[n++] = (byte)(bar ? (wide ? ElementType.WideBar : ElementType.Bar) : (wide ? ElementType.WideSpace : ElementType.Space));
                }
            }
        }

        /// <summary>
        /// The position of an encoded character in the pattern table.
        /// </summary>
        protected abstract int CharIndex(char c);

        /// <summary>
        /// Narrow, wide, gap and quiet widths, bar height and total width in the given unit.
        /// </summary>
        private void Layout(Unit unit, double dpiX, double dpiY, out double narrow, out double wide, out double gap, out double quiet, out double barHeight, out double width)
        {
            int nNarrow = 0, nWide = 0, nGap = 0;
            for (int i = 0; i < patternSize; i++)
            {
                byte e = barCodePattern[i];
                if (e == GAP) nGap++;
                else if (e == (byte)ElementType.WideBar || e == (byte)ElementType.WideSpace) nWide++;
                else nNarrow++;
            }
            quiet = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalQuiet, dpiX);
            double charGap = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalCharGap, dpiX);
            if (barCodeProp.BarWidth > 0)
            {
                // BarWidth から細エレメントの幅を求める
                double barWidth = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalBarWidth, dpiX);
                double units = nNarrow + nWide * barCodeProp.BarRatio + (charGap > 0 ? 0 : nGap);
                narrow = (barWidth - quiet * 2 - (charGap > 0 ? charGap * nGap : 0)) / units;
            }
            else
            {
                narrow = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalElement, dpiX);
            }
            wide = narrow * barCodeProp.BarRatio;
            if (unit == Unit.Pixel)
            {
                narrow = Math.Max(1, Math.Round(narrow));
                wide = Math.Max(narrow + 1, Math.Round(wide));
                quiet = Math.Round(quiet);
                charGap = Math.Round(charGap);
            }
            gap = charGap > 0 ? charGap : narrow;
            barHeight = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit,
                barCodeProp.BarHeight != 0 ? barCodeProp.InternalBarHeight : DEFAULT_BAR_HEIGHT, dpiY);
            if (unit == Unit.Pixel)
                barHeight = Math.Round(barHeight);
            width = quiet * 2 + nNarrow * narrow + nWide * wide + nGap * gap;
        }

        protected internal override bool CalcBarCodeSize()
        {
            if (patternSize == 0)
            {
                SetBarCodeSize(Unit.Pixel, 200, 100);
                return false;
            }
            SetCharHeight(DEFAULT_CHAR_HEIGHT);
            Unit unit = barCodeProp.Unit == Unit.Pixel ? Unit.Pixel : Unit.Millimeter;
            double narrow, wide, gap, quiet, barHeight, width;
            Layout(unit, barCodeProp.DpiX, barCodeProp.DpiY, out narrow, out wide, out gap, out quiet, out barHeight, out width);
            SetBarCodeSize(unit, width, barHeight + MessageHeight(unit, barCodeProp.DpiY));
            return true;
        }

        protected internal override BarCodeSizeD GetScaleSize()
        {
            double narrow, wide, gap, quiet, barHeight, width;
            Layout(Unit.Pixel, barCodeProp.DpiX, barCodeProp.DpiY, out narrow, out wide, out gap, out quiet, out barHeight, out width);
            return ScaleSize(width, barHeight + MessageHeight(Unit.Pixel, barCodeProp.DpiY));
        }

        internal override void Draw(Graphics g, bool display)
        {
            Matrix sourceMatrix = g.Transform;
            GraphicsUnit sourceGraphicsUnit = g.PageUnit;
            base.Draw(g, display);
            double dpiX, dpiY;
            Unit unit = SetDrawUnit(g, display, out dpiX, out dpiY);
            double narrow, wide, gap, quiet, barHeight, width;
            Layout(unit, dpiX, dpiY, out narrow, out wide, out gap, out quiet, out barHeight, out width);
            double messageHeight = MessageHeight(unit, dpiY);
            g.FillRectangle(barCodeProp.BackColorBrush, 0, 0, (float)width, (float)(barHeight + messageHeight));

            double x = quiet;
            foreach (byte e in barCodePattern)
            {
                double w = e == GAP ? gap : (e == (byte)ElementType.WideBar || e == (byte)ElementType.WideSpace) ? wide : narrow;
                if (e == (byte)ElementType.Bar || e == (byte)ElementType.WideBar)
                    FillRectangle(g, x, 0, w + narrow * (barCodeProp.BlackRatio - 100) / 100, barHeight, unit, dpiX, dpiY);
                x += w;
            }
            if (barCodeProp.ShowMessage)
            {
                // 文字幅は高さの 14/24 として中央に置く
                double height = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, charHeight, dpiY);
                double textWidth = height / 24 * 14 * barCodeString.Length;
                DrawString(g, (width - textWidth) / 2, barHeight + height * 0.1, barCodeString, barCodeString.Length, unit, dpiX, dpiY,
                    (int)ConvertUnits.InternalConvertUnit(Unit.Millimeter, Unit.Pixel, charHeight, dpiY));
            }
            DrawDemoString(g, quiet, 0, display);
            g.PageUnit = sourceGraphicsUnit;
            g.Transform = sourceMatrix;
            sourceMatrix.Dispose();
        }
    }
}
