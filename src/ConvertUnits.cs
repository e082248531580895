/*
 * Converts lengths between pixels (through a resolution in dots per inch), millimetres, inches and
 * points. ConvertUnit rounds its result to four decimals, so that a pixel count taken to
 * millimetres and back comes out whole; InternalConvertUnit keeps the full value.
 */
using System;
using System.Drawing;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// 単位変換
    /// </summary>
    internal static class ConvertUnits
    {
        /// <summary>
        /// 単位を変換し、小数点以下 4 桁に丸めます。
        /// </summary>
        public static double ConvertUnit(Unit from, Unit to, double value, double dpi)
        {
            return Math.Round(InternalConvertUnit(from, to, value, dpi), 4);
        }

        /// <summary>
        /// 単位を変換します (丸めなし)。
        /// </summary>
        public static double InternalConvertUnit(Unit from, Unit to, double value, double dpi)
        {
            if (from == to)
            {
                return value;
            }
            // いったんミリメートルにする
            double mm = value * MillimeterPerUnit(from, dpi);
            return mm / MillimeterPerUnit(to, dpi);
        }

        /// <summary>
        /// GraphicsUnit の値を Unit に変換します。
        /// </summary>
        public static double ConvertGraphicsUnit(GraphicsUnit from, Unit to, double value, double dpi)
        {
            switch (from)
            {
                case GraphicsUnit.Point:
                    return InternalConvertUnit(Unit.Point, to, value, dpi);
                case GraphicsUnit.Inch:
                    return InternalConvertUnit(Unit.Inch, to, value, dpi);
                case GraphicsUnit.Millimeter:
                    return InternalConvertUnit(Unit.Millimeter, to, value, dpi);
                case GraphicsUnit.Document:
                    return InternalConvertUnit(Unit.Inch, to, value / 300.0, dpi);
                default:
                    return InternalConvertUnit(Unit.Pixel, to, value, dpi);
            }
        }

        /// <summary>
        /// フォントの単位からポイントへの倍率を返します。
        /// </summary>
        public static double ConvertFromFontSize(Font font)
        {
            return ConvertGraphicsUnit(font.Unit, Unit.Point, 1.0, 96.0);
        }

        private static double MillimeterPerUnit(Unit unit, double dpi)
        {
            switch (unit)
            {
                case Unit.Millimeter:
                    return 1.0;
                case Unit.Inch:
                    return 25.4;
                case Unit.Point:
                    return 25.4 / 72.0;
                default:
                    return 25.4 / dpi;
            }
        }
    }
}
