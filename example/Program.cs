// Draws one barcode the way a caller uses the component:
//   mono Example.exe OUTPUT Name=Value ...
//   mono Example.exe print [DOCUMENT] [X,Y] Name=Value ...
// Each Name=Value sets that BarCode property through its TypeDescriptor converter;
// BinaryValue=PATH reads the file's bytes. The image format follows OUTPUT's extension (.emf: EMF);
// "print" prints to the default printer, at X,Y when given.
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using JalvoRia.VBReport8.BarCode;

internal static class Program
{
    private static int Main(string[] args)
    {
        // With no arguments the usage line goes to standard error and the exit code is 2, the same
        // code an unknown property name gives; other failures give 1.
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Example.exe OUTPUT.(png|bmp|jpg|gif|tif|emf)|print [DOCUMENT] [X,Y] Name=Value ...");
            return 2;
        }
        bool failed = false;
        var barCode = new BarCode();
        // The lambda captures failed, so any Error raised while the arguments are applied or the
        // symbol is saved or printed makes Main return 1 without stopping the run.
        barCode.Error += (sender, e) =>
        {
            Console.Error.WriteLine("error: " + e.ErrorNo + ": " + ((BarCode)sender).ErrorMessage);
            failed = true;
        };
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(barCode);
        string document = "";
        double x = 0, y = 0;
        // Index 0 is the output path or the word print, so parsing starts at 1.
        for (int i = 1; i < args.Length; i++)
        {
            int eq = args[i].IndexOf('=');
            string[] position = args[i].Split(',');
            // In print mode an argument with no '=' is a position when it splits on ',' into
            // exactly two numbers in the current culture (for example 10.5,20 sets x to 10.5 and y
            // to 20); any other such argument is the document name, so a later one replaces an
            // earlier one.
            if (args[0] == "print" && eq < 0)
            {
                if (position.Length == 2 && double.TryParse(position[0], out x) && double.TryParse(position[1], out y))
                    continue;
                document = args[i];
                continue;
            }
            // Outside print mode an argument with no '=' is a name with empty text, so
            // "ShowMessage" hands "" to the converter.
            string name = eq < 0 ? args[i] : args[i].Substring(0, eq);
            string text = eq < 0 ? "" : args[i].Substring(eq + 1);
            if (name == "BinaryValue")
            {
                // 書き込み専用のため TypeDescriptor には現れない
                barCode.BinaryValue = File.ReadAllBytes(text);
                continue;
            }
            PropertyDescriptor property = properties[name];
            if (property == null)
            {
                Console.Error.WriteLine("unknown property: " + name);
                return 2;
            }
            // The invariant-culture conversion makes numbers read the same under any locale, so a
            // decimal point is always '.'.
            property.SetValue(barCode, property.Converter.ConvertFromInvariantString(text));
        }

        string output = args[0];
        // The image format comes from the extension alone, so a path ending in .txt, or with no
        // extension, still gets PNG data.
        bool saved = output == "print" ? barCode.Print(x, y, document) : barCode.Save(output, FormatOf(output), true);
        // These lines run whether or not saving succeeded, so the encoded text and millimetre size
        // are shown even for a failed run.
        Console.WriteLine("InternalValue: " + barCode.InternalValue);
        BarCodeSizeD size = barCode.GetScaleSize(Unit.Millimeter);
        Console.WriteLine("ScaleSize: " + size.Width.ToString("0.####") + " x " + size.Height.ToString("0.####") + " mm");
        if (!saved)
        {
            Console.Error.WriteLine("not saved: " + output);
        }
        return failed || !saved ? 1 : 0;
    }

    private static ImageFormat FormatOf(string path)
    {
        switch (Path.GetExtension(path).ToLowerInvariant())
        {
            case ".bmp": return ImageFormat.Bmp;
            case ".jpg":
            case ".jpeg": return ImageFormat.Jpeg;
            case ".gif": return ImageFormat.Gif;
            case ".tif":
            case ".tiff": return ImageFormat.Tiff;
            case ".emf": return ImageFormat.Emf;
            // Any other extension, or none, falls back to PNG; ToLowerInvariant makes the match
            // case-insensitive, so .JPG works too.
            default: return ImageFormat.Png;
        }
    }
}
