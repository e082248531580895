/*
 * Holds an integer width and height, with no checks on either value.
 */
namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for BarCodeSize.
    /// </summary>
    public struct BarCodeSize
    {
        public int Width;
        public int Height;

        public BarCodeSize(int w, int h)
        {
            Width = w;
            Height = h;
        }
    }


}
