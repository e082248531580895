/*
 * Computes Reed-Solomon parity bytes over the Garois field. MakeGen builds the generator
 * polynomial's coefficients. EnCode feeds the data bytes through a shift register that divides by
 * that polynomial and writes the remainder after the data. Garois.Initialize must have run first,
 * because every element depends on its table.
 */
namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for RSCode.
    /// </summary>
    internal class RSCode
    {
        public RSCode()
        {
        }
        /// <summary>
        /// code must hold at least n bytes, and n - k must be between 1 and 99: buf[parityNumber -
        /// 1] is read, and MakeGen writes up to gGen[parityNumber] in arrays of 100.
        /// </summary>
        public void EnCode(byte[] code, int n, int k)
        {
            //*********************************************************
            //  リードソロモンで、ECCを作る 
            //  n: 全長、 k: データ長
            //  パリティは code[k] 以降に格納する
            //*********************************************************
            int parityNumber = n - k;

            Garois[] g = new Garois[100];
            Garois[] buf = new Garois[100];
            for (int i = 0; i < 100; i++)
            {
                g[i] = new Garois();
                buf[i] = new Garois();
            }
            //ＧＦ演算でのＧＥＮ生成
            MakeGen(g, parityNumber);

            // new Garois() is the byte 1, not 0, so the register stages must be cleared before
            // encoding starts.
            for (int count = 0; count < parityNumber; count++)
            {
                buf[count].Clear();
            }

            // 符号化処理
            for (int index = 0; index < k; index++)
            {
                // バッファとコードを演算
                Garois Ln = new Garois(code[index], true);
                // The feedback term is the data byte XOR the highest register stage.
                Ln.Add(buf[(parityNumber - 1)]);

                // Walks downward so buf[stage - 1] is read before it is overwritten. term copies Ln
                // because Multi changes its own object, and Ln is needed unchanged for every
                // stage.
                for (int stage = (parityNumber - 1); stage > 0; stage--)
                {
                    Garois term = new Garois();
                    term.SetGarois(Ln);
                    term.Multi(g[stage]);
                    buf[stage].SetGarois(buf[(stage - 1)]);
                    buf[stage].Add(term);
                }
                buf[0].SetGarois(Ln);
                buf[0].Multi(g[0]);
            }
            //   バッファからぱりてぃに入れる
            for (int parity = 0; parity < parityNumber; parity++)
            {
                // The highest stage is written first, so code[k] receives buf[parityNumber - 1]
                // and code[n - 1] receives buf[0].
                code[k + parity] = buf[parityNumber - 1 - parity].Byte;
            }
        }

        //*********************************************************
        //  ジェネレータ
        //*********************************************************
        public void MakeGen(Garois[] gGen, int m)
        {
            // gGen の初期化はコールする側で行う

            // gGen(0) = alpha^0 = 1
            // gGen(1) = alpha^0 = 1
            // newGen = old * (X - alpha^j)
            // = old * X - old * alpha^j
            // (Xは係数、alphaは指数)

            // 必要なのは、m+1桁分
            Garois[] b = new Garois[100];
            for (int t = 0; t < 100; t++)
            {
                b[t] = new Garois();
            }
        
            // Starts from x + 1, with coefficients indexed by power, and each pass multiplies by
            // (x - α^j), where minus equals plus in this field. For m = 2 the result is the bytes
            // 2, 3, 1, the coefficients of x² + 3x + 2, and gGen[m] always ends as 1.
            gGen[0].Exponent = 0;
            gGen[1].Exponent = 0;
            for (int j = 1; j < m; j++)
            {
                // 配列のコピー
                int index = j + 1;
                // Shifting into b multiplies by x. b[0] is then cleared because that product has
                // no constant term, and α^j times the old coefficients is added.
                for (; index > 0; index--)
                {
                    b[index].SetGarois(gGen[index - 1]);
                }
                b[0].Clear();
                for (index = 0; index <= j; index++)
                {
                    Garois g = new Garois(j, false);
                    g.Multi(gGen[index]);
                    b[index].Add(g);
                }

                for (index = 0; index <= j + 1; index++)
                {
                    gGen[index].SetGarois(b[index]);
                }
            }
        } // MakeGen
    }
}
