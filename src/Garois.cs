/*
 * Represents one element of the 256-element Galois field that RSCode computes in, keeping both its
 * byte form b and its exponent of α, with -1 as the exponent of zero. A shared static table built
 * by Initialize maps exponent + 1 to the byte, so Initialize must run before any element is set by
 * value. Add XORs the bytes and then searches the table for the new exponent. Multi adds exponents
 * modulo 255 and reads the byte back from the table.
 */
namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for Garois.
    /// </summary>
    internal class Garois
    {
        // バイトの値 ( 0 ∽ 255 ) or αの巾乗 ( -1 or 0 ∽ 254 )
        private byte b = 1;
        /// <summary>
        /// b and exponent must always agree, with b == GF256[exponent + 1]; the defaults describe
        /// α^0, which is the byte 1.
        /// </summary>
        private int exponent = 0;
        /// <summary>
        /// Index 0 holds 0 and index e + 1 holds α^e for e from 0 to 254, so every lookup by
        /// exponent adds one.
        /// </summary>
        private static byte[] GF256 = new byte[256];
        //--------------------------------------------------
        // 初期化処理
        //--------------------------------------------------
        public Garois()
        {
            b = 1;
            exponent = 0;
        }
        /// <summary>
        /// With isByte set, the value is cast to byte and keeps only its low 8 bits, so 300 becomes
        /// 44; otherwise it is taken as an exponent and must lie between -1 and 254.
        /// </summary>
        public Garois(int value, bool isByte)
        {
            // value が byte なら Byte
            // value が指数なら Exponent
            if (isByte)
            {
                Byte = (byte)value;
            }
            else
            {
                Exponent = value;
            }
        }
        public static void Initialize()
        {
            	int bb = 1;

            	//  変換表を作る
            	GF256[0] = 0;
            	// Each pass stores the current power and then doubles it, reducing it with 0x11D
            	// whenever bit 8 is set, so bb never reaches 256 when it is stored.
            	for (int exp = 1; exp < 256; exp++)
            	{
            		GF256[exp] = (byte)(bb & 0xFF);
            		// 2倍する これを255回繰り返す
            		bb <<= 1;
                    // 256を超えたら 2進表示で 1 0001 1101 を xor する
                    // （結局 有効桁は256未満になる）
                    if (bb >= 256)
                    {
                        bb ^= 0x11D;
                    }
                }
        }
        //--------------------------------------------------     
        // 代入 =
        //--------------------------------------------------     
        public Garois SetGarois(Garois rhs)
        {
            // Copies both fields so the pair stays consistent, and returns this.
            b = rhs.b;
            exponent = rhs.exponent;
            return this;
        }
        //--------------------------------------------------     
        // 加算 +
        //--------------------------------------------------     
        public void Add(Garois rhs)
        {
            // Adding zero leaves this element unchanged, and adding to zero copies rhs; both cases
            // skip the table search.
            if (rhs.b == 0)
            {
                return;
            }

            if (b == 0)
            {
                b = rhs.b;
                exponent = rhs.exponent;
                return;
            }

            // バイトの加算は、XOR
            b = (byte)(b ^ rhs.b);

            // ２進数表示から、∽ の値を取り出す
            int i;
            // Linear search for the new exponent; a sum of two equal bytes is 0, which matches
            // index 0 and gives exponent -1.
            for (i = 0; i < 256; i++)
            {
                if (b == GF256[i])
                { 
                    break;
                }
            }
            exponent = i - 1;
        }

        //--------------------------------------------------     
        // 乗算 *
        //--------------------------------------------------     
        public void Multi(Garois rhs)
        {
            if (b == 0 || rhs.b == 0)
            {
                b = 0;
                exponent = -1;
                return;
            }

            // Exponents add modulo 255: α^200 times α^100 gives 300 % 255 = 45 and the byte
            // GF256[46].
            exponent = (exponent + rhs.exponent) % 255;
            b = GF256[exponent + 1];
        }
        //--------------------------------------------------     
        // Clear
        //--------------------------------------------------     
        public void Clear()
        {
            // Zero is b = 0 with exponent -1, the state that Add and Multi detect through b.
            b = 0;
            exponent = -1;
        }

        //--------------------------------------------------     
        // プロパティ
        //--------------------------------------------------     
        public byte Byte
        {
            get
            {
                return b;
            }
            set
            {
                b = value;

                // ２進数表示から、∽ の値を取り出す
                int i;
                // Before Initialize the table is all zero, so only the byte 0 is found and any
                // other byte leaves exponent at 255.
                for (i = 0; i < 256; i++)
                {
                    if (b == GF256[i])
                    {
                        break;
                    }
                }
                exponent = i - 1;
            }
        }
        public int Exponent
        {
            get
            {
                return exponent;
            }
            set
            {
                exponent = value;
                // An exponent outside -1..254 indexes past the table and throws
                // IndexOutOfRangeException.
                b = GF256[(exponent + 1)];
            }
        }
    }
}
