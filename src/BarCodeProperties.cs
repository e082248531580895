using System;
using System.Drawing;
using System.Drawing.Text;


namespace JalvoRia.VBReport8.BarCode
{
	/// <summary class="lannoNor.BarCode">
	/// Barcode attribute override
	/// </summary>
	///
	internal class BarCodeProperties
	{
		#region Variable

		private byte[] byteValue;
		/// <summary class="lannoNor.BarCode">
		/// Variable manager
		/// </summary>
		private string stringValue = "1234567890";
		private string internalValue = "1234567890";
		private int zoom = 80;
		private BarCodeType barCodeType;
		private Unit unit;
		private double point;
		private double point2;
		private Rotate rotate;
		private double dpiX = 96.0;
		private double dpiY = 96.0;
		private int blackRatio = 100;
		private double barHeight;
		private double barWidth;
		private bool checkCharMode = true;
		private bool showMessage = true;
		private bool flatHeight;
		private bool showBearer = true;
		private double element;
		private double quiet;
		private double barRatio = 2.0;
		private double charGap;
		private double charSize;
		private char startChar = 'a';
		private char stopChar = 'a';
        private MessageAlign messageAlign = MessageAlign.Center;
		private CheckPattern checkPattern;
		private Codeset codeSet;
		private int blackBarRevision;
		private int whiteBarRevision;
		private QRModel qrModel = QRModel.Model1;
		private QRVersion qrVersion;
		private QRVersion internalQRVersion;
		private QRLevel qrLevel = QRLevel.LevelM;
		private QRMask qrMask;
		private QRConnect qrConnect;
		private int qrSymbolNumber;
		private byte qrEscapeCode;
		private PDFModel pdfModel;
		private int pdfColumn;
		private int pdfRow;
		private int pdfLevel;
		private bool pdfInitialSymbol;
        private double pdfRatio = 7.5;
		private ErrorNo errorNo;
		private BarCodeSizeD barCodeSize;
		private double printPosX;
		private double printPosY;
		private Color barColor = Color.Black;
		private Color backColor = Color.White;
		private SolidBrush brBarColor;
		private SolidBrush brBackColor;
		private Font font;
		private TextRenderingHint textRenderingHint;

		#endregion

		#region Constructor

		/// <summary class="lannoNor.BarCode">
		/// Constructor of this class.
		/// </summary>
		///
		public BarCodeProperties()
		{
			point = zoom / 10.0;
			element = 2.0;
			font = new Font("ＭＳ ゴシック",
				(int)ConvertUnits.ConvertUnit(Unit.Millimeter, Unit.Point, 2.4 * zoom / 100, dpiY));
			brBarColor = new SolidBrush(barColor);
			brBackColor = new SolidBrush(backColor);
		}

		#endregion

		#region Property

