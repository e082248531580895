using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using JalvoRia.VBReport8.BarCode;
using ZXing;
using Xunit;

namespace BarCode.Tests
{
    /// <summary>
    /// Draws a BarCode as a caller does and reads the image back with ZXing.Net.
    /// </summary>
    internal static class Helpers
    {
        public static Bitmap Image(JalvoRia.VBReport8.BarCode.BarCode barCode)
        {
            Image image = barCode.GetBarCodeImage(ImageFormat.Png);
            Assert.NotNull(image);
            return (Bitmap)image;
        }

        public static Result Read(JalvoRia.VBReport8.BarCode.BarCode barCode, params BarcodeFormat[] formats)
        {
            return Read(Image(barCode), formats);
        }

        public static Result Read(Bitmap bitmap, params BarcodeFormat[] formats)
        {
            var reader = new BarcodeReader();
            reader.Options.TryHarder = true;
            reader.Options.PossibleFormats = formats;
            reader.Options.ReturnCodabarStartEnd = true;
            Result result = reader.Decode(bitmap);
            if (result == null)
            {
                // 2D symbols: as a pure image, the way ../shared/decode also tries
                reader.Options.PureBarcode = true;
                result = reader.Decode(bitmap);
            }
            Assert.True(result != null, "nothing read");
            return result;
        }

        /// <summary>
        /// Collects the ErrorNo of every Error event the barcode raises.
        /// </summary>
        public static List<ErrorNo> Errors(JalvoRia.VBReport8.BarCode.BarCode barCode)
        {
            var errors = new List<ErrorNo>();
            barCode.Error += (sender, e) => errors.Add(e.ErrorNo);
            return errors;
        }
    }
}
