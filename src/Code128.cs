/*
 * Encodes Code 128 and GS1-128. Value is ASCII 0-127 with the escapes ~FNC1 to ~FNC4 for the
 * function characters (BarCode puts ~FNC1 before GS1 data). For the GS1 types parentheses around
 * the application identifiers are printed but not encoded; GS1Fixed is the 44-digit utility-payment
 * code "91" + 41 digits + a Modulus10Weight3 check digit, in code set C after FNC1. Codeset is the
 * start set (Auto: the shortest symbol); the symbol switches or shifts sets as the data needs, and
 * always ends with the modulus 103 check character. barCodePattern holds the element widths in
 * modules, bar first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for Code128.
    /// </summary>
    internal class Code128 : BarCodeBase
    {
        /// <summary>
        /// Symbol character values with special meaning; the start codes are START_A, START_A + 1
        /// and START_A + 2 for sets A, B and C, which is how Encode writes 103, 104 or 105.
        /// </summary>
        private const int SHIFT = 98, CODE_C = 99, CODE_B = 100, CODE_A = 101, FNC1 = 102, START_A = 103, STOP = 106;
        /// <summary>
        /// Set numbers index the columns of functionValue and of Encode's tables; with A = 0 and B
        /// = 1, the expression 1 - s gives the other of A and B, which SHIFT borrows from for one
        /// character.
        /// </summary>
        private const int SET_A = 0, SET_B = 1, SET_C = 2;
        /// <summary>
        /// BarHeight が 0 のときのバーの高さ (ミリメートル)
        /// </summary>
        private const double DEFAULT_BAR_HEIGHT = 10.0;

        /// <summary>
        /// Element widths (bar, space, ...) of the symbol characters 0 to 106.
        /// </summary>
        private static string[] barCode = new string[] {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112"
        };

        /// <summary>
        /// The function characters' values in sets A, B and C (-1: not in that set), FNC1 first.
        /// </summary>
        private static int[,] functionValue = new int[,] {
            { 102, 102, 102 }, { 97, 97, -1 }, { 96, 96, -1 }, { 101, 100, -1 }
        };

        /// <summary>
        /// The human-readable line under the bars: every ASCII character of Value including GS1
        /// parentheses, but no ~FNC escapes; SetFixedDigits rewrites it for GS1Fixed.
        /// </summary>
        private string message = "";

        public Code128(BarCodeProperties barCodeProp)
            : base(barCodeProp)
        {
        }

        /// <summary>
        /// Gets or sets the barcode string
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
                    // Every type other than plain Code128 is treated as GS1 here.
                    bool gs1 = barCodeProp.Type != BarCodeType.Code128;
                    // 項目: 0-127 は文字、-1 から -4 は FNC1 から FNC4
                    List<int> items = new List<int>();
                    message = "";
                    for (int i = 0; i < value.Length; i++)
                    {
                        char c = value[i];
                        if (c == '~')
                        {
                            // An escape needs five characters, ~FNC and a digit 1 to 4; a '~'
                            // followed by anything else, or too near the end, throws, and the
                            // catch turns it into ErrorNo.Value. FNC1 to FNC4 become items -1 to
                            // -4.
                            int fnc = value.Length >= i + 5 ? "1234".IndexOf(value[i + 4]) : -1;
                            if (fnc < 0 || string.CompareOrdinal(value, i, "~FNC", 0, 4) != 0)
                                throw new FormatException();
                            items.Add(-1 - fnc);
                            i += 4;
                            continue;
                        }
                        if (c > 127)
                            throw new FormatException();
                        message += c;
                        // For GS1 types parentheses stay in the printed text but never reach the
                        // symbol, so "(01)123" encodes as 01123.
                        if (gs1 && (c == '(' || c == ')'))
                            continue;
                        items.Add(c);
                    }
                    // Auto leaves start at -1 for Encode to choose; otherwise the Codeset value
                    // minus one is taken as the set number, 0 to 2.
                    int start = barCodeProp.Codeset == Codeset.Auto ? -1 : (int)barCodeProp.Codeset - 1;
                    if (barCodeProp.Type == BarCodeType.GS1Fixed)
                    {
                        SetFixedDigits(items);
                        start = SET_C;
                    }
                    barCodeString = "";
                    // barCodeString is rebuilt from the items, so GS1 parentheses are dropped and
                    // function characters read back as ~FNC1 to ~FNC4.
                    foreach (int item in items)
                        barCodeString += item < 0 ? "~FNC" + (-item) : ((char)item).ToString();
                    SetPattern(Encode(items, start));
                }
                catch
                {
                    errorNo = ErrorNo.Value;
                }
                barCodeProp.InternalValue = barCodeString;
            }
        }

        /// <summary>
        /// GS1Fixed: FNC1 and 44 digits; 43 digits get the check digit when CheckCharMode is set.
        /// The text is "(91)" and the rest.
        /// </summary>
        private void SetFixedDigits(List<int> items)
        {
            string digits = "";
            for (int i = 1; i < items.Count; i++)
            {
                if (items[i] < '0' || items[i] > '9') throw new FormatException();
                digits += (char)items[i];
            }
            // The first item must be FNC1 and the rest exactly 44 digits, or 43 when the check
            // digit is to be added; an empty list throws at items[0], which the setter's catch
            // also reports as ErrorNo.Value.
            if (items[0] != -1 || digits.Length != (barCodeProp.CheckCharMode ? 43 : 44))
                throw new FormatException();
            if (barCodeProp.CheckCharMode)
            {
                // The Modulus10Weight3 check digit becomes the 44th digit and is appended to items
                // as its character code, so it is encoded like the other digits.
                digits += Tools.Modulus10Weight3(digits);
                items.Add(digits[43]);
            }
            // Built from the digits rather than from the input, so the text always shows the first
            // two digits in parentheses whether or not the caller wrote them.
            message = "(" + digits.Substring(0, 2) + ")" + digits.Substring(2);
        }

        /// <summary>
        /// Whether an item can be written in a set as one symbol character (set C: FNC1 only;
        /// digit pairs are taken apart).
        /// </summary>
        private static int ValueIn(int set, int item)
        {
            // Function characters come from functionValue; FNC2 to FNC4 give -1 in set C. Set A
            // holds control codes 0-31 at 64-95 and 32-95 at 0-63, so tab (9) is 73 and 'A' is 33;
            // set B holds 32-127 at 0-95.
            if (item < 0) return functionValue[-1 - item, set];
            if (set == SET_A) return item < 32 ? item + 64 : item < 96 ? item - 32 : -1;
            if (set == SET_B) return item >= 32 ? item - 32 : -1;
            // Set C has no single-character value apart from FNC1, so its digits are handled as
            // pairs by the callers.
            return -1;
        }

        private static bool IsDigitPair(List<int> items, int i)
        {
            return i + 1 < items.Count && items[i] >= '0' && items[i] <= '9' && items[i + 1] >= '0' && items[i + 1] <= '9';
        }

        /// <summary>
        /// The symbol character values from the start character to the check character, with the
        /// fewest characters: cost[i, s] is what items i.. take when set s is current.
        /// </summary>
        private static List<int> Encode(List<int> items, int start)
        {
            // The tables are filled from the end backward: row n stays 0, encodeCost[i, s] counts
            // characters when item i is written in s with no set change, and cost[i, s] also
            // allows a switch code first (one more) or, in A and B, a SHIFT plus the item (two).
            int n = items.Count;
            int[,] cost = new int[n + 1, 3];
            int[,] encodeCost = new int[n + 1, 3];
            for (int i = n - 1; i >= 0; i--)
            {
                for (int s = 0; s < 3; s++)
                {
                    int best = int.MaxValue / 2;
                    // In set C a digit pair takes one character for two items; a lone digit or a
                    // non-digit stays unreachable at int.MaxValue / 2, which is small enough that
                    // adding to it cannot overflow.
                    if (s == SET_C && IsDigitPair(items, i)) best = 1 + cost[i + 2, s];
                    else if (ValueIn(s, items[i]) >= 0) best = 1 + cost[i + 1, s];
                    encodeCost[i, s] = best;
                }
                for (int s = 0; s < 3; s++)
                {
                    int best = encodeCost[i, s];
                    for (int t = 0; t < 3; t++)
                        if (t != s) best = Math.Min(best, 1 + encodeCost[i, t]);
                    if (s != SET_C && ValueIn(1 - s, items[i]) >= 0) best = Math.Min(best, 2 + cost[i + 1, s]);
                    cost[i, s] = best;
                }
            }
            // For Auto, B is kept on ties and A or C is taken only when it writes the first item
            // with strictly fewer characters; with no items the loop is skipped and the symbol
            // starts in B. Example: "1234" costs 2 in C against 4 in A and B, so it starts in C.
            int set = start;
            if (set < 0)
            {
                set = SET_B;
                for (int s = 0; s < 3 && n > 0; s++)
                    if (encodeCost[0, s] < encodeCost[0, set]) set = s;
            }
            List<int> values = new List<int> { START_A + set };
            // Follows the choices the tables recorded: when staying in the current set costs more
            // than cost[i, set], a SHIFT is tried first, then the first set whose switch reaches
            // that optimum.
            for (int i = 0; i < n; )
            {
                if (encodeCost[i, set] != cost[i, set])
                {
                    int shifted = set != SET_C && ValueIn(1 - set, items[i]) >= 0 ? 2 + cost[i + 1, set] : int.MaxValue;
                    if (shifted == cost[i, set])
                    {
                        values.Add(SHIFT);
                        // SHIFT writes just this item in the other of A and B; set itself stays
                        // unchanged.
                        values.Add(ValueIn(1 - set, items[i++]));
                        continue;
                    }
                    for (int t = 0; t < 3; t++)
                    {
                        if (t != set && 1 + encodeCost[i, t] == cost[i, set])
                        {
                            values.Add(t == SET_A ? CODE_A : t == SET_B ? CODE_B : CODE_C);
                            set = t;
                            break;
                        }
                    }
                }
                if (set == SET_C && IsDigitPair(items, i))
                {
                    // A digit pair becomes one value, so '1','2' gives 12.
                    values.Add((items[i] - '0') * 10 + items[i + 1] - '0');
                    i += 2;
                }
                else
                {
                    values.Add(ValueIn(set, items[i++]));
                }
            }
            // The start value counts once and each later value is weighted by its position. For
            // "1234": 105 + 1 × 12 + 2 × 34 = 185, and 185 mod 103 = 82, so the values are 105,
            // 12, 34, 82, 106.
            int check = values[0];
            for (int i = 1; i < values.Count; i++) check += i * values[i];
            values.Add(check % 103);
            values.Add(STOP);
            return values;
        }

        private void SetPattern(List<int> values)
        {
            string widths = "";
            // Each symbol character adds six widths and the stop seven, so "1234" gives 31
            // elements; bars sit at even indices.
            foreach (int v in values) widths += barCode[v];
            patternSize = widths.Length;
            barCodePattern = new byte[patternSize];
            for (int i = 0; i < patternSize; i++) barCodePattern[i] = (byte)(widths[i] - '0');
        }

        /// <summary>
        /// Module, quiet zone and bar height in the given unit, and the width of the bars without
        /// the quiet zones. In pixel output the module is whole pixels and the revisions apply.
        /// </summary>
        private void Layout(Unit unit, double dpiX, double dpiY, out double module, out double quiet, out double barHeight, out double width)
        {
            // Each symbol character is 11 modules and the stop 13, so "1234" is 57 modules with 16
            // bars.
            int modules = 0, bars = 0;
            for (int i = 0; i < patternSize; i++)
            {
                modules += barCodePattern[i];
                if (i % 2 == 0) bars++;
            }
            quiet = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalQuiet, dpiX);
            // A positive BarWidth is the whole width including both quiet zones, so the module is
            // what remains after the quiet zones divided by the module count; otherwise
            // InternalElement sets it.
            if (barCodeProp.BarWidth > 0)
                module = (ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalBarWidth, dpiX) - quiet * 2) / modules;
            else
                module = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalElement, dpiX);
            barHeight = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit,
                barCodeProp.BarHeight != 0 ? barCodeProp.InternalBarHeight : DEFAULT_BAR_HEIGHT, dpiY);
            width = module * modules;
            // Pixel output rounds the module to at least one pixel and adds BlackBarRevision to
            // every bar and WhiteBarRevision to every space, as Draw widens them, so the measured
            // width matches the drawn one.
            if (unit == Unit.Pixel)
            {
                module = Math.Max(1, Math.Round(module));
                quiet = Math.Round(quiet);
                barHeight = Math.Round(barHeight);
                width = module * modules + bars * barCodeProp.BlackBarRevision + (patternSize - bars) * barCodeProp.WhiteBarRevision;
            }
        }

        protected internal override bool CalcBarCodeSize()
        {
            // With no pattern set yet, a 200 by 100 pixel placeholder size is stored and false is
            // returned.
            if (patternSize == 0)
            {
                SetBarCodeSize(Unit.Pixel, 200, 100);
                return false;
            }
            // A fixed 2.4 mm default character height, where the base scales it with Zoom.
            SetCharHeight(2.4);
            Unit unit = barCodeProp.Unit == Unit.Pixel ? Unit.Pixel : Unit.Millimeter;
            double module, quiet, barHeight, width;
            Layout(unit, barCodeProp.DpiX, barCodeProp.DpiY, out module, out quiet, out barHeight, out width);
            // The height adds the text line, 1.2 × charHeight or 0 when hidden, below the bars.
            SetBarCodeSize(unit, width + quiet * 2, barHeight + MessageHeight(unit, barCodeProp.DpiY));
            return true;
        }

        protected internal override BarCodeSizeD GetScaleSize()
        {
            double module, quiet, barHeight, width;
            // Always laid out in pixels, so the size reflects whole-pixel modules and revisions,
            // then ScaleSize turns it into millimetres and swaps it for quarter turns.
            Layout(Unit.Pixel, barCodeProp.DpiX, barCodeProp.DpiY, out module, out quiet, out barHeight, out width);
            return ScaleSize(width + quiet * 2, barHeight + MessageHeight(Unit.Pixel, barCodeProp.DpiY));
        }

        internal override void Draw(Graphics g, bool display)
        {
            // The transform and page unit are saved because base.Draw rotates and SetDrawUnit
            // changes the unit; both are put back at the end.
            Matrix sourceMatrix = g.Transform;
            GraphicsUnit sourceGraphicsUnit = g.PageUnit;
            base.Draw(g, display);
            double dpiX, dpiY;
            Unit unit = SetDrawUnit(g, display, out dpiX, out dpiY);
            double module, quiet, barHeight, width;
            Layout(unit, dpiX, dpiY, out module, out quiet, out barHeight, out width);
            // The background covers the quiet zones and the text line as well, in unrotated
            // coordinates after the base rotation.
            g.FillRectangle(barCodeProp.BackColorBrush, 0, 0, (float)(width + quiet * 2), (float)(barHeight + MessageHeight(unit, dpiY)));

            double x = quiet;
            for (int i = 0; i < patternSize; i++)
            {
                // Odd indices are spaces, which only move x, so each bar starts after the widths
                // of the spaces before it.
                double w = barCodePattern[i] * module;
                if (unit == Unit.Pixel)
                    w += i % 2 == 0 ? barCodeProp.BlackBarRevision : barCodeProp.WhiteBarRevision;
                if (i % 2 == 0)
                    FillRectangle(g, x, 0, w, barHeight, unit, dpiX, dpiY);
                x += w;
            }
            if (barCodeProp.ShowMessage)
            {
                // 描く文字の幅を測り、GS1Fixed は MessageAlign の位置、ほかは中央に置く
                double height = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, charHeight, dpiY);
                int charHeightInPixels = (int)ConvertUnits.InternalConvertUnit(Unit.Millimeter, Unit.Pixel, charHeight, dpiY);
                double textWidth = MeasureString(g, message, unit, dpiX, charHeightInPixels);
                // The text is centred over the bars, not the quiet zones; only GS1Fixed honours
                // MessageAlign Left or Right.
                double left = quiet + (width - textWidth) / 2;
                if (barCodeProp.Type == BarCodeType.GS1Fixed && barCodeProp.MessageAlign != MessageAlign.Center)
                    left = barCodeProp.MessageAlign == MessageAlign.Left ? quiet : quiet + width - textWidth;
                // The text starts a tenth of the character height below the bars.
                DrawString(g, left, barHeight + height * 0.1, message, message.Length, unit, dpiX, dpiY, charHeightInPixels);
            }
            // DEMO is drawn at the top left of the bars, over them.
            DrawDemoString(g, quiet, 0, display);
            g.PageUnit = sourceGraphicsUnit;
            // Restoring the unit and transform leaves the caller's Graphics as it was; the saved
            // matrix is disposed after it is assigned back.
            g.Transform = sourceMatrix;
            sourceMatrix.Dispose();
        }
    }
}
