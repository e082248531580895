/*
 * The enumerations that the BarCode component and its properties take, and the element kinds that
 * the symbology classes store in barCodePattern.
 */
namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// バーコードの種類
    /// </summary>
    public enum BarCodeType
    {
        JAN13, JAN8, UPCA, UPCE, ITF6, ITF14, ITF16, ITF, CodaBar, Code39, Code128, GS1,
        GS1Fixed, CustomerBarCode, QRCode, PDF417
    }

    /// <summary>
    /// 生成単位
    /// </summary>
    public enum Unit
    {
        Pixel, Millimeter, Inch, Point
    }

    /// <summary>
    /// 回転 (時計回り)
    /// </summary>
    public enum Rotate
    {
        Rotate0, Rotate90, Rotate180, Rotate270
    }

    /// <summary>
    /// バーコードメッセージの表示横位置
    /// </summary>
    public enum MessageAlign
    {
        Left, Center, Right
    }

    /// <summary>
    /// チェックデジットの計算方法 (Codabar)
    /// </summary>
    public enum CheckPattern
    {
        Modulus16, Modulus11, Modulus10Weight2, Modulus10Weight3, SevenCheckDR, SevenCheckDSR, Runes
    }

    /// <summary>
    /// スタートコードセット (Code128)
    /// </summary>
    public enum Codeset
    {
        Auto, CodeA, CodeB, CodeC
    }

    /// <summary>
    /// QR コードのモデル
    /// </summary>
    public enum QRModel
    {
        Model1 = 1, Model2 = 2
    }

    /// <summary>
    /// QR コードの型番 (VersionAuto は自動)
    /// </summary>
    public enum QRVersion
    {
        VersionAuto = 0,
        Version1, Version2, Version3, Version4, Version5, Version6, Version7, Version8, Version9, Version10,
        Version11, Version12, Version13, Version14, Version15, Version16, Version17, Version18, Version19, Version20,
        Version21, Version22, Version23, Version24, Version25, Version26, Version27, Version28, Version29, Version30,
        Version31, Version32, Version33, Version34, Version35, Version36, Version37, Version38, Version39, Version40
    }

    /// <summary>
    /// QR コードの誤り訂正レベル
    /// </summary>
    public enum QRLevel
    {
        LevelL, LevelM, LevelQ, LevelH
    }

    /// <summary>
    /// QR コードのマスクパターン (MaskAuto は自動)
    /// </summary>
    public enum QRMask
    {
        MaskAuto = 0, Mask0, Mask1, Mask2, Mask3, Mask4, Mask5, Mask6, Mask7
    }

    /// <summary>
    /// 連結 QR コード
    /// </summary>
    public enum QRConnect
    {
        NotConnect, ConnectAuto, ConnectManual
    }

    /// <summary>
    /// PDF417 シンボル
    /// </summary>
    public enum PDFModel
    {
        Default, Truncated
    }

    /// <summary>
    /// barCodePattern の 1 要素。1 から 4 は郵便カスタマバーコードのバーの番号と同じ。
    /// </summary>
    internal enum ElementType
    {
        Space = 0,
        Bar = 1,            // ロングバー
        HalfShortBar = 2,   // セミロングバー (上)
        HalfLongBar = 3,    // セミロングバー (下)
        ShortBar = 4,       // タイミングバー
        WideBar,
        WideSpace
    }
}
