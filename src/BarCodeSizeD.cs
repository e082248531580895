/*
 * Holds a fractional width and height; the product-code Draw methods store millimetre sizes here,
 * swapped for quarter-turn rotations.
 */
namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for BarCodeSizeD.
    /// </summary>
    public struct BarCodeSizeD
    {
        public double Width;
        public double Height;

        public BarCodeSizeD(double w, double h)
        {
            Width = w;
            Height = h;
        }
    }
}
