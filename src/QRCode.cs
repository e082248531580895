namespace JalvoRia.VBReport8.BarCode
{
    internal class QRCode : BarCodeBase
    {
        public QRCode(BarCodeProperties barCodeProp) : base(barCodeProp) { }
        public byte[] Value { set { } }
    }
}
