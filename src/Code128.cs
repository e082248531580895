namespace JalvoRia.VBReport8.BarCode
{
    internal class Code128 : BarCodeBase
    {
        public Code128(BarCodeProperties barCodeProp) : base(barCodeProp) { }
        public string Value { set { } }
    }
}