		/// <summary class="lannoNor.BarCode">
		/// Barcode text expression (common).
		/// </summary>
		///
		public string Value
		{
			get { return stringValue; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (string.IsNullOrEmpty(value))
				{
					errorNo = ErrorNo.Value;
				}
				else
				{
					stringValue = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Internally used barcode string
		/// </summary>
		///
		public string InternalValue
		{
			get { return internalValue; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (string.IsNullOrEmpty(value))
				{
					errorNo = ErrorNo.Value;
				}
				else
				{
					internalValue = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode binary data (PDF417 data compaction field).
		/// </summary>
		/// <param class="lannoNor.BarCode" name="value">Binary data block</param>
		/// <remarks>
		/// Substitution value of binary data block<br></br>
		/// Binary data escape character 'X' is set to the BarCodeProperties.Value property.
		/// </remarks>
		public byte[] BinaryValue
		{
			get { return byteValue; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value == null) || (value.Length == 0))
				{
					errorNo = ErrorNo.Value;
					return;
				}

				byteValue = new byte[value.Length];
				value.CopyTo(byteValue, 0);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode type (common)
		/// </summary>
		///
		public BarCodeType Type
		{
			get { return barCodeType; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 15))
				{
					errorNo = ErrorNo.Type;
				}
				else
				{
					barCodeType = value;
				}
			}
		}

		public BarCodeType _Type
		{
			get { return barCodeType; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 15))
				{
					errorNo = ErrorNo.Type;
				}
				else
				{
					barCodeType = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Unit of measurement (general)
		/// </summary>
		///
		public Unit Unit
		{
			get { return unit; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 3))
				{
					errorNo = ErrorNo.Unit;
				}
				else
				{
					double dpi = dpiX;
					if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
					{
						dpi = dpiY;
					}	//  if
					if (element != 0)
					{
						Element = ConvertUnits.ConvertUnit(unit, value, Element, dpi);
					}
					if (charGap != 0)
					{
						CharGap = ConvertUnits.ConvertUnit(unit, value, CharGap, dpi);
					}
					if (quiet != 0)
					{
						Quiet = ConvertUnits.ConvertUnit(unit, value, Quiet, dpi);
					}
					if (barWidth != 0)
					{
						BarWidth = ConvertUnits.ConvertUnit(unit, value, BarWidth, dpi);
					}
					dpi = dpiY;
					if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
					{
						dpi = dpiX;
					}	//  if
					if (barHeight != 0)
					{
						BarHeight = ConvertUnits.ConvertUnit(unit, value, BarHeight, dpi);
					}
					if (charSize != 0)
					{
						CharSize = ConvertUnits.ConvertUnit(unit, value, CharSize, dpi);
					}
					unit = value;
				}
			}
		}

		public Unit _Unit
		{
			get { return unit; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 3))
				{
					errorNo = ErrorNo.Unit;
				}
				else
				{
					double dpi = dpiX;
					if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
					{
						dpi = dpiY;
					}	//  if
					if (element != 0)
					{
						Element = ConvertUnits.ConvertUnit(unit, value, Element, dpi);
					}
					if (charGap != 0)
					{
						CharGap = ConvertUnits.ConvertUnit(unit, value, CharGap, dpi);
					}
					if (quiet != 0)
					{
						Quiet = ConvertUnits.ConvertUnit(unit, value, Quiet, dpi);
					}
					if (barWidth != 0)
					{
						BarWidth = ConvertUnits.ConvertUnit(unit, value, BarWidth, dpi);
					}
					dpi = dpiY;
					if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
					{
						dpi = dpiX;
					}	//  if
					if (barHeight != 0)
					{
						BarHeight = ConvertUnits.ConvertUnit(unit, value, BarHeight, dpi);
					}
					if (charSize != 0)
					{
						CharSize = ConvertUnits.ConvertUnit(unit, value, CharSize, dpi);
					}
					unit = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Zoom size (one ten thousandth) (for BarCode component)
		/// </summary>
		///
		public int Zoom
		{
			get { return zoom; }
			set
			{
				zoom = value;
				point = zoom / 10.0;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// BarCode component line width in 1pt units (for BarCode component)
		/// </summary>
		///
		public double Point
		{
			get { return point; }
			set
			{
				point = value;
				zoom = (int)(point * 10.0);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// BarCode component line width in 1pt units
		/// </summary>
		///
		public double Point2
		{
			get { return point2; }
			set
			{
				point2 = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Display direction (common)
		/// </summary>
		///
		public Rotate Rotate
		{
			get { return rotate; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 3))
				{
					errorNo = ErrorNo.Rotate;
				}
				else
				{
					rotate = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Horizontal resolution (for picture PrintDocument) (common)
		/// </summary>
		///
		public double DpiX
		{
			get { return dpiX; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value <= 0) || (value > 32767))
				{
					errorNo = ErrorNo.DpiX;
				}
				else
				{
					if ((rotate == Rotate.Rotate0) || (rotate == Rotate.Rotate180))
					{
						double mmValue = 0;
						if (element != 0)
						{
							mmValue = InternalElement;
							Element = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
						if (charGap != 0)
						{
							mmValue = InternalCharGap;
							CharGap = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
						if (quiet != 0)
						{
							mmValue = InternalQuiet;
							Quiet = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
						if (barWidth != 0)
						{
							mmValue = InternalBarWidth;
							BarWidth = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
					}
					else
					{
						double mmValue = 0;
						if (barHeight != 0)
						{
							mmValue = InternalBarHeight;
							BarHeight = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
						if (charSize != 0)
						{
							mmValue = InternalCharSize;
							CharSize = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
					}
					dpiX = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Vertical resolution (for picture PrintDocument) (common)
		/// </summary>
		///
		public double DpiY
		{
			get { return dpiY; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value <= 0) || (value > 32767))
				{
					errorNo = ErrorNo.DpiY;
				}
				else
				{
					if ((rotate == Rotate.Rotate0) || (rotate == Rotate.Rotate180))
					{
						double mmValue = 0;
						if (barHeight != 0)
						{
							mmValue = InternalBarHeight;
							BarHeight = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
						if (charSize != 0)
						{
							mmValue = InternalCharSize;
							CharSize = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
					}
					else
					{
						double mmValue = 0;
						if (element != 0)
						{
							mmValue = InternalElement;
							Element = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
						if (charGap != 0)
						{
							mmValue = InternalCharGap;
							CharGap = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
						if (quiet != 0)
						{
							mmValue = InternalQuiet;
							Quiet = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
						if (barWidth != 0)
						{
							mmValue = InternalBarWidth;
							BarWidth = ConvertUnits.ConvertUnit(Unit.Millimeter, unit, mmValue, value);
						}
					}
					dpiY = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Darkness (50 to 150%)
		/// </summary>
		/// <remarks>
		/// The slope is adjusted to be asymmetric (the slash for CODABAR).
		/// </remarks>
		public int BlackRatio
		{
			get { return blackRatio; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 50) || (value > 150))
				{
					errorNo = ErrorNo.BlackRatio;
				}
				else
				{
					blackRatio = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode height (common)
		/// </summary>
		///
		public double BarHeight
		{
			get { return barHeight; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 0) || (value > 32767))
				{
					errorNo = ErrorNo.BarHeight;
				}
				else
				{
					barHeight = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode height (internal common property)
		/// </summary>
		///
		internal double InternalBarHeight
		{
			get
			{
				double dpi = dpiY;
				if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
				{
					dpi = dpiX;
				}
				return ConvertUnits.ConvertUnit(unit, Unit.Millimeter, barHeight, dpi);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode width （For reading magnetic stripe card）
		/// </summary>
		///
		public double BarWidth
		{
			get { return barWidth; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 0) || (value > 32767))
				{
					errorNo = ErrorNo.BarWidth;
				}
				else
				{
					barWidth = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode width (internal common properties)
		/// </summary>
		///
		internal double InternalBarWidth
		{
			get
			{
				double dpi = dpiX;
				if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
				{
					dpi = dpiY;
				}
				return ConvertUnits.ConvertUnit(unit, Unit.Millimeter, barWidth, dpi);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode string check mode (common)
		/// </summary>
		///
		public bool CheckCharMode
		{
			get { return checkCharMode; }
			set
			{
				checkCharMode = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Display HRI character (common)
		/// </summary>
		///
		public bool ShowMessage
		{
			get { return showMessage; }
			set
			{
				showMessage = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Placement bias for HRI Characters (common)
		/// </summary>
		///
		public MessageAlign MessageAlign
		{
			get { return messageAlign; }
			set
			{
				messageAlign = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Set the height of the barcode or GS1 DataBar (omit the retaining bars in the GS1 DataBar)
		/// to MIL-STD-1189B specification (common)
		/// </summary>
		///
		public bool FlatHeight
		{
			get { return flatHeight; }
			set
			{
				flatHeight = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Display of Bearer Bearer (common)
		/// </summary>
		///
		public bool ShowBearer
		{
			get { return showBearer; }
			set
			{
				showBearer = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// One element of barcode (common)
		/// </summary>
		///
		public double Element
		{
			get { return element; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value <= 0) || (value > 32767))
				{
					errorNo = ErrorNo.Element;
				}
				else
				{
					element = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// One element of barcode (internal property)
		/// </summary>
		///
		internal double InternalElement
		{
			get
			{
				double dpi = dpiX;
				if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
				{
					dpi = dpiY;
				}
				return ConvertUnits.ConvertUnit(unit, Unit.Millimeter, element, dpi);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Switch size of barcode (common)
		/// </summary>
		///
		public double Quiet
		{
			get { return quiet; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 0) || (value > 32767))
				{
					errorNo = ErrorNo.Quiet;
				}
				else
				{
					quiet = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Switch size of barcode (internal common property)
		/// </summary>
		///
		internal double InternalQuiet
		{
			get
			{
				double dpi = dpiX;
				if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
				{
					dpi = dpiY;
				}
				return ConvertUnits.ConvertUnit(unit, Unit.Millimeter, quiet, dpi);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Bar-space ratio (common to CODABAR, I2 of 5)
		/// </summary>
		/// <remarks>
		/// Specify 2. or 3. as the value (double type).<br></br>
		/// (However, if you do not use ITF barcode with single layout, specify 2. is OK)<br></br>
		/// Due to limitation of CODABAR, it is recommended to keep it to 2 or more even if using CODABAR.
		/// </remarks>
		public double BarRatio
		{
			get { return barRatio; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 2) || (value > 3))
				{
					errorNo = ErrorNo.BarRatio;
				}
				else
				{
					if ((value < 2.2) && (InternalElement < 0.508))
					{
						barRatio = 2.2;
					}
					else
					{
						barRatio = value;
					}
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Distance between characters (for CODE128) (common)
		/// </summary>
		///
		public double CharGap
		{
			get { return charGap; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 0) || (value > 32767))
				{
					errorNo = ErrorNo.CharGap;
				}
				else
				{
					charGap = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Distance between characters (for CODE128) (internal only)
		/// </summary>
		///
		internal double InternalCharGap
		{
			get
			{
				double dpi = dpiX;
				if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
				{
					dpi = dpiY;
				}
				return ConvertUnits.ConvertUnit(unit, Unit.Millimeter, charGap, dpi);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Height of HRI character (common)
		/// </summary>
		///
		public double CharSize
		{
			get { return charSize; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 0) || (value > 32767))
				{
					errorNo = ErrorNo.CharSize;
				}
				else
				{
					charSize = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Height of HRI character (internal common property)
		/// </summary>
		///
		internal double InternalCharSize
		{
			get
			{
				double dpi = dpiY;
				if ((rotate == Rotate.Rotate90) || (rotate == Rotate.Rotate270))
				{
					dpi = dpiX;
				}
				return ConvertUnits.ConvertUnit(unit, Unit.Millimeter, charSize, dpi);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Start character (a, b, c, d, t, n, *, e) (for CODABAR)
		/// </summary>
		///
		public char StartChar
		{
			get { return startChar; }
			set
			{
				startChar = 'a';
				if ((value == 'a') || ((value == 'b') || (value == 'c') ||
					(value == 'd') || (value == 'A') || (value == 'B') ||
					(value == 'C') ||(value == 'D') || (value == 't') ||
					(value == 'n') || (value == '*') || (value == 'e')))
				{
					startChar = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// End character (a, b, c, d, t, n, *, e) (for CODABAR)
		/// </summary>
		///
		public char StopChar
		{
			get { return stopChar; }
			set
			{
				stopChar = 'a';
				if ((value == 'a') || ((value == 'b') || (value == 'c') ||
					(value == 'd') || (value == 'A') || (value == 'B') ||
					((value == 'C') || (value == 'D') || (value == 't') ||
					(value == 'n') || (value == '*') || (value == 'e'))))
				{
					stopChar = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Checksum type (ISPAT, DATALOGIC, PSC, EC-LOCK) (for CODE128)
		/// </summary>
		///
		public CheckPattern CheckPattern
		{
			get { return checkPattern; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 6))
				{
					errorNo = ErrorNo.CheckPattern;
				}
				else
				{
					checkPattern = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Code set (for CODE128)
		/// </summary>
		///
		public Codeset Codeset
		{
			get { return codeSet; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 3))
				{
					errorNo = ErrorNo.CodeSet;
				}
				else
				{
					codeSet = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Optimizing prediction black bar offset amount (PCM barcode)
		/// </summary>
		/// <remarks>
		/// When adjusting the black bar Fallback portion.<br></br>
		/// As a positive value to be black bar is output by failure at the time of reading<br></br>
		/// In the case of the value is negative, as a negative value to egress and black bar to<br></br>
		/// Output so that the white bar direction.<br></br>
		/// Can be specified -10 to 10.
		/// </remarks>
		public int BlackBarRevision
		{
			get { return blackBarRevision; }
			set
			{
				blackBarRevision = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Write optimization prediction white bar offset (PCM barcode)
		/// </summary>
		/// <remarks>
		/// In the case of the value is negative, as a negative value to egress and to be white bar<br></br>
		/// Output so that the white bar direction.
		/// In the case of the value is different from 0, as a positive value to be white bar<br></br>
		/// Output so that the white bar direction only failure (reading).
		/// </remarks>
		/// Can be specified -10 to 10.
		public int WhiteBarRevision
		{
			get { return whiteBarRevision; }
			set
			{
				whiteBarRevision = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Model1 (48 x 48) or Model2 (45 x 45, same Micro QR) (common to QR)
		/// </summary>
		/// <remarks>
		/// When specifying the MicroQR code type
		/// (MicroQR1 to MicroQR4) is given priority over the QRModel and qrVerSion.<br></br>
		/// When specifying the QR code model has a model1 (48 × 48) or model2 (45 × 45).<br></br>
		/// (Same as MicroQR 1)Using the value of the qrVersion at Model type is specified.<br></br>
		/// AutoVersion or 0 must be specified in qrVersion when auto-sizing specified.
		/// </remarks>
		public QRModel QRModel
		{
			get { return qrModel; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 1) || ((int)value > 2))
				{
					errorNo = ErrorNo.QRModel;
				}
				else
				{
					if ((value == QRModel.Model1) && ((int)qrVersion > 14))
					{
						errorNo = ErrorNo.QRModel;
					}
					else
					{
						qrModel = value;
					}
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Version（1 to 40 or AutoVersion or 0 (for auto-size)）(common to QR)
		/// </summary>
		/// <remarks>
		/// When specifying the MicroQR code type
		/// (MicroQR1 to MicroQR4) is given priority over the QRModel and qrVerSion.<br></br>
		/// When specifying 0 for qrVersion, need to autosize.<br></br>
		/// Specify the QRModel Model1 or Model2, AutoVersion or 0 must be specified
		/// to qrVersion when auto-sizing specified.
		/// </remarks>
		public QRVersion QRVersion
		{
			get { return qrVersion; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 40))
				{
					errorNo = ErrorNo.QRVersion;
				}
				else
				{
					if ((qrModel == QRModel.Model1) && ((int)value > 14))
					{
						errorNo = ErrorNo.QRVersion;
					}
					else
					{
						qrVersion = value;
					}
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Version for internal QR
		/// </summary>
		/// <remarks>
		/// When specifying the MicroQR code type
		/// (MicroQR1 to MicroQR4) is given priority over the QRModel and qrVerSion.<br></br>
		/// When specifying 0 for qrVersion, need to autosize.<br></br>
		/// Specify the QRModel Model1 or Model2, AutoVersion or 0 must be specified
		/// to qrVersion when auto-sizing specified.
		/// </remarks>
		public QRVersion InternalQRVersion
		{
			get { return internalQRVersion; }
			set
			{
				internalQRVersion = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// QR code correction level (common to QR)
		/// </summary>
		/// <remarks>
		/// Only either 15% (L), 25% (M), 35% (Q), 30% (H).
		/// </remarks>
		public QRLevel QRLevel
		{
			get { return qrLevel; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 3))
				{
					errorNo = ErrorNo.QRLevel;
				}
				else
				{
					qrLevel = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Mask type (always in auto optimization for MicroQR) (common to QR)
		/// </summary>
		///
		public QRMask QRMask
		{
			get { return qrMask; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 8))
				{
					errorNo = ErrorNo.QRMask;
				}
				else
				{
					qrMask = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Linkage type of structured added code (common to QR)
		/// </summary>
		///
		public QRConnect QRConnect
		{
			get { return qrConnect; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 2))
				{
					errorNo = ErrorNo.QRConnect;
				}
				else
				{
					qrConnect = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Number of CodeMapping structured added codes
		/// </summary>
		/// <remarks>
		/// At the time of CodeMappingType QR.ConnectManual, specifies the size<br></br>
		/// of the QR to be connected.<br></br>
		/// (Value of the generated code [total number each]-1)
		/// </remarks>
		public int QRSymbolNumber
		{
			get { return qrSymbolNumber; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 0) || (value > 15))
				{
					errorNo = ErrorNo.QRSymbolOver;
				}
				else
				{
					qrSymbolNumber = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// The parity byte specified by the user (common to QR)
		/// </summary>
		///
		public byte QREscapeCode
		{
			get { return qrEscapeCode; }
			set
			{
				qrEscapeCode = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Model type (common to PDF417)
		/// </summary>
		///
		public PDFModel PDFModel
		{
			get { return pdfModel; }
			set
			{
				errorNo = ErrorNo.NoError;
				if (((int)value < 0) || ((int)value > 1))
				{
					errorNo = ErrorNo.PDFModel;
				}
				else
				{
					pdfModel = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Number of columns (0 to 30) (common to PDF417)
		/// </summary>
		/// <remarks>
		/// The number of characters per row.<br></br>
		/// It is reflected in both of the encoding characters and width of the start/end codes.<br></br>
		/// As an auto-size, the default is 30.
		/// </remarks>
		public int PDFColumn
		{
			get { return pdfColumn; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 0) || (value > 30))
				{
					errorNo = ErrorNo.PDFColumn;
				}
				else
				{
					pdfColumn = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Number of Lines (3 to 90)(0 is Auto Size.) (common to PDF417)
		/// </summary>
		/// <remarks>
		/// Number of characters per column.<br></br>
		/// As an auto-size, the default is 18.
		/// </remarks>
		public int PDFRow
		{
			get { return pdfRow; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value != 0) && ((value < 3) || (value > 90)))
				{
					errorNo = ErrorNo.PDFRow;
				}
				else
				{
					pdfRow = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Error Correcting Level (0 to 8)(0 is Auto Size.) (common to PDF417)
		/// </summary>
		/// <remarks>
		/// Number of parity codewords. Error correction per codeword is required.<br></br>
		/// 2 times the value of the parity.<br></br>
		/// Maximum correctable is 1 codeword to 512 codewords.
		/// (There is limitation in combination with the column number.)
		/// </remarks>
		public int PDFLevel
		{
			get { return pdfLevel; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 0) || (value > 8))
				{
					errorNo = ErrorNo.PDFLevel;
				}
				else
				{
					pdfLevel = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Whether to enhance the error correction capability from LevelⅥ (common to PDF417)
		/// </summary>
		///
		public bool PDFInitialSymbol
		{
			get { return pdfInitialSymbol; }
			set
			{
				pdfInitialSymbol = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Aspect ratio (1.0 to 10.0) (common to PDF417)
		/// </summary>
		///
		public double PDFRatio
		{
			get { return pdfRatio; }
			set
			{
				errorNo = ErrorNo.NoError;
				if ((value < 1.0) || (value > 10.0))
				{
					errorNo = ErrorNo.PDFAspectRatio;
				}
				else
				{
					pdfRatio = value;
				}
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Process result of barcode generator (common) (results set to this property
		/// after internal processing of barcode generator is completed can be retrieved)
		/// </summary>
		///
		public ErrorNo ErrorNo
		{
			get { return errorNo; }
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode width and height acquisition (coordinates) (common)<br></br>
		/// (Line width and barcode height obtained as a result of barcode generation)
		/// </summary>
		/// <remarks>
		/// About the size of the barcode, use RenderImage or UpdateData.<br></br>
		/// Width uses rectTotal.Width, and height uses rectTotal.Height.
		/// </remarks>
		public BarCodeSizeD BarCodeSize
		{
			get { return barCodeSize; }
			set
			{
               barCodeSize = value; 
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// The X coordinate for drawing the barcode with the Renderimage method.
		/// (Processed as a common includy the printpositiouy property.)
		/// </summary>
		/// <remarks>
		/// To specify this property,before Call the renderimage method,<br></br>
		/// Set the X coordinate (Gdi + unit) to the drawing by the renderImage method.<br></br>
		/// It is only valid until drawed by the renderImage method for the one time.<br></br>
		/// The renderimage method is reset in the 0,0.<br></br>
		/// </remarks>
		public double PrintPositionX
		{
			get { return printPosX; }
			set
			{
				printPosX = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Y coordinate for drawing the barcode with the Renderimage method.
		/// (Processed as a common includy the printpositiouy property.)
		/// </summary>
		/// <remarks>
		/// To specify this property,before Call the renderimage method,<br></br>
		/// Set the Y coordinate (Gdi + unit) to the drawing by the renderImage method.<br></br>
		/// It is only valid until drawed by the renderImage method for the one time.<br></br>
		/// The renderimage method is reset in the 0,0.<br></br>
		/// </remarks>
		public double PrintPositionY
		{
			get { return printPosY; }
			set
			{
				printPosY = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// The Bar Code chartable and less than the color (common to I2)
		/// </summary>
		///
		public Color BarColor
		{
			get { return barColor; }
			set
			{
				barColor = value;
				brBarColor.Dispose();
				brBarColor = new SolidBrush(barColor);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// The Bar Code chartable and less than the color (internal common property)
		/// </summary>
		///
		public SolidBrush BarColorBrush
		{
			get { return brBarColor; }
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode background color (internal common property)
		/// </summary>
		///
		public SolidBrush BackColorBrush
		{
			get { return brBackColor; }
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode background color (common to I2)
		/// </summary>
		///
		public Color BackColor
		{
			get { return backColor; }
			set
			{
				backColor = value;
				brBackColor.Dispose();
				brBackColor = new SolidBrush(backColor);
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode font (common)
		/// </summary>
		///
		public Font Font
		{
			get { return font; }
			set
			{
				if (font != null) { font.Dispose(); }
				font = value;
			}
		}

		/// <summary class="lannoNor.BarCode">
		/// Barcode smoothing (common)
		/// </summary>
		///
		public TextRenderingHint TextRenderingHint
		{
			get { return textRenderingHint; }
			set
			{
				textRenderingHint = value;
			}
		}

		#endregion

		#region Dispose

		/// <summary class="lannoNor.BarCode">
		/// Resource release
		/// </summary>
		///
		public void Dispose()
		{
			byteValue = null;
			if (font != null)
			{
				font.Dispose();
				font = null;
			}
			if (brBarColor != null)
			{
				brBarColor.Dispose();
				brBarColor = null;
			}
			if (brBackColor != null)
			{
				brBackColor.Dispose();
				brBackColor = null;
			}
		}

		#endregion

	}   //  End of class BarCodeProperties.
}   //  End of namespace.
