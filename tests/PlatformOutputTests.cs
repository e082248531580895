/*
 * Checks output that does not end in a bitmap: an EMF whose header bounds match the rendered
 * bitmap's size and that saves to both a file and a stream, and printing, which is detected by a
 * new PDF appearing in $HOME/PDF.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using JalvoRia.VBReport8.BarCode;
using Xunit;
using static BarCode.Tests.Helpers;
using Code = JalvoRia.VBReport8.BarCode.BarCode;

namespace BarCode.Tests
{
    /// <summary>
    /// EMF through the User32 stand-in and printing through the cups-pdf queue (.ci/run sets it up).
    /// </summary>
    public class PlatformOutputTests
    {
        [Fact]
        public void EmfHasTheSymbolsFrame()
        {
            var barCode = new Code { Type = BarCodeType.JAN13, Value = "490123456789" };
            var metafile = (Metafile)barCode.GetBarCodeImage(ImageFormat.Emf);
            Size size = Image(barCode).Size;
            // The metafile frame must start at the origin and match the pixel size that Image
            // gives for the same symbol.
            Assert.Equal(new Rectangle(Point.Empty, size), metafile.GetMetafileHeader().Bounds);
            Assert.True(barCode.Save(Path.Combine(Path.GetTempPath(), "jan-test.emf"), ImageFormat.Emf));
            Assert.True(barCode.Save(new MemoryStream(), ImageFormat.Emf));
        }

        [Fact]
        public void PrintsOnePageAndNothingForABadValue()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            Directory.CreateDirectory(folder);
            string[] before = Directory.GetFiles(folder, "*.pdf");
            // A letter in a JAN13 value makes Print return false, so only the valid label should
            // produce a file.
            Assert.False(new Code { Type = BarCodeType.JAN13, Value = "49012345678A" }.Print("bad"));
            Assert.True(new Code { Type = BarCodeType.JAN13, Value = "490123456789" }.Print(30, 40, "label"));
            string[] added = new string[0];
            // Polls every half second, for up to a minute, until a new PDF appears, then waits two
            // seconds and lists again so that a second, late file would fail Assert.Single.
            for (int i = 0; i < 120 && added.Length == 0; i++)
            {
                Thread.Sleep(500);
                added = Directory.GetFiles(folder, "*.pdf").Except(before).ToArray();
            }
            Thread.Sleep(2000);
            added = Directory.GetFiles(folder, "*.pdf").Except(before).ToArray();
            Assert.Single(added);
            // Reading the file as text only checks the PDF header signature.
            Assert.StartsWith("%PDF", File.ReadAllText(added[0]));
        }
    }
}
