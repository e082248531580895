namespace JalvoRia.VBReport8.BarCode
{
    internal class CodaBar : BarCodeBase
    {
        public CodaBar(BarCodeProperties barCodeProp) : base(barCodeProp) { }
        public string Value { set { } }
    }
}
