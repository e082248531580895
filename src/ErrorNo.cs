/*
 * The error numbers that BarCode.ErrorMessage switches on, and the Error event's arguments.
 */
using System;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// エラー番号
    /// </summary>
    public enum ErrorNo
    {
        /// <summary>
        /// None and NoError both have the value 0, so either name tests the same no-error state.
        /// The members after them count up from 1 in declaration order, with Type as 1 and Unit as
        /// 2, so inserting a member renumbers each later one.
        /// </summary>
        None = 0,
        NoError = 0,
        Type, Unit, Zoom, Point, Rotate, DpiX, DpiY, BlackRatio, BarHeight, BarWidth, Element, Quiet,
        BarRatio, CharGap, CharSize, CheckPattern, CodeSet, Value, CheckDigit,
        QRModel, QRVersion, QRLevel, QRConnectAct, QRConnect, QRSourceIsEmpty, QRSourceIsLarge,
        QRConnectPos, QREscSeq, QRECIAssin, QRKanji, QRNumChar, QRAnkChar, QRByteChar, QRKanjiChar,
        QRSymbolOver, QRConnectMode, QRTooManySymbol, QRMask,
        PDFModel, PDFColumn, PDFRow, PDFLevel, PDFAspectRatio, PDFSourceIsEmpty, PDFSourceIsLarge,
        PDFGLIValue, PDFNumChar, PDFTextChar, PDFByteChar, PDFSymbolOver
    }

    /// <summary>
    /// Error イベントのデータ
    /// </summary>
    public class BarCodeErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Set once by the constructor and handed to Error event handlers through the ErrorNo
        /// property.
        /// </summary>
        private readonly ErrorNo errorNo;

        public BarCodeErrorEventArgs(ErrorNo errorNo)
        {
            this.errorNo = errorNo;
        }

        /// <summary>
        /// 発生したエラーの番号
        /// </summary>
        public ErrorNo ErrorNo
        {
            get { return errorNo; }
        }
    }

    /// <summary>
    /// Error イベントを処理するメソッド
    /// </summary>
    public delegate void BarCodeErrorEventHandler(object sender, BarCodeErrorEventArgs e);
}
