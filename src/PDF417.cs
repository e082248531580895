namespace JalvoRia.VBReport8.BarCode
{
    internal class PDF417 : BarCodeBase
    {
        public PDF417(BarCodeProperties barCodeProp) : base(barCodeProp) { }
        public byte[] Value { set { } }
    }
}
