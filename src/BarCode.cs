/*
 * Wraps a set of barcode settings in a designer component and turns them into images, files,
 * streams or printed pages. Every property setter writes into one shared BarCodeProperties object.
 * Most setters then copy that object's ErrorNo into this component through SetError, which raises
 * the Error event for any code other than None. No output method reuses an encoder: each calls
 * CreateBarCode, which builds a fresh encoder of the selected type from the shared settings, loads
 * the value and sizes the symbol, and the caller checks its ErrorNo before drawing. The Pixel unit
 * draws at the configured DpiX and DpiY, while other units use a fixed 96 dpi for images and
 * millimetre page units for printing.
 */
namespace JalvoRia.VBReport8.BarCode
{
    using JalvoRia.VBReport8.BarCode.Properties;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Imaging;
    using System.Drawing.Printing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The toolbox icon is loaded from an embedded resource named BarCode.bmp, resolved against
    /// this type's namespace.
    /// </summary>
    [ToolboxBitmap(typeof(BarCode), "BarCode.bmp")]
    public class BarCode : Component
    {
        /// <summary>
        /// Single settings object shared with every encoder that CreateBarCode builds. Setters
        /// write here and encoders are built from it, so a changed property shows up in the next
        /// image or print without any refresh call. Dispose releases it and sets it to null, after
        /// which any property access throws.
        /// </summary>
        private BarCodeProperties barCodeProp = new BarCodeProperties();
        /// <summary>
        /// Last code passed to SetError. Setters that check errors overwrite it, even with None,
        /// while CreateBarCode writes it only when an encoder reports a failure.
        /// </summary>
        private ErrorNo errorNo;
        /// <summary>
        /// Cache that the ErrorMessage getter refills on every read; the field's earlier value is
        /// never consulted.
        /// </summary>
        private string errorMessage = "";
        /// <summary>
        /// Local copies of the colours. The setters also push them into barCodeProp, and the
        /// getters return these copies.
        /// </summary>
        private Color barColor = Color.Black;
        private Color backColor = Color.White;
        /// <summary>
        /// True after BinaryValue was set and false after Value was set. Only the QRCode and PDF417
        /// branches of CreateBarCode read it, to choose raw bytes over the encoded text.
        /// </summary>
        private bool isBinaryValue;
        /// <summary>
        /// Record format used only when a metafile is created; bitmaps and printing ignore it.
        /// </summary>
        private EmfType emfType = EmfType.EmfPlusDual;
        /// <summary>
        /// Set by pd_BeginPrint for the current print job and read by Print after
        /// PrintDocument.Print returns.
        /// </summary>
        private bool printCanceled;
        /// <summary>
        /// Created by InitializeComponent; Dispose checks that it is present before it also
        /// releases barCodeProp.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Raised through OnError from SetError. It can fire during a property set when the shared
        /// settings report a code, or during any output call whose encoder reports one.
        /// </summary>
        public event BarCodeErrorEventHandler Error;

