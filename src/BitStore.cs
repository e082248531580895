/*
 * Packs bit fields into up to 16 fixed-length byte arrays, one per symbol. Initialize must run
 * first: it allocates the first symbol and starts writing after a reserved header area. Callers
 * write values with SetBit, check FreeBit, and call NewSymbol to pad the current symbol and open
 * the next one. SetEnd pads the last symbol and records its used bytes. In Connect mode it also
 * XORs the source bytes into a check value and writes a 20-bit header into every stored symbol.
 */
namespace JalvoRia.VBReport8.BarCode
{
    internal class BitStore
    {
        public BitStore()
        {
            m_DataArraySize = 0;
        }

        public void Initialize(int DataLength, int Model, bool Connect)
        {
            m_DataLength = DataLength;
            m_Model = Model;
            m_Connect = Connect;

            m_DataArraySize = 0;

            // 最初のシンボルを作る
            m_Data = new byte[DataLength];
            // Resetting the count to zero means a repeated Initialize overwrites earlier symbols
            // from slot 0.
            m_DataArray[m_DataArraySize++] = m_Data;

            // ビット書き込み位置初期化
            //   モード１（GS1-128）の場合 
            //   　FNC1、スタートコード(Code128B)の後から
            //                         ↓ＦＮＣ１    ↓スタート
            //                         ０１０１　００１００１００１
            //   モード０（Code128B）の場合 
            //   　先頭からすぐ
            //                         ↓ｃ            ↓スタート
            //                         ０００１００１００１００１  
            m_BitPosition = m_Model == 1 ? 4 : 0;
            if (Connect)
            {
                // Reserves 20 bits, which is the size of the header SetEnd writes later (4+4+4+8
                // bits).
                m_BitPosition += 20;
            }
        }

        public bool NewSymbol()
        {
            // Returns false without padding or allocating, so the current symbol stays active.
            if (m_DataArraySize == MaxSymbolNum)
            {
                // シンボルが最大数に達した
                return false;
            }

            // 前シンボルのフィラー設定
            SetFiller();

            // 次のシンボルの格納
            m_Data = new byte[m_DataLength];
            m_DataArray[m_DataArraySize++] = m_Data;

            // ビット書き込み位置初期化
            // 先頭に　０１００００　を置く
            m_BitPosition = m_Model == 1 ? 24 : 20;
            // Skips the header area unconditionally, whatever Connect is, so every symbol after
            // the first keeps header space.
            return true;
        }

        public void SetBit(int Value, int Bit)
        {
            int j;
            int BitIndex;
            byte[] BitMask = new byte[] { 0x80, 0x40, 0x20, 0x10, 0x8, 0x4, 0x2, 0x1 };

            // Writes the lowest Bit bits of Value most-significant first. SetBit(5,4) at position
            // 0 sets bit indexes 1 and 3, giving 0101, then advances to 4. Higher bits that do not
            // fit are dropped, and zero bits are left untouched because the method only ORs.
            for (j = Bit - 1; j >= 0 && Value != 0; j--, Value = Value / 2)
            {
                if (Value % 2 != 0)
                {
                    //１にするビット
                    BitIndex = m_BitPosition + j;
                    m_Data[BitIndex / 8] |= BitMask[BitIndex % 8];
                }
            }

            // 書き込み位置から指定ビット位置進ませる
            m_BitPosition += Bit;
        }

        public bool SetEnd(byte[] Source, int SourceLen, byte EscCode, bool ShiftJis)
        {
            int i;
            byte CheckTotal;

            SetFiller();
            // Rounds the bit position up to whole bytes, e.g. 21 bits gives 3 bytes; SetFiller
            // does not move the position.
            m_UsedByte = (m_BitPosition + 7) / 8;

            if (m_Connect)
            {
                CheckTotal = 0;
                for (i = 0; i < SourceLen; i++)
                {
                    if (ShiftJis && Tools._ismbblead(Source[i]) != 0)
                    {
                        CheckTotal ^= Source[i];
                        // Returns false when a lead byte has no following byte, leaving the header
                        // unwritten.
                        if (i + 1 >= Source.Length)
                        {
                            return false;
                        }
                        CheckTotal ^= Source[++i];
                        continue;
                    }

                    if (EscCode != 0 && Source[i] == EscCode)
                    {
                        // An ESC in the last position ends the scan, and the ESC is left out of
                        // the check value.
                        if (i == SourceLen - 1)
                        {
                            // ESCを読んだら読み出し位置＋１する
                            // ESCの次がなければ読まない
                            break;
                        }

                        char c = (char)Source[++i];
                        // ESC[X/Y/Z]は読み出し位置＋６する
                        if (c == 'X' || c == 'Y' || c == 'Z')
                        {
                            // With the loop's i++, the letter and the six bytes after it are
                            // skipped along with the ESC.
                            i += 6;
                            continue;
                        }
                        // ESC[A][B][8][K][N]は、読み出し位置＋１する
                        // SBC1/SBC2/SHIFTも読まない（ESCESCの後、１バイトしか読まない）
                        if (c == 'N' ||
                            c == 'A' ||
                            c == 'B' ||
                            c == '8' ||
                            c == 'K' ||
                            c == '1' ||
                            c == '2' ||
                            c == 'S')
                        {
                            continue;
                        }
                    }

                    // After an ESC followed by any other letter, the ESC is excluded but that
                    // letter is XORed here.
                    CheckTotal ^= Source[i];

                }

                for (i = 0; i < m_DataArraySize; i++)
                {
                    m_Data = m_DataArray[i];
                    // The header overlays the reserved bits, which are still zero, so the OR-based
                    // SetBit writes it correctly.
                    m_BitPosition = m_Model == 1 ? 4 : 0;
                    // FNC1
                    SetBit(3, 4);
                    // インデックス
                    SetBit(i, 4);
                    // シンボル数
                    SetBit(m_DataArraySize - 1, 4);
                    // チェック文字
                    SetBit(CheckTotal, 8);
                }
            }

            return true;
        }

        public int SymbolCount
        {
            get { return m_DataArraySize; }
        }

        public byte[] GetData(int Symbol)
        {
            return m_DataArray[Symbol];
        }

        public int FreeBit
        {
            // Example: a 10-byte symbol at position 24 has 80 - 24 = 56 free bits.
            get { return m_DataLength * 8 - m_BitPosition; }
        }

        public int UsedSize
        {
            get { return m_UsedByte; }
        }

        private void SetFiller()
        {
            int i;

            // 余っているビットに ０１１００１００／０１００１００１ をいれる
            for (i = (m_BitPosition + 11) / 8; i < m_DataLength; )
            {
                m_Data[i++] = 0xEC;
                if (i == m_DataLength)
                {
                    break;
                }
                m_Data[i++] = 0x11;
            }
        }

        #region メンバ変数

        private int m_DataLength;
        private int m_Model;
        private bool m_Connect;

        private int m_DataArraySize;
        private int m_BitPosition;
        private byte[] m_Data;
        private int m_UsedByte;

        // 符号データ格納用
        private byte[][] m_DataArray = new byte[MaxSymbolNum][];

        // === メンバ定数
        private const int MaxSymbolNum = 16;

        #endregion
    }
}