        public BarCode()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Adding this component to the container means disposing the container disposes it as
        /// well. A null container throws before initialisation.
        /// </summary>
        public BarCode(IContainer container)
        {
            container.Add(this);
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting text clears isBinaryValue, so for QRCode and PDF417 the text, not an earlier
        /// BinaryValue, is encoded next. The settings' ErrorNo is copied right after the
        /// assignment, so any code reported for this value raises Error at once. The DefaultValue
        /// attribute only guides designer serialisation; it does not set the starting value.
        /// </summary>
        [DefaultValue("1234567890"), Category("バーコード"), Description("バーコードデータを設定、取得します。(文字列)")]
        public string Value
        {
            get => 
                this.barCodeProp.Value;
            set
            {
                this.barCodeProp.Value = value;
                this.SetError(this.barCodeProp.ErrorNo);
                this.isBinaryValue = false;
            }
        }

        /// <summary>
        /// Read-only pass-through to the shared settings; this class never writes it.
        /// </summary>
        public string InternalValue =>
            this.barCodeProp.InternalValue;

        /// <summary>
        /// Write-only and hidden from the property grid. Setting it marks the value as binary,
        /// which only the QRCode and PDF417 branches honour; every other type reads
        /// barCodeProp.Value instead.
        /// </summary>
        [Browsable(false)]
        public byte[] BinaryValue
        {
            set
            {
                this.barCodeProp.BinaryValue = value;
                this.SetError(this.barCodeProp.ErrorNo);
                this.isBinaryValue = true;
            }
        }

        /// <summary>
        /// Selects the branch that CreateBarCode, GetScaleSize and Draw take. A type with no branch
        /// in CreateBarCode makes it return null.
        /// </summary>
        [Category("属性"), Description("バーコードの種類を設定、取得します。"), DefaultValue(BarCodeType.JAN13)]
        public BarCodeType Type
        {
            get => 
                this.barCodeProp.Type;
            set
            {
                this.barCodeProp.Type = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Reads and writes the same setting as Type, with the same error check, so both names stay
        /// interchangeable.
        /// </summary>
        [DefaultValue(BarCodeType.JAN13), Category("属性"), Description("バーコードの種類を設定、取得します。")]
        public BarCodeType _Type
        {
            get => 
                this.barCodeProp.Type;
            set
            {
                this.barCodeProp.Type = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Unit decides the drawing path. Pixel uses DpiX and DpiY for image size and pixel page
        /// units for printing, while any other unit renders images at a fixed 96 dpi and prints in
        /// millimetres. For example, with Unit set to Millimeter and DpiX at 300, GetBarCodeImage
        /// still sizes the bitmap at 96 dpi.
        /// </summary>
        [DefaultValue(JalvoRia.VBReport8.BarCode.Unit.Pixel), Category("属性"), Description("バーコードの生成単位を設定、取得します。")]
        public JalvoRia.VBReport8.BarCode.Unit Unit
        {
            get => 
                this.barCodeProp.Unit;
            set
            {
                this.barCodeProp.Unit = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Same setting as Unit under a second name, also error-checked.
        /// </summary>
        [DefaultValue(JalvoRia.VBReport8.BarCode.Unit.Pixel), Category("属性"), Description("バーコードの生成単位を設定、取得します。")]
        public JalvoRia.VBReport8.BarCode.Unit _Unit
        {
            get => 
                this.barCodeProp.Unit;
            set
            {
                this.barCodeProp.Unit = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// A percentage handed to CalcZoom when CreateBarCode builds JAN, UPC, ITF and customer
        /// barcodes; the other types never receive it. This setter does not call SetError, so
        /// ErrorNo keeps whatever the previous checked setter left and nothing is reported at
        /// assignment.
        /// </summary>
        [DefaultValue(100), Category("サイズ"), Description("倍率を設定、取得します。(JAN、UPC、ITF)")]
        public int Zoom
        {
            get => 
                this.barCodeProp.Zoom;
            set
            {
                this.barCodeProp.Zoom = value;
            }
        }

        /// <summary>
        /// Stored without an error check, like Zoom; only the shared settings hold it for the
        /// encoder.
        /// </summary>
        [Description("ポイントを設定、取得します。(郵便カスタマバーコード)"), Category("サイズ"), DefaultValue(8.0)]
        public double Point
        {
            get => 
                this.barCodeProp.Point;
            set
            {
                this.barCodeProp.Point = value;
            }
        }

        /// <summary>
        /// Stored in the shared settings and error-checked; no rotation is applied in this class
        /// itself.
        /// </summary>
        [Description("バーコードの回転を設定、取得します。"), Category("属性"), DefaultValue(JalvoRia.VBReport8.BarCode.Rotate.Rotate0)]
        public JalvoRia.VBReport8.BarCode.Rotate Rotate
        {
            get => 
                this.barCodeProp.Rotate;
            set
            {
                this.barCodeProp.Rotate = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Horizontal resolution used to turn the millimetre symbol size into pixels when Unit is
        /// Pixel, for bitmaps, metafile frames and print clipping. GetScaleSize also uses it for
        /// its unit conversion even when Unit is not Pixel.
        /// </summary>
        [Description("X 軸方向の解像度を設定、取得します。(ピクセル単位)"), Category("サイズ"), DefaultValue(96.0)]
        public double DpiX
        {
            get => 
                this.barCodeProp.DpiX;
            set
            {
                this.barCodeProp.DpiX = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Vertical counterpart of DpiX, applied to heights in the same places.
        /// </summary>
        [DefaultValue(96.0), Category("サイズ"), Description("Y 軸方向の解像度を設定、取得します。(ピクセル単位)")]
        public double DpiY
        {
            get => 
                this.barCodeProp.DpiY;
            set
            {
                this.barCodeProp.DpiY = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Passed to the shared settings with an error check, like the other sizing properties that
        /// call SetError.
        /// </summary>
        [Category("サイズ"), DefaultValue(100), Description("黒バーの太さの比率を設定、取得します。")]
        public int BlackRatio
        {
            get => 
                this.barCodeProp.BlackRatio;
            set
            {
                this.barCodeProp.BlackRatio = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// BarHeight and BarWidth are error-checked as soon as they are assigned, so any code the
        /// settings report is raised before output begins.
        /// </summary>
        [DefaultValue(0.0), Category("サイズ"), Description("バーコードの高さを設定、取得します。")]
        public double BarHeight
        {
            get => 
                this.barCodeProp.BarHeight;
            set
            {
                this.barCodeProp.BarHeight = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [DefaultValue(0.0), Category("サイズ"), Description("バーコードの幅を設定、取得します。")]
        public double BarWidth
        {
            get => 
                this.barCodeProp.BarWidth;
            set
            {
                this.barCodeProp.BarWidth = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Stored without an error check; the encoder built by CreateBarCode reads it from the
        /// shared settings.
        /// </summary>
        [Category("属性"), DefaultValue(true), Description("自動でチェックキャラクタを付加するかを設定、取得します。")]
        public bool CheckCharMode
        {
            get => 
                this.barCodeProp.CheckCharMode;
            set
            {
                this.barCodeProp.CheckCharMode = value;
            }
        }

        /// <summary>
        /// Display flags such as this one, MessageAlign, FlatHeight and ShowBearer are stored
        /// without an error check and apply the next time an encoder draws.
        /// </summary>
        [Description("バーコードシンボルにデータを表示するかを設定、取得します。"), DefaultValue(true), Category("表示")]
        public bool ShowMessage
        {
            get => 
                this.barCodeProp.ShowMessage;
            set
            {
                this.barCodeProp.ShowMessage = value;
            }
        }

        [Category("表示"), Description("バーコードメッセージの表示横位置を設定、取得します。(GS1Fixed)"), DefaultValue(JalvoRia.VBReport8.BarCode.MessageAlign.Center)]
        public JalvoRia.VBReport8.BarCode.MessageAlign MessageAlign
        {
            get => 
                this.barCodeProp.MessageAlign;
            set
            {
                this.barCodeProp.MessageAlign = value;
            }
        }

        [Category("表示"), DefaultValue(false), Description("ガードバーの均等化を設定、取得します。(JAN、UPC)")]
        public bool FlatHeight
        {
            get => 
                this.barCodeProp.FlatHeight;
            set
            {
                this.barCodeProp.FlatHeight = value;
            }
        }

        [Description("ベアラバーを表示するかを設定、取得します。(ITF)"), Category("表示"), DefaultValue(true)]
        public bool ShowBearer
        {
            get => 
                this.barCodeProp.ShowBearer;
            set
            {
                this.barCodeProp.ShowBearer = value;
            }
        }

        /// <summary>
        /// Element, Quiet, BarRatio, CharGap and CharSize follow one pattern: they store into the
        /// shared settings, then copy the settings' ErrorNo so that any reported code raises Error
        /// immediately.
        /// </summary>
        [Category("サイズ"), Description("最小エレメント値を設定、取得します。"), DefaultValue(0.508)]
        public double Element
        {
            get => 
                this.barCodeProp.Element;
            set
            {
                this.barCodeProp.Element = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [Description("余白のサイズを設定、取得します。(Codabar、Code39、Code128、GS1-128(旧称：UCC/EAN-128)、QRCode、PDF417、公共料金代理収納 GS1-128)"), Category("サイズ"), DefaultValue(0.0)]
        public double Quiet
        {
            get => 
                this.barCodeProp.Quiet;
            set
            {
                this.barCodeProp.Quiet = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [Category("サイズ"), Description("太バーのエレメント率を設定、取得します。(Codabar、Code39)"), DefaultValue(2.0)]
        public double BarRatio
        {
            get => 
                this.barCodeProp.BarRatio;
            set
            {
                this.barCodeProp.BarRatio = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [DefaultValue(0.0), Description("キャラクタ間のギャップを設定、取得します。(Code39)"), Category("サイズ")]
        public double CharGap
        {
            get => 
                this.barCodeProp.CharGap;
            set
            {
                this.barCodeProp.CharGap = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [Description("バーコードキャラクタのフォントサイズを設定、取得します。"), Category("サイズ"), DefaultValue(0.0)]
        public double CharSize
        {
            get => 
                this.barCodeProp.CharSize;
            set
            {
                this.barCodeProp.CharSize = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Codabar start character, stored with no error check; StopChar below behaves the same.
        /// </summary>
        [DefaultValue('a'), Category("属性"), Description("スタートキャラクタを設定、取得します。(Codabar)")]
        public char StartChar
        {
            get => 
                this.barCodeProp.StartChar;
            set
            {
                this.barCodeProp.StartChar = value;
            }
        }

        [DefaultValue('a'), Category("属性"), Description("ストップキャラクタを設定、取得します。(Codabar)")]
        public char StopChar
        {
            get => 
                this.barCodeProp.StopChar;
            set
            {
                this.barCodeProp.StopChar = value;
            }
        }

        /// <summary>
        /// Error-checked on assignment, unlike the start and stop characters above.
        /// </summary>
        [DefaultValue(JalvoRia.VBReport8.BarCode.CheckPattern.Modulus16), Description("チェックデジットの計算方法を設定、取得します。(Codabar)"), Category("属性")]
        public JalvoRia.VBReport8.BarCode.CheckPattern CheckPattern
        {
            get => 
                this.barCodeProp.CheckPattern;
            set
            {
                this.barCodeProp.CheckPattern = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Start code set for the Code128 encoder, which CreateBarCode also uses for GS1 and
        /// GS1Fixed.
        /// </summary>
        [DefaultValue(JalvoRia.VBReport8.BarCode.Codeset.Auto), Description("スタートコードセットを設定、取得します。(Code128、GS1-128(旧称：UCC/EAN-128)、公共料金代理収納 GS1-128)"), Category("属性")]
        public Codeset Codeset
        {
            get => 
                this.barCodeProp.Codeset;
            set
            {
                this.barCodeProp.Codeset = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Dot correction for black bars, stored with no error check; WhiteBarRevision below does
        /// the same for white bars.
        /// </summary>
        [DefaultValue(0), Category("サイズ"), Description("黒バーのドット補正値を設定、取得します。(Code128、GS1-128(旧称：UCC/EAN-128)、公共料金代理収納 GS1-128)")]
        public int BlackBarRevision
        {
            get => 
                this.barCodeProp.BlackBarRevision;
            set
            {
                this.barCodeProp.BlackBarRevision = value;
            }
        }

        [DefaultValue(0), Category("サイズ"), Description("白バーのドット補正値を設定、取得します。(Code128、GS1-128(旧称：UCC/EAN-128)、公共料金代理収納 GS1-128)")]
        public int WhiteBarRevision
        {
            get => 
                this.barCodeProp.WhiteBarRevision;
            set
            {
                this.barCodeProp.WhiteBarRevision = value;
            }
        }

        /// <summary>
        /// Every QR setting except QREscapeCode is error-checked as soon as it is assigned, so a
        /// code the settings report is raised at once rather than during drawing.
        /// </summary>
        [DefaultValue(JalvoRia.VBReport8.BarCode.QRModel.Model1), Description("QR コードのモデルを設定、取得します。"), Category("QR コード")]
        public JalvoRia.VBReport8.BarCode.QRModel QRModel
        {
            get => 
                this.barCodeProp.QRModel;
            set
            {
                this.barCodeProp.QRModel = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [DefaultValue(JalvoRia.VBReport8.BarCode.QRVersion.VersionAuto), Category("QR コード"), Description("QR コードの型番を設定、取得します。")]
        public JalvoRia.VBReport8.BarCode.QRVersion QRVersion
        {
            get => 
                this.barCodeProp.QRVersion;
            set
            {
                this.barCodeProp.QRVersion = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Hidden, read-only view of the shared settings' internal version; nothing in this class
        /// sets it.
        /// </summary>
        [Browsable(false)]
        public JalvoRia.VBReport8.BarCode.QRVersion InternalQRVersion =>
            this.barCodeProp.InternalQRVersion;

        [DefaultValue(JalvoRia.VBReport8.BarCode.QRLevel.LevelM), Description("QR コードの誤り訂正レベルを設定、取得します。"), Category("QR コード")]
        public JalvoRia.VBReport8.BarCode.QRLevel QRLevel
        {
            get => 
                this.barCodeProp.QRLevel;
            set
            {
                this.barCodeProp.QRLevel = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [Description("QR コードのマスクパターンを設定、取得します。"), Category("QR コード"), DefaultValue(JalvoRia.VBReport8.BarCode.QRMask.MaskAuto)]
        public JalvoRia.VBReport8.BarCode.QRMask QRMask
        {
            get => 
                this.barCodeProp.QRMask;
            set
            {
                this.barCodeProp.QRMask = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [Category("QR コード"), Description("連結 QR コードを作成するかを設定、取得します。"), DefaultValue(JalvoRia.VBReport8.BarCode.QRConnect.NotConnect)]
        public JalvoRia.VBReport8.BarCode.QRConnect QRConnect
        {
            get => 
                this.barCodeProp.QRConnect;
            set
            {
                this.barCodeProp.QRConnect = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Symbol index within a connected QR set, error-checked like QRConnect.
        /// </summary>
        [DefaultValue(0), Category("QR コード"), Description("連結 QR コードで出力するシンボル番号を設定、取得します。")]
        public int QRSymbolNumber
        {
            get => 
                this.barCodeProp.QRSymbolNumber;
            set
            {
                this.barCodeProp.QRSymbolNumber = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Stored without an error check, unlike the other QR settings.
        /// </summary>
        [Category("QR コード"), Description("QR コードのエスケープコードを設定、取得します。"), DefaultValue(0)]
        public byte QREscapeCode
        {
            get => 
                this.barCodeProp.QREscapeCode;
            set
            {
                this.barCodeProp.QREscapeCode = value;
            }
        }

        /// <summary>
        /// PDF417 settings are error-checked on assignment like the QR ones; PDFInitialSymbol is
        /// the only exception.
        /// </summary>
        [Description("PDF417 シンボルを設定、取得します。"), DefaultValue(JalvoRia.VBReport8.BarCode.PDFModel.Default), Category("PDF417")]
        public JalvoRia.VBReport8.BarCode.PDFModel PDFModel
        {
            get => 
                this.barCodeProp.PDFModel;
            set
            {
                this.barCodeProp.PDFModel = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [Category("PDF417"), Description("PDF417 の列数を設定、取得します。"), DefaultValue(0)]
        public int PDFColumn
        {
            get => 
                this.barCodeProp.PDFColumn;
            set
            {
                this.barCodeProp.PDFColumn = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [Category("PDF417"), DefaultValue(0), Description("PDF417 の行数を設定、取得します。")]
        public int PDFRow
        {
            get => 
                this.barCodeProp.PDFRow;
            set
            {
                this.barCodeProp.PDFRow = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [DefaultValue(0), Category("PDF417"), Description("PDF417 のエラー訂正レベルを設定、取得します。")]
        public int PDFLevel
        {
            get => 
                this.barCodeProp.PDFLevel;
            set
            {
                this.barCodeProp.PDFLevel = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        [Category("PDF417"), DefaultValue(false), Description("PDF417 の初期化シンボルを設定、取得します。")]
        public bool PDFInitialSymbol
        {
            get => 
                this.barCodeProp.PDFInitialSymbol;
            set
            {
                this.barCodeProp.PDFInitialSymbol = value;
            }
        }

        [DefaultValue(7.5), Category("PDF417"), Description("PDF417 の 1 モジュールの高さを設定、取得します。")]
        public double PDFRatio
        {
            get => 
                this.barCodeProp.PDFRatio;
            set
            {
                this.barCodeProp.PDFRatio = value;
                this.SetError(this.barCodeProp.ErrorNo);
            }
        }

        /// <summary>
        /// Last code recorded by SetError. A successful CreateBarCode does not reset it; only the
        /// next checked setter does.
        /// </summary>
        [Browsable(false)]
        public ErrorNo ErrorNo =>
            this.errorNo;

        /// <summary>
        /// Looks up the resource string for the current ErrorNo on every read and stores it in
        /// errorMessage before returning it. None and any code without a case give an empty string,
        /// so a new ErrorNo member needs its own case to get any text. The CodeSet case reads the
        /// resource named Codeset.
        /// </summary>
        [Browsable(false)]
        public string ErrorMessage
        {
            get
            {
                switch (this.errorNo)
                {
                    case ErrorNo.Type:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Type;
                        break;

                    case ErrorNo.Unit:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Unit;
                        break;

                    case ErrorNo.Zoom:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Zoom;
                        break;

                    case ErrorNo.Point:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Point;
                        break;

                    case ErrorNo.Rotate:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Rotate;
                        break;

                    case ErrorNo.DpiX:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.DpiX;
                        break;

                    case ErrorNo.DpiY:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.DpiY;
                        break;

                    case ErrorNo.BlackRatio:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.BlackRatio;
                        break;

                    case ErrorNo.BarHeight:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.BarHeight;
                        break;

                    case ErrorNo.BarWidth:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.BarWidth;
                        break;

                    case ErrorNo.Element:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Element;
                        break;

                    case ErrorNo.Quiet:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Quiet;
                        break;

                    case ErrorNo.BarRatio:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.BarRatio;
                        break;

                    case ErrorNo.CharGap:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.CharGap;
                        break;

                    case ErrorNo.CharSize:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.CharSize;
                        break;

                    case ErrorNo.CheckPattern:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.CheckPattern;
                        break;

                    case ErrorNo.CodeSet:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Codeset;
                        break;

                    case ErrorNo.Value:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.Value;
                        break;

                    case ErrorNo.CheckDigit:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.CheckDigit;
                        break;

                    case ErrorNo.QRModel:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRModel;
                        break;

                    case ErrorNo.QRVersion:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRVersion;
                        break;

                    case ErrorNo.QRLevel:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRLevel;
                        break;

                    case ErrorNo.QRConnectAct:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRConnectAct;
                        break;

                    case ErrorNo.QRConnect:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRConnect;
                        break;

                    case ErrorNo.QRSourceIsEmpty:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRSourceIsEmpty;
                        break;

                    case ErrorNo.QRSourceIsLarge:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRSourceIsLarge;
                        break;

                    case ErrorNo.QRConnectPos:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRConnectPos;
                        break;

                    case ErrorNo.QREscSeq:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QREscSeq;
                        break;

                    case ErrorNo.QRECIAssin:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRECIAssin;
                        break;

                    case ErrorNo.QRKanji:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRKanji;
                        break;

                    case ErrorNo.QRNumChar:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRNumChar;
                        break;

                    case ErrorNo.QRAnkChar:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRAnkChar;
                        break;

                    case ErrorNo.QRByteChar:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRByteChar;
                        break;

                    case ErrorNo.QRKanjiChar:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRKanjiChar;
                        break;

                    case ErrorNo.QRSymbolOver:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRSymbolOver;
                        break;

                    case ErrorNo.QRConnectMode:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRConnectMode;
                        break;

                    case ErrorNo.QRTooManySymbol:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRTooManySymbol;
                        break;

                    case ErrorNo.QRMask:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.QRMask;
                        break;

                    case ErrorNo.PDFModel:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFModel;
                        break;

                    case ErrorNo.PDFColumn:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFColumn;
                        break;

                    case ErrorNo.PDFRow:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFRow;
                        break;

                    case ErrorNo.PDFLevel:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFLevel;
                        break;

                    case ErrorNo.PDFAspectRatio:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFAspectRatio;
                        break;

                    case ErrorNo.PDFSourceIsEmpty:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFSourceIsEmpty;
                        break;

                    case ErrorNo.PDFSourceIsLarge:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFSourceIsLarge;
                        break;

                    case ErrorNo.PDFGLIValue:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFGLIValue;
                        break;

                    case ErrorNo.PDFNumChar:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFNumChar;
                        break;

                    case ErrorNo.PDFTextChar:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFTextChar;
                        break;

                    case ErrorNo.PDFByteChar:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFByteChar;
                        break;

                    case ErrorNo.PDFSymbolOver:
                        this.errorMessage = JalvoRia.VBReport8.BarCode.Properties.Resources.PDFSymbolOver;
                        break;

                    // Reached by None as well as by any code not listed above.
                    default:
                        this.errorMessage = "";
                        break;
                }
                return this.errorMessage;
            }
        }

        /// <summary>
        /// The field is written first and then copied into the shared settings, so the next output
        /// call draws with the new colour.
        /// </summary>
        [DefaultValue(typeof(Color), "Black"), Description("バーの色を設定、取得します。"), Category("属性")]
        public Color BarColor
        {
            get => 
                this.barColor;
            set
            {
                this.barColor = value;
                this.barCodeProp.BarColor = this.barColor;
            }
        }

        /// <summary>
        /// Besides the bars' background, this colour also clears each bitmap and metafile before
        /// the encoder draws.
        /// </summary>
        [Description("バーコードシンボルの背景色を設定、取得します。"), DefaultValue(typeof(Color), "White"), Category("属性")]
        public Color BackColor
        {
            get => 
                this.backColor;
            set
            {
                this.backColor = value;
                this.barCodeProp.BackColor = value;
            }
        }

        /// <summary>
        /// The getter hands out a clone, so callers may change or dispose what they receive without
        /// touching the settings' font. The setter passes the given font straight to the shared
        /// settings.
        /// </summary>
        [Description("バーコードキャラクタのフォントを設定、取得します。"), Category("属性")]
        public Font Font
        {
            get => 
                ((Font) this.barCodeProp.Font.Clone());
            set
            {
                this.barCodeProp.Font = value;
            }
        }

        [DefaultValue(System.Drawing.Text.TextRenderingHint.SystemDefault), Description("バーコードキャラクタのテキストレンダリングの品質を設定、取得します。"), Category("属性")]
        public System.Drawing.Text.TextRenderingHint TextRenderingHint
        {
            get => 
                this.barCodeProp.TextRenderingHint;
            set
            {
                this.barCodeProp.TextRenderingHint = value;
            }
        }

        /// <summary>
        /// Passed to every Metafile constructor in this class; bitmaps and printing do not use it.
        /// </summary>
        [Category("属性"), Description("拡張メタファイル(EMF)に格納されるレコードの品質を設定します。"), DefaultValue(System.Drawing.Imaging.EmfType.EmfPlusDual)]
        public EmfType EmfType
        {
            get => 
                this.emfType;
            set
            {
                this.emfType = value;
            }
        }

        /// <summary>
        /// Shorthand that never stamps the DPI into the bitmap.
        /// </summary>
        public Image GetBarCodeImage(ImageFormat format) => 
            this.GetBarCodeImage(format, false);

        /// <summary>
        /// Only Emf is handled differently. Any other format, Png or Jpeg alike, returns the same
        /// in-memory Bitmap, and the format matters only when the caller later saves it. The result
        /// is null when the encoder reports an error, and the resolution flag is ignored for Emf.
        /// </summary>
        public Image GetBarCodeImage(ImageFormat format, bool resolution)
        {
            if (format == ImageFormat.Emf)
            {
                return this.GetMetafile();
            }
            return this.GetBitmap(resolution);
        }

        /// <summary>
        /// Builds a vector copy of the symbol in memory. The screen device context serves only as
        /// the reference device for the metafile. It is released both on the error path and right
        /// after the metafile is constructed, so every exit pairs GetDC with ReleaseDC.
        /// </summary>
        private Metafile GetMetafile()
        {
            IntPtr hDC = GetDC(IntPtr.Zero);
            double dpiX = 0.0;
            double dpiY = 0.0;
            // Building the encoder first lets an error return null before any metafile is created.
            BarCodeBase barCode = this.CreateBarCode();
            if (barCode.ErrorNo != ErrorNo.None)
            {
                ReleaseDC(IntPtr.Zero, hDC);
                return null;
            }
            // Non-pixel units are drawn at a fixed 96 dpi; only the Pixel unit honours DpiX and
            // DpiY.
            if (this.barCodeProp.Unit != JalvoRia.VBReport8.BarCode.Unit.Pixel)
            {
                dpiX = dpiY = 96.0;
            }
            else
            {
                dpiX = this.barCodeProp.DpiX;
                dpiY = this.barCodeProp.DpiY;
            }
            // The symbol size is held in millimetres and converted to pixels at the chosen DPI to
            // form the frame, whose unit is Pixel to match.
            RectangleF frameRect = new RectangleF(0f, 0f, (float) ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, JalvoRia.VBReport8.BarCode.Unit.Pixel, this.barCodeProp.BarCodeSize.Width, dpiX), (float) ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, JalvoRia.VBReport8.BarCode.Unit.Pixel, this.barCodeProp.BarCodeSize.Height, dpiY));
            Metafile image = new Metafile(hDC, frameRect, MetafileFrameUnit.Pixel, this.emfType);
            ReleaseDC(IntPtr.Zero, hDC);
            // The Graphics is disposed before returning so that recording into the metafile is
            // finished. The caller owns the returned Metafile and must dispose it.
            Graphics graphic = Graphics.FromImage(image);
            graphic.Clear(this.barCodeProp.BackColor);
            this.Draw(graphic, barCode, false);
            graphic.Dispose();
            return image;
        }

        private Bitmap GetBitmap() => 
            this.GetBitmap(false);

        /// <summary>
        /// Renders the symbol into a new Bitmap sized from the millimetre size at the chosen DPI.
        /// It returns null when the encoder reports an error, and the caller owns the returned
        /// bitmap.
        /// </summary>
        private Bitmap GetBitmap(bool resolution)
        {
            double dpiX = 0.0;
            double dpiY = 0.0;
            BarCodeBase barCode = this.CreateBarCode();
            if (barCode.ErrorNo != ErrorNo.None)
            {
                return null;
            }
            if (this.barCodeProp.Unit != JalvoRia.VBReport8.BarCode.Unit.Pixel)
            {
                dpiX = dpiY = 96.0;
            }
            else
            {
                dpiX = this.barCodeProp.DpiX;
                dpiY = this.barCodeProp.DpiY;
            }
            double width = ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, JalvoRia.VBReport8.BarCode.Unit.Pixel, this.barCodeProp.BarCodeSize.Width, dpiX);
            double height = ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, JalvoRia.VBReport8.BarCode.Unit.Pixel, this.barCodeProp.BarCodeSize.Height, dpiY);
            // The casts truncate, so a width of 140.9 pixels gives a bitmap 140 pixels wide. A
            // size under one pixel gives a zero dimension, which the Bitmap constructor rejects
            // with an exception.
            Bitmap image = new Bitmap((int) width, (int) height);
            Graphics graphic = Graphics.FromImage(image);
            // Both Clear with BackColor and a fill with BackColorBrush paint the whole surface
            // before the encoder draws on top.
            graphic.Clear(this.barCodeProp.BackColor);
            graphic.FillRectangle(this.barCodeProp.BackColorBrush, 0f, 0f, (float) width, (float) height);
            this.Draw(graphic, barCode, false);
            graphic.Dispose();
            // The DPI is stamped into the bitmap only on request and only for Pixel units;
            // otherwise the bitmap keeps the resolution the Bitmap constructor gave it.
            if (resolution && (this.barCodeProp.Unit == JalvoRia.VBReport8.BarCode.Unit.Pixel))
            {
                image.SetResolution((float) dpiX, (float) dpiY);
            }
            return image;
        }

        /// <summary>
        /// Defaults to not stamping the resolution.
        /// </summary>
        public bool Save(string fileName, ImageFormat format) => 
            this.Save(fileName, format, false);

        /// <summary>
        /// Emf goes straight to SaveMetafile; other formats render a bitmap and let Image.Save
        /// encode it. When the encoder reports an error, GetBitmap returns null, the Save call on
        /// it throws, and the catch turns that into false. The bitmap is disposed whenever one was
        /// made.
        /// </summary>
        public bool Save(string fileName, ImageFormat format, bool resolution)
        {
            Image image = null;
            bool saved = false;
            if (format == ImageFormat.Emf)
            {
                return this.SaveMetafile(fileName);
            }
            try
            {
                image = this.GetBitmap(resolution);
                image.Save(fileName, format);
                saved = true;
            }
            catch
            {
            }
            if (image != null)
            {
                image.Dispose();
            }
            return saved;
        }

        /// <summary>
        /// Defaults to not stamping the resolution.
        /// </summary>
        public bool Save(Stream stream, ImageFormat format) => 
            this.Save(stream, format, false);

        /// <summary>
        /// Same flow as the file overload but writes into the caller's stream. Image.Save does not
        /// close the stream, so the caller keeps ownership of it.
        /// </summary>
        public bool Save(Stream stream, ImageFormat format, bool resolution)
        {
            Image image = null;
            bool saved = false;
            if (format == ImageFormat.Emf)
            {
                return this.SaveMetafile(stream);
            }
            try
            {
                image = this.GetBitmap(resolution);
                image.Save(stream, format);
                saved = true;
            }
            catch
            {
            }
            if (image != null)
            {
                image.Dispose();
            }
            return saved;
        }

        /// <summary>
        /// Opens the file with FileMode.Create, which replaces any existing file, before the
        /// encoder is checked. An encoder error therefore still leaves an empty file at that path.
        /// A failure to open returns false, and the stream is closed after the metafile is written.
        /// </summary>
        private bool SaveMetafile(string fileName)
        {
            FileStream stream;
            try
            {
                stream = new FileStream(fileName, FileMode.Create);
            }
            catch
            {
                return false;
            }
            bool saved = this.SaveMetafile(stream);
            stream.Close();
            return saved;
        }

        /// <summary>
        /// Records the symbol into a metafile backed by the given stream. The records reach the
        /// stream as the Graphics and the Metafile are disposed at the end of the using blocks, so
        /// the stream is complete only once this returns. Every failure, whether an encoder error
        /// or any exception, yields false.
        /// </summary>
        private bool SaveMetafile(Stream stream)
        {
            try
            {
                IntPtr hDC = GetDC(IntPtr.Zero);
                double dpiX = 0.0;
                double dpiY = 0.0;
                BarCodeBase barCode = this.CreateBarCode();
                if (barCode.ErrorNo != ErrorNo.None)
                {
                    ReleaseDC(IntPtr.Zero, hDC);
                    return false;
                }
                if (this.barCodeProp.Unit != JalvoRia.VBReport8.BarCode.Unit.Pixel)
                {
                    dpiX = dpiY = 96.0;
                }
                else
                {
                    dpiX = this.barCodeProp.DpiX;
                    dpiY = this.barCodeProp.DpiY;
                }
                RectangleF frameRect = new RectangleF(0f, 0f, (float) ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, JalvoRia.VBReport8.BarCode.Unit.Pixel, this.barCodeProp.BarCodeSize.Width, dpiX), (float) ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, JalvoRia.VBReport8.BarCode.Unit.Pixel, this.barCodeProp.BarCodeSize.Height, dpiY));
                Metafile image;
                // The try/finally releases the screen DC even when the Metafile constructor
                // throws, for example on a stream it cannot write to.
                try
                {
                    image = new Metafile(stream, hDC, frameRect, MetafileFrameUnit.Pixel, this.emfType);
                }
                finally
                {
                    ReleaseDC(IntPtr.Zero, hDC);
                }
                // The nested usings dispose the Graphics before the Metafile, so recording ends
                // before the metafile is closed.
                using (image)
                using (Graphics graphic = Graphics.FromImage(image))
                {
                    graphic.Clear(this.barCodeProp.BackColor);
                    this.Draw(graphic, barCode, false);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the symbol size in the requested unit. When Unit is not Pixel, the stored
        /// millimetre size is used as it is. For Pixel, the private GetScaleSize decides, asking
        /// the encoder for CodaBar, Code39, the Code128 family, customer, QR and PDF417 types. The
        /// conversion uses DpiX and DpiY even where image output would use 96 dpi, and it is
        /// skipped when millimetres are requested.
        /// </summary>
        public BarCodeSizeD GetScaleSize(JalvoRia.VBReport8.BarCode.Unit unit)
        {
            BarCodeSizeD size = new BarCodeSizeD();
            // The encoder built here feeds the Pixel branch; any error it reports is raised
            // through SetError without stopping the calculation.
            BarCodeBase barCode = this.CreateBarCode();
            if (this.barCodeProp.Unit != JalvoRia.VBReport8.BarCode.Unit.Pixel)
            {
                size.Width = this.barCodeProp.BarCodeSize.Width;
                size.Height = this.barCodeProp.BarCodeSize.Height;
            }
            else
            {
                size = this.GetScaleSize(barCode);
            }
            if (unit != JalvoRia.VBReport8.BarCode.Unit.Millimeter)
            {
                size.Width = ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, unit, size.Width, this.barCodeProp.DpiX);
                size.Height = ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, unit, size.Height, this.barCodeProp.DpiY);
            }
            return size;
        }

        /// <summary>
        /// Builds an encoder only for the effect of building it and discards the result. It then
        /// converts the stored millimetre size to the given unit at the caller's DPI values rather
        /// than the component's.
        /// </summary>
        internal BarCodeSizeD GetBarCodeSize(JalvoRia.VBReport8.BarCode.Unit unit, double dpiX, double dpiY)
        {
            this.CreateBarCode();
            return new BarCodeSizeD(ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, unit, this.barCodeProp.BarCodeSize.Width, dpiX), ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, unit, this.barCodeProp.BarCodeSize.Height, dpiY));
        }

        /// <summary>
        /// Same conversion as GetBarCodeSize but without building an encoder first, so it reads
        /// BarCodeSize as it currently stands.
        /// </summary>
        internal BarCodeSizeD GetBarCodeSize2(JalvoRia.VBReport8.BarCode.Unit unit, double dpiX, double dpiY) =>
            new BarCodeSizeD(ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, unit, this.barCodeProp.BarCodeSize.Width, dpiX), ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, unit, this.barCodeProp.BarCodeSize.Height, dpiY));

        /// <summary>
        /// Prints at the page origin with an empty document name.
        /// </summary>
        public bool Print() => 
            this.Print(0.0, 0.0, "");

        public bool Print(double x, double y) => 
            this.Print(x, y, "");

        public bool Print(string documentName) => 
            this.Print(0.0, 0.0, documentName);

        /// <summary>
        /// Prints one page synchronously. The position is held in the shared settings for
        /// pd_PrintPage to read, PrintDocument.Print runs both handlers before it returns, and the
        /// position is then reset to zero. x and y are in pixels when Unit is Pixel and in
        /// millimetres otherwise, because pd_PrintPage applies them after setting the page unit. It
        /// returns false when pd_BeginPrint cancelled the job.
        /// </summary>
        public bool Print(double x, double y, string documentName)
        {
            this.barCodeProp.PrintPositionX = x;
            this.barCodeProp.PrintPositionY = y;
            // A new PrintDocument is created on every call, so each job uses the default printer
            // settings.
            PrintDocument document = new PrintDocument();
            document.BeginPrint += new PrintEventHandler(this.pd_BeginPrint);
            document.PrintPage += new PrintPageEventHandler(this.pd_PrintPage);
            document.DocumentName = documentName;
            document.Print();
            this.barCodeProp.PrintPositionX = 0.0;
            this.barCodeProp.PrintPositionY = 0.0;
            return !this.printCanceled;
        }

        /// <summary>
        /// Builds a throwaway encoder only to test the value. The result also goes into
        /// printCanceled, which Print turns into its return value.
        /// </summary>
        private void pd_BeginPrint(object sender, PrintEventArgs e)
        {
            // エラーのあるバーコードは印刷を始めない (Mono では PrintPage で取り消しても白紙のページが出る)
            e.Cancel = this.printCanceled = this.CreateBarCode().ErrorNo != ErrorNo.None;
        }

        /// <summary>
        /// Builds its own encoder, separate from the one pd_BeginPrint built, and cancels the page
        /// if it reports an error. Otherwise it sets the page unit to match Unit, moves the origin
        /// to the print position, clips to the symbol's size and draws.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            RectangleF clip;
            BarCodeBase barCode = this.CreateBarCode();
            if (barCode.ErrorNo != ErrorNo.None)
            {
                e.Cancel = true;
            }
            else
            {
                if (this.barCodeProp.Unit == JalvoRia.VBReport8.BarCode.Unit.Pixel)
                {
                    e.Graphics.PageUnit = GraphicsUnit.Pixel;
                    // In pixel page units, the clip is the millimetre size converted at DpiX and
                    // DpiY, the same conversion the bitmap path uses.
                    clip = new RectangleF(0f, 0f, (float) ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, JalvoRia.VBReport8.BarCode.Unit.Pixel, this.barCodeProp.BarCodeSize.Width, this.barCodeProp.DpiX), (float) ConvertUnits.ConvertUnit(JalvoRia.VBReport8.BarCode.Unit.Millimeter, JalvoRia.VBReport8.BarCode.Unit.Pixel, this.barCodeProp.BarCodeSize.Height, this.barCodeProp.DpiY));
                }
                else
                {
                    // In millimetre page units, the stored size serves directly as the clip.
                    e.Graphics.PageUnit = GraphicsUnit.Millimeter;
                    clip = new RectangleF(0f, 0f, (float) this.barCodeProp.BarCodeSize.Width, (float) this.barCodeProp.BarCodeSize.Height);
                }
                // Translating before SetClip places the clip rectangle, given in world
                // coordinates, at the print position instead of at the page origin.
                e.Graphics.TranslateTransform((float) this.barCodeProp.PrintPositionX, (float) this.barCodeProp.PrintPositionY);
                e.Graphics.SetClip(clip);
                this.Draw(e.Graphics, barCode, false);
            }
        }

        /// <summary>
        /// Builds a new encoder for the selected type from the shared settings on every call. Each
        /// branch follows one order: construct with the settings, apply Zoom where the type uses
        /// it, assign the value, read the encoder's ErrorNo, and compute the symbol size. The
        /// encoder is returned even after an error, so each caller checks ErrorNo itself; a type
        /// with no branch yields null.
        /// </summary>
        private BarCodeBase CreateBarCode()
        {
            switch (this.barCodeProp.Type)
            {
                case BarCodeType.JAN13:
                case BarCodeType.JAN8:
                {
                    // JAN13 and JAN8 share one encoder class, and only the digit count differs: 13
                    // or 8.
                    JANCode janCode = new JANCode(this.barCodeProp) {
                        Length = (this.barCodeProp.Type == BarCodeType.JAN13) ? 13 : 8
                    };
                    // Zoom goes in before the value, as in the UPC, ITF and customer branches.
                    janCode.CalcZoom(this.barCodeProp.Zoom, true);
                    janCode.Value = this.barCodeProp.Value;
                    // SetError is called only on failure, so a successful build leaves ErrorNo as
                    // it was.
                    if (janCode.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(janCode.ErrorNo);
                    }
                    // The size is calculated even after an error, so size queries still get a
                    // value.
                    janCode.CalcBarCodeSize();
                    return janCode;
                }
                case BarCodeType.UPCA:
                {
                    UPCA upca = new UPCA(this.barCodeProp);
                    upca.CalcZoom(this.barCodeProp.Zoom, true);
                    upca.Value = this.barCodeProp.Value;
                    if (upca.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(upca.ErrorNo);
                    }
                    upca.CalcBarCodeSize();
                    return upca;
                }
                case BarCodeType.UPCE:
                {
                    UPCE upce = new UPCE(this.barCodeProp);
                    upce.CalcZoom(this.barCodeProp.Zoom, true);
                    upce.Value = this.barCodeProp.Value;
                    if (upce.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(upce.ErrorNo);
                    }
                    upce.CalcBarCodeSize();
                    return upce;
                }
                case BarCodeType.ITF6:
                case BarCodeType.ITF14:
                case BarCodeType.ITF16:
                case BarCodeType.ITF:
                {
                    ITF itf = new ITF(this.barCodeProp);
                    itf.CalcZoom(this.barCodeProp.Zoom, true);
                    // IsFree starts false. Only plain ITF turns it on and takes its length from
                    // the value itself, so a 10-character value gives Length 10, while ITF6, ITF14
                    // and ITF16 fix the length at 6, 14 or 16.
                    itf.IsFree = false;
                    if (this.barCodeProp.Type == BarCodeType.ITF6)
                    {
                        itf.Length = 6;
                    }
                    else if (this.barCodeProp.Type == BarCodeType.ITF14)
                    {
                        itf.Length = 14;
                    }
                    else if (this.barCodeProp.Type == BarCodeType.ITF16)
                    {
                        itf.Length = 16;
                    }
                    else
                    {
                        itf.Length = this.barCodeProp.Value.Length;
                        itf.IsFree = true;
                    }
                    itf.Value = this.barCodeProp.Value;
                    if (itf.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(itf.ErrorNo);
                    }
                    itf.CalcBarCodeSize();
                    return itf;
                }
                case BarCodeType.CodaBar:
                {
                    // CodaBar and Code39 get no CalcZoom call, so Zoom has no effect on them.
                    CodaBar codaBar = new CodaBar(this.barCodeProp) {
                        Value = this.barCodeProp.Value
                    };
                    if (codaBar.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(codaBar.ErrorNo);
                    }
                    codaBar.CalcBarCodeSize();
                    return codaBar;
                }
                case BarCodeType.Code39:
                {
                    Code39 code39 = new Code39(this.barCodeProp) {
                        Value = this.barCodeProp.Value
                    };
                    if (code39.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(code39.ErrorNo);
                    }
                    code39.CalcBarCodeSize();
                    return code39;
                }
                case BarCodeType.Code128:
                case BarCodeType.GS1:
                case BarCodeType.GS1Fixed:
                {
                    Code128 code128 = new Code128(this.barCodeProp);
                    string str = this.barCodeProp.Value;
                    // GS1 and GS1Fixed get the escape sequence ~FNC1 prefixed unless the value
                    // already starts with '~'. So 12345 becomes ~FNC112345, while ~FNC112345 stays
                    // as it is. Plain Code128 values pass through untouched.
                    if ((this.barCodeProp.Type != BarCodeType.Code128) && (str[0] != '~'))
                    {
                        str = "~FNC1" + str;
                    }
                    code128.Value = str;
                    if (code128.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(code128.ErrorNo);
                    }
                    code128.CalcBarCodeSize();
                    return code128;
                }
                case BarCodeType.CustomerBarCode:
                {
                    // The customer barcode also receives Zoom before its value.
                    CustomerBarCode customerBarCode = new CustomerBarCode(this.barCodeProp);
                    customerBarCode.CalcZoom(this.barCodeProp.Zoom, true);
                    customerBarCode.Value = this.barCodeProp.Value;
                    if (customerBarCode.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(customerBarCode.ErrorNo);
                    }
                    customerBarCode.CalcBarCodeSize();
                    return customerBarCode;
                }
                case BarCodeType.QRCode:
                {
                    QRCode qrCode = new QRCode(this.barCodeProp);
                    // QR takes bytes: the BinaryValue bytes if that was set last, otherwise the
                    // Value text encoded with Encoding.Default. That encoding depends on the
                    // platform and system settings, so the same text can produce different bytes
                    // on different machines.
                    if (this.isBinaryValue)
                    {
                        qrCode.Value = this.barCodeProp.BinaryValue;
                    }
                    else
                    {
                        qrCode.Value = Encoding.Default.GetBytes(this.barCodeProp.Value);
                    }
                    if (qrCode.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(qrCode.ErrorNo);
                    }
                    qrCode.CalcBarCodeSize();
                    return qrCode;
                }
                case BarCodeType.PDF417:
                {
                    PDF417 pdf = new PDF417(this.barCodeProp);
                    // Same byte choice as the QR branch.
                    if (this.isBinaryValue)
                    {
                        pdf.Value = this.barCodeProp.BinaryValue;
                    }
                    else
                    {
                        pdf.Value = Encoding.Default.GetBytes(this.barCodeProp.Value);
                    }
                    if (pdf.ErrorNo != ErrorNo.None)
                    {
                        this.SetError(pdf.ErrorNo);
                    }
                    pdf.CalcBarCodeSize();
                    return pdf;
                }
            }
            return null;
        }

        /// <summary>
        /// Called only for the Pixel unit. JAN, UPC and ITF types report the stored size unchanged,
        /// while the others ask the encoder's own GetScaleSize. A type without a case gives 0 by 0.
        /// </summary>
        private BarCodeSizeD GetScaleSize(BarCodeBase barCode)
        {
            switch (this.barCodeProp.Type)
            {
                case BarCodeType.JAN13:
                case BarCodeType.JAN8:
                    return this.barCodeProp.BarCodeSize;

                case BarCodeType.UPCA:
                    return this.barCodeProp.BarCodeSize;

                case BarCodeType.UPCE:
                    return this.barCodeProp.BarCodeSize;

                case BarCodeType.ITF6:
                case BarCodeType.ITF14:
                case BarCodeType.ITF16:
                case BarCodeType.ITF:
                    return this.barCodeProp.BarCodeSize;

                case BarCodeType.CodaBar:
                    return barCode.GetScaleSize();

                case BarCodeType.Code39:
                    return barCode.GetScaleSize();

                case BarCodeType.Code128:
                case BarCodeType.GS1:
                case BarCodeType.GS1Fixed:
                    return barCode.GetScaleSize();

                case BarCodeType.CustomerBarCode:
                    return barCode.GetScaleSize();

                case BarCodeType.QRCode:
                    return barCode.GetScaleSize();

                case BarCodeType.PDF417:
                    return barCode.GetScaleSize();
            }
            return new BarCodeSizeD(0.0, 0.0);
        }

        /// <summary>
        /// Entry point for callers in the assembly that supply their own Graphics. It builds a
        /// fresh encoder and passes the display flag through, whereas the image, file and print
        /// paths in this class always pass false.
        /// </summary>
        internal void Draw(Graphics g, bool display)
        {
            BarCodeBase barCode = this.CreateBarCode();
            this.Draw(g, barCode, display);
        }

        /// <summary>
        /// Every listed type draws the same way, through the encoder's own Draw; a type without a
        /// case draws nothing.
        /// </summary>
        private void Draw(Graphics g, BarCodeBase barCode, bool display)
        {
            switch (this.barCodeProp.Type)
            {
                case BarCodeType.JAN13:
                case BarCodeType.JAN8:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.UPCA:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.UPCE:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.ITF6:
                case BarCodeType.ITF14:
                case BarCodeType.ITF16:
                case BarCodeType.ITF:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.CodaBar:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.Code39:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.Code128:
                case BarCodeType.GS1:
                case BarCodeType.GS1Fixed:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.CustomerBarCode:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.QRCode:
                    barCode.Draw(g, display);
                    break;

                case BarCodeType.PDF417:
                    barCode.Draw(g, display);
                    break;
            }
        }

        /// <summary>
        /// Raises Error when there is a subscriber; derived classes can override this to see every
        /// reported code.
        /// </summary>
        protected virtual void OnError(BarCodeErrorEventArgs e)
        {
            if (this.Error != null)
            {
                this.Error(this, e);
            }
        }

        /// <summary>
        /// Records every code, None included, so a checked setter that succeeds clears an earlier
        /// error. Error is raised only for codes other than None.
        /// </summary>
        private void SetError(ErrorNo errorNo)
        {
            this.errorNo = errorNo;
            if (errorNo != ErrorNo.None)
            {
                BarCodeErrorEventArgs e = new BarCodeErrorEventArgs(errorNo);
                this.OnError(e);
            }
        }

        /// <summary>
        /// Only a disposing call with the container present releases the container and the shared
        /// settings. barCodeProp becomes null, so the component cannot be used afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
                this.barCodeProp.Dispose();
                this.barCodeProp = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// GetDC with IntPtr.Zero returns the device context of the whole screen, which both
        /// metafile paths use as their reference device; each call must be paired with ReleaseDC.
        /// </summary>
        [DllImport("User32.dll", ExactSpelling=false)]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("User32.dll", ExactSpelling=false)]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// Creates the container that Dispose checks before it releases the shared settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
