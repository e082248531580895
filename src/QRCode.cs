/*
 * Encodes QR Code, Model 2 (versions 1-40) and Model 1 (versions 1-14). The data bytes are cut
 * into numeric, alphanumeric, 8-bit byte and Kanji (Shift_JIS) segments, the cut that takes the
 * fewest bits unless escape sequences force a mode, and written through BitStore, which also makes
 * the structured-append headers of connected symbols. RSCode adds the Reed-Solomon parity per
 * block. Model 2 interleaves the blocks and places them in the two-module zigzag with alignment
 * patterns and version information; Model 1 places whole codewords in rectangular slots, has
 * extension patterns and no alignment patterns, and masks its format information differently.
 * The mask is the one with the lowest penalty unless QRMask names one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for QRCode.
    /// </summary>
    internal class QRCode : BarCodeBase
    {
        // モード指示子
        private const int NUMERIC = 1, ALPHANUMERIC = 2, BYTE = 4, FNC1_FIRST = 5, ECI = 7, KANJI = 8, FNC1_SECOND = 9;
        // 自動で区切る部分と分割位置
        private const int AUTO = 0, NEXT_SYMBOL = -1;

        /// <summary>
        /// A character's position in this string is its alphanumeric-mode value, from 0 to 44.
        /// Check and Cut use IndexOf to test whether a byte is allowed. WriteSegment packs a pair
        /// as first * 45 + second in 11 bits, so "AC" gives 10 * 45 + 12 = 462.
        /// </summary>
        private const string alphanumeric = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ $%*+-./:";

        /// <summary>
        /// Model 2: EC codewords per block and number of blocks, by level (L, M, Q, H) and version.
        /// </summary>
        private static int[,] eccPerBlock = new int[,] {
            { 7, 10, 15, 20, 26, 18, 20, 24, 30, 18, 20, 24, 26, 30, 22, 24, 28, 30, 28, 28, 28, 28, 30, 30, 26, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
            { 10, 16, 26, 18, 24, 16, 18, 22, 22, 26, 30, 22, 22, 24, 24, 28, 28, 26, 26, 26, 26, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28 },
            { 13, 22, 18, 26, 18, 24, 18, 22, 20, 24, 28, 26, 24, 20, 30, 24, 28, 28, 26, 30, 28, 30, 30, 30, 30, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
            { 17, 28, 22, 16, 22, 28, 26, 26, 24, 28, 24, 28, 22, 24, 24, 30, 28, 28, 26, 28, 30, 24, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 }
        };
        /// <summary>
        /// Both tables are indexed [level, version - 1], and eccPerBlock * blockCount is the total
        /// parity. For version 1 at L, RawModules() / 8 = 26, and 26 - 7 * 1 leaves 19 data
        /// codewords in DataCodewords.
        /// </summary>
        private static int[,] blockCount = new int[,] {
            { 1, 1, 1, 1, 1, 2, 2, 2, 2, 4, 4, 4, 4, 4, 6, 6, 6, 6, 7, 8, 8, 9, 9, 10, 12, 12, 12, 13, 14, 15, 16, 17, 18, 19, 19, 20, 21, 22, 24, 25 },
            { 1, 1, 1, 2, 2, 4, 4, 4, 5, 5, 5, 8, 9, 9, 10, 10, 11, 13, 14, 16, 17, 17, 18, 20, 21, 23, 25, 26, 28, 29, 31, 33, 35, 37, 38, 40, 43, 45, 47, 49 },
            { 1, 1, 2, 2, 4, 4, 6, 6, 8, 8, 8, 10, 12, 16, 12, 17, 16, 18, 21, 20, 23, 23, 25, 27, 29, 34, 34, 35, 38, 40, 43, 45, 48, 51, 53, 56, 59, 62, 65, 68 },
            { 1, 1, 2, 4, 4, 4, 5, 6, 8, 8, 11, 11, 16, 16, 18, 16, 19, 21, 25, 25, 25, 34, 30, 32, 35, 37, 40, 42, 45, 48, 51, 54, 57, 60, 63, 66, 70, 74, 77, 81 }
        };

        /// <summary>
        /// Model 1: blocks, data and EC codewords per block, by version and level (L, M, Q, H).
        /// </summary>
        private static int[,,] model1Blocks = new int[,,] {
            { { 1, 19, 7 }, { 1, 16, 10 }, { 1, 13, 13 }, { 1, 9, 17 } },
            { { 1, 36, 10 }, { 1, 30, 16 }, { 1, 24, 22 }, { 1, 16, 30 } },
            { { 1, 57, 15 }, { 1, 44, 28 }, { 1, 36, 36 }, { 1, 24, 48 } },
            { { 1, 80, 20 }, { 1, 60, 40 }, { 1, 50, 50 }, { 1, 34, 66 } },
            { { 1, 108, 26 }, { 1, 82, 52 }, { 1, 68, 66 }, { 2, 23, 44 } },
            { { 1, 136, 34 }, { 2, 53, 32 }, { 2, 43, 42 }, { 2, 29, 56 } },
            { { 1, 170, 42 }, { 2, 66, 40 }, { 2, 54, 52 }, { 3, 24, 46 } },
            { { 2, 104, 24 }, { 2, 80, 48 }, { 2, 64, 64 }, { 3, 29, 56 } },
            { { 2, 123, 30 }, { 2, 93, 60 }, { 3, 52, 50 }, { 3, 34, 68 } },
            { { 2, 145, 34 }, { 2, 111, 68 }, { 3, 61, 58 }, { 4, 31, 58 } },
            { { 2, 168, 40 }, { 4, 64, 40 }, { 4, 52, 52 }, { 5, 29, 54 } },
            { { 2, 192, 46 }, { 4, 73, 46 }, { 4, 61, 58 }, { 5, 33, 62 } },
            { { 3, 144, 36 }, { 4, 83, 52 }, { 4, 69, 66 }, { 6, 32, 58 } },
            { { 3, 163, 40 }, { 4, 92, 60 }, { 5, 62, 60 }, { 6, 35, 66 } }
        };

        /// <summary>
        /// One part of the data: a mode with its bytes (AUTO: not cut yet), an ECI number, an
        /// FNC1 application indicator, or NEXT_SYMBOL.
        /// </summary>
        private class Segment
        {
            /// <summary>
            /// Holds a mode indicator that is written as the 4-bit header, or AUTO (0), or
            /// NEXT_SYMBOL (-1). AUTO and NEXT_SYMBOL are never written as bits.
            /// </summary>
            public int Mode;
            /// <summary>
            /// The raw bytes of the part. In KANJI mode each character is a Shift_JIS pair, so the
            /// list length is twice Count.
            /// </summary>
            public List<byte> Data = new List<byte>();
            /// <summary>
            /// For ECI this is the assignment number. For FNC1_SECOND it is the application
            /// indicator byte, plus 100 for a letter.
            /// </summary>
            public int Number;

            public Segment(int mode)
            {
                // Segments made by Parse may start as AUTO and keep an empty Data. Segments()
                // later drops empty data segments, because its splitting loop never runs for them.
                Mode = mode;
            }

            /// <summary>
            /// Whether the segment carries characters in a mode.
            /// </summary>
            public bool IsData
            {
                // AUTO, ECI, FNC1 and NEXT_SYMBOL segments are not data. Segments() passes them
                // through unsplit, and Write adds no data bits for them.
                get { return Mode == NUMERIC || Mode == ALPHANUMERIC || Mode == BYTE || Mode == KANJI; }
            }

            /// <summary>
            /// Characters in the segment (Kanji: byte pairs).
            /// </summary>
            public int Count
            {
                // Check has already required whole pairs, so the division by two loses nothing in
                // a checked Kanji segment.
                get { return Mode == KANJI ? Data.Count / 2 : Data.Count; }
            }
        }

        /// <summary>
        /// Comes from the QRModel enum as 1 or 2. Chooses between the model1Blocks table and the
        /// eccPerBlock/blockCount tables, and between extension patterns and alignment patterns.
        /// </summary>
        private int model;
        /// <summary>
        /// The Encode loop sets this per attempt. CountBits, DataCodewords, RawModules,
        /// AlignmentPositions and Model1Slots all read it, so it must be set before any of them is
        /// called.
        /// </summary>
        private int version;
        /// <summary>
        /// Index 0 to 3 for L, M, Q, H into the codeword tables. DrawFormat maps it to the 2-bit
        /// format code through { 1, 0, 3, 2 }.
        /// </summary>
        private int level;
        /// <summary>
        /// Side length in modules: 21 for version 1 and 177 for version 40. Encode sets it only
        /// after the version is fixed, and every matrix method relies on it.
        /// </summary>
        private int size;
        /// <summary>
        /// データが Shift_JIS か (漢字モードを自動で選べるのは Shift_JIS だけ)
        /// </summary>
        private bool shiftJis;
        /// <summary>
        /// FNC1 のデータか (英数字モードの % は %% と書く)
        /// </summary>
        private bool fnc1;
        /// <summary>
        /// 描くシンボルのモジュール (true が暗)
        /// </summary>
        private bool[,] modules;

        public QRCode(BarCodeProperties barCodeProp)
            : base(barCodeProp)
        {
        }

        /// <summary>
        /// Sets the data bytes and makes the symbol numbered QRSymbolNumber.
        /// </summary>
        public byte[] Value
        {
            set
            {
                // Reset first, so that a call that returns early through the catch still leaves a
                // fresh error state.
                errorNo = ErrorNo.NoError;
                try
                {
                    // Any exception thrown while encoding is reported only as ErrorNo.Value. The
                    // cause is lost.
                    errorNo = Encode(value);
                }
                catch
                {
                    errorNo = ErrorNo.Value;
                }
                // The text is stored even when encoding failed, using the system default code
                // page.
                if (value != null && value.Length > 0)
                    barCodeProp.InternalValue = Encoding.Default.GetString(value);
            }
        }

        private ErrorNo Encode(byte[] value)
        {
            // Settings are read again on every call, so a change to model, level or connection
            // takes effect at the next assignment of Value.
            model = (int)barCodeProp.QRModel;
            level = (int)barCodeProp.QRLevel;
            QRConnect connect = barCodeProp.QRConnect;
            if (value == null || value.Length == 0)
                return ErrorNo.QRSourceIsEmpty;
            // Connected symbols need a fixed version. With VersionAuto the search would pick a
            // size per attempt and the symbol split would change with it.
            if (connect != QRConnect.NotConnect && barCodeProp.QRVersion == QRVersion.VersionAuto)
                return ErrorNo.QRConnectAct;
            List<Segment> parts = new List<Segment>();
            // Parse runs before shiftJis and fnc1 are set. Its own Check calls do not depend on
            // either field, but Segments and Cut below do.
            ErrorNo parsed = Parse(value, parts);
            if (parsed != ErrorNo.NoError)
                return parsed;
            shiftJis = IsShiftJis(value);
            fnc1 = parts.Exists(part => part.Mode == FNC1_FIRST || part.Mode == FNC1_SECOND);
            // Input made only of escape sequences, such as a lone mode switch, leaves every part
            // without bytes. That counts as empty.
            bool empty = true;
            foreach (Segment part in parts)
                if (part.Data.Count > 0) empty = false;
            if (empty)
                return ErrorNo.QRSourceIsEmpty;

            int maxVersion = model == 1 ? 14 : 40;
            int first = (int)barCodeProp.QRVersion, last = first;
            // A version value of 0 means automatic: every version from 1 to the model's maximum
            // (14 or 40) is tried in order.
            if (first == 0)
            {
                first = 1;
                last = maxVersion;
            }
            BitStore store = null;
            ErrorNo result = ErrorNo.QRSourceIsLarge;
            // Segments are cut again for each version. CountBits grows at versions 10 and 27,
            // which changes both the best cut and the longest segment allowed.
            for (version = first; version <= last; version++)
            {
                List<Segment> segments = Segments(parts);
                store = new BitStore();
                store.Initialize(DataCodewords(), model, connect != QRConnect.NotConnect);
                result = Write(store, segments, connect);
                // Only QRSourceIsLarge moves on to a larger version. Any other error, or success,
                // ends the search. If the last version also fails, that error is returned.
                if (result != ErrorNo.QRSourceIsLarge)
                    break;
            }
            if (result != ErrorNo.NoError)
                return result;
            barCodeProp.InternalQRVersion = (QRVersion)version;
            // A false result from SetEnd is reported as a Kanji error.
            if (!store.SetEnd(value, value.Length, barCodeProp.QREscapeCode, shiftJis))
                return ErrorNo.QRKanji;
            // QRSymbolNumber is zero-based. It must name one of the symbols that Write produced.
            if (barCodeProp.QRSymbolNumber >= store.SymbolCount)
                return ErrorNo.QRSymbolOver;

            // Called before Codewords, which does the Reed-Solomon encoding through RSCode.
            Garois.Initialize();
            // 17 + 4 * version, so version 7 gives 45.
            size = 17 + 4 * version;
            MakeMatrix(Codewords(store.GetData(barCodeProp.QRSymbolNumber)));
            // A non-zero patternSize is what CalcBarCodeSize uses to tell that a symbol exists.
            patternSize = size;
            return ErrorNo.NoError;
        }

        #region データの解析

        /// <summary>
        /// Splits the bytes at the escape sequences (when QREscapeCode is not 0) into forced-mode
        /// and AUTO parts, ECI, FNC1 and symbol breaks.
        /// </summary>
        private ErrorNo Parse(byte[] value, List<Segment> parts)
        {
            // An escape code of 0 turns all escape handling off. Every byte, including 0, is then
            // data.
            byte esc = barCodeProp.QREscapeCode;
            // Bytes before the first escape sequence go into this AUTO part, which Cut later
            // splits by cost.
            Segment current = new Segment(AUTO);
            parts.Add(current);
            for (int i = 0; i < value.Length; i++)
            {
                byte b = value[i];
                if (esc == 0 || b != esc)
                {
                    current.Data.Add(b);
                    continue;
                }
                // An escape code as the very last byte has nothing to select, so it is dropped.
                if (i == value.Length - 1)
                    break;          // 最後の ESC は無視する
                char c = (char)value[++i];
                // -2 is a sentinel for "not a mode letter", because AUTO (0) and NEXT_SYMBOL (-1)
                // are already valid Mode values.
                int mode = -2;
                switch (c)
                {
                    case 'N': mode = NUMERIC; break;
                    case 'A': mode = ALPHANUMERIC; break;
                    case 'B':
                    case '8': mode = BYTE; break;
                    case 'K': mode = KANJI; break;
                }
                // A mode letter starts a new part. Every following byte up to the next escape is
                // forced into that mode and checked against it later.
                if (mode != -2)
                {
                    current = new Segment(mode);
                    parts.Add(current);
                    continue;
                }
                // A doubled escape code writes one literal escape byte into the current part.
                if (c == (char)esc)
                {
                    current.Data.Add(esc);
                    continue;
                }
                Segment control;
                switch (c)
                {
                    case 'X':
                    case 'Y':
                    case 'Z':
                        // X, Y and Z are handled the same way: the number is read from the bytes
                        // after the letter. A negative result, or any ECI in Model 1, is an error.
                        int number = EscapeNumber(value, i + 1);
                        if (number < 0 || model == 1)
                            return ErrorNo.QRECIAssin;
                        // Moves past the six bytes that follow the letter, so they are not taken
                        // as data.
                        i += 6;
                        control = new Segment(ECI) { Number = number };
                        break;
                    case '1':
                        control = new Segment(FNC1_FIRST);
                        break;
                    case '2':
                        if (i + 1 >= value.Length)
                            return ErrorNo.QREscSeq;
                        byte indicator = value[++i];
                        // A letter indicator is stored as its byte value plus 100, so 'a' (97)
                        // becomes 197. Any other byte is stored unchanged. The byte after "2" is
                        // always consumed.
                        control = new Segment(FNC1_SECOND) { Number = char.IsLetter((char)indicator) ? indicator + 100 : indicator };
                        break;
                    case 'S':
                        // A manual symbol break is allowed only in ConnectManual mode. In the
                        // other modes Write decides where symbols split.
                        if (barCodeProp.QRConnect != QRConnect.ConnectManual)
                            return ErrorNo.QRConnectMode;
                        control = new Segment(NEXT_SYMBOL);
                        break;
                    default:
                        return ErrorNo.QREscSeq;
                }
                parts.Add(control);
                // 分割の後も同じモードを続ける
                current = new Segment(current.Mode);
                parts.Add(current);
            }
            // Forced modes are validated only after the whole input is split, so the first invalid
            // part in order decides the error.
            foreach (Segment part in parts)
            {
                ErrorNo error = Check(part);
                if (error != ErrorNo.NoError)
                    return error;
            }
            return ErrorNo.NoError;
        }

        /// <summary>
        /// A forced mode must be able to take every byte of its part.
        /// </summary>
        private static ErrorNo Check(Segment part)
        {
            for (int i = 0; i < part.Data.Count; i++)
            {
                byte b = part.Data[i];
                // Numeric mode accepts only digits. One letter in a part forced with N fails the
                // whole encode.
                if (part.Mode == NUMERIC && Tools.isdigit(b) == 0)
                    return ErrorNo.QRNumChar;
                if (part.Mode == ALPHANUMERIC && alphanumeric.IndexOf((char)b) < 0)
                    return ErrorNo.QRAnkChar;
                if (part.Mode == KANJI)
                {
                    // A Kanji part must be made entirely of valid pairs. An odd trailing byte
                    // fails, because IsKanji needs i + 1.
                    if (!IsKanji(part.Data, i))
                        return ErrorNo.QRKanjiChar;
                    // Skips the trailing byte of the pair that was just checked.
                    i++;
                }
            }
            return ErrorNo.NoError;
        }

        /// <summary>
        /// Whether the data may be Shift_JIS: it is not when it reads as UTF-8 with no invalid
        /// sequence and holds a multi-byte character.
        /// </summary>
        private static bool IsShiftJis(byte[] value)
        {
            try
            {
                // Strict UTF-8 decoding throws on invalid sequences, and that is treated as
                // Shift_JIS. Valid input returns true only when every byte is its own character.
                // Pure ASCII stays true, while "é" as C3 A9 gives 1 character for 2 bytes and
                // returns false.
                return new UTF8Encoding(false, true).GetCharCount(value) == value.Length;
            }
            catch (ArgumentException)
            {
                return true;
            }
        }

        /// <summary>
        /// Whether the bytes at i are a Shift_JIS character that Kanji mode takes.
        /// </summary>
        private static bool IsKanji(List<byte> data, int i)
        {
            // The lead and trail byte tests come first. This also rejects a lead byte at the end
            // of the data.
            if (i + 1 >= data.Count || Tools._ismbblead(data[i]) == 0 || Tools._ismbbtrail(data[i + 1]) == 0)
                return false;
            int c = data[i] << 8 | data[i + 1];
            // Only the two Shift_JIS ranges that Kanji mode can hold are accepted. WriteSegment
            // relies on this when it subtracts 0x8140 or 0xC140.
            return (c >= 0x8140 && c <= 0x9FFC) || (c >= 0xE040 && c <= 0xEBBF);
        }

        /// <summary>
        /// Character count bits of a mode in the current version.
        /// </summary>
        private int CountBits(int mode)
        {
            // Version groups 1-9, 10-26 and 27-40 share count widths. Model 1 uses the same
            // widths.
            int group = version <= 9 ? 0 : version <= 26 ? 1 : 2;
            switch (mode)
            {
                case NUMERIC: return new int[] { 10, 12, 14 }[group];
                case ALPHANUMERIC: return new int[] { 9, 11, 13 }[group];
                case BYTE: return new int[] { 8, 16, 16 }[group];
                // The default case serves KANJI. Callers pass only data modes here.
                default: return new int[] { 8, 10, 12 }[group];
            }
        }

        /// <summary>
        /// Bits that count characters of a mode take, without the header.
        /// </summary>
        private static int DataBits(int mode, int count)
        {
            switch (mode)
            {
                // Three digits take 10 bits, with a tail of 4 bits for one digit and 7 bits for
                // two. So 8 digits take 2 * 10 + 7 = 27 bits.
                case NUMERIC: return count / 3 * 10 + new int[] { 0, 4, 7 }[count % 3];
                // Five alphanumeric characters take 2 * 11 + 6 = 28 bits.
                case ALPHANUMERIC: return count / 2 * 11 + count % 2 * 6;
                case BYTE: return count * 8;
                default: return count * 13;
            }
        }

        /// <summary>
        /// Cuts the AUTO parts into the segments that take the fewest bits in this version and
        /// splits segments longer than their character count allows.
        /// </summary>
        private List<Segment> Segments(List<Segment> parts)
        {
            List<Segment> result = new List<Segment>();
            foreach (Segment part in parts)
            {
                // Only AUTO parts are cut by cost. Forced and control parts keep their mode as
                // given.
                List<Segment> cut = part.Mode == AUTO ? Cut(part.Data) : new List<Segment> { part };
                foreach (Segment segment in cut)
                {
                    if (!segment.IsData)
                    {
                        result.Add(segment);
                        continue;
                    }
                    // FNC1 の英数字モードでは % を %% と書く
                    List<byte> data = segment.Data;
                    if (fnc1 && segment.Mode == ALPHANUMERIC)
                        data = new List<byte>(Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(data.ToArray()).Replace("%", "%%")));
                    // The largest count the count field can hold, in bytes. Byte mode at version 5
                    // gives 255. Kanji at version 1 gives 255 characters, which is 510 bytes.
                    int max = ((1 << CountBits(segment.Mode)) - 1) * (segment.Mode == KANJI ? 2 : 1);
                    // A longer segment becomes several pieces in the same mode, each with its own
                    // header. An empty segment produces no piece and disappears.
                    for (int start = 0; start < data.Count; start += max)
                    {
                        Segment piece = new Segment(segment.Mode);
                        piece.Data.AddRange(data.GetRange(start, Math.Min(max, data.Count - start)));
                        result.Add(piece);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The cut of the bytes into modes with the fewest bits (costs counted in sixths of a bit).
        /// Kanji mode only for Shift_JIS data; a % under FNC1 is two alphanumeric characters.
        /// </summary>
        private List<Segment> Cut(List<byte> data)
        {
            int[] modes = { NUMERIC, ALPHANUMERIC, BYTE, KANJI };
            // Per-character cost in sixths of a bit: 10/3 bits a digit, 5.5 bits an alphanumeric,
            // 8 bits a byte and 13 bits a Kanji. The sixths keep these values whole.
            int[] charCost = { 20, 33, 48, 78 };
            int n = data.Count;
            // cost[i, m]: 先頭から i バイトを、最後のセグメントをモード m で書くビット数
            int[,] cost = new int[n + 1, 4];
            // from[i, m] is the mode of the segment before position i when a segment starts there.
            // Otherwise it is m itself. The trace-back follows it.
            int[,] from = new int[n + 1, 4];
            // fresh[i, m] is true when the character that ends at i opened a new segment in mode
            // m.
            bool[,] fresh = new bool[n + 1, 4];
            for (int i = 0; i <= n; i++)
                for (int m = 0; m < 4; m++)
                    cost[i, m] = int.MaxValue;
            for (int i = 0; i < n; i++)
            {
                // best is the cheapest mode to end at i. A new segment starting at i always
                // follows that cheapest state.
                int best = 0;
                for (int m = 1; m < 4; m++)
                    if (cost[i, m] < cost[i, best]) best = m;
                // Position 0 has no earlier segment, so a segment starting there pays only its own
                // header.
                int startCost = i == 0 ? 0 : cost[i, best];
                // A position that cannot be reached starts nothing.
                if (startCost == int.MaxValue) continue;
                for (int m = 0; m < 4; m++)
                {
                    int length = modes[m] == KANJI ? 2 : 1;
                    if (modes[m] == NUMERIC && Tools.isdigit(data[i]) == 0) continue;
                    if (modes[m] == ALPHANUMERIC && alphanumeric.IndexOf((char)data[i]) < 0) continue;
                    if (modes[m] == KANJI && (!shiftJis || !IsKanji(data, i))) continue;
                    // Under FNC1 a % is written as %%, so in alphanumeric mode it costs two
                    // characters.
                    int each = charCost[m] * (fnc1 && modes[m] == ALPHANUMERIC && data[i] == '%' ? 2 : 1);
                    int go = cost[i, m] == int.MaxValue ? int.MaxValue : cost[i, m] + each;
                    // Starting a new segment adds a 4-bit mode header, the count bits and the
                    // first character. For "123" numeric costs 84 + 60 = 144 sixths, which is 24
                    // bits, against 216 for bytes, so numeric wins.
                    int start = startCost + (4 + CountBits(modes[m])) * 6 + each;
                    int c = Math.Min(go, start);
                    if (c < cost[i + length, m])
                    {
                        cost[i + length, m] = c;
                        // On a tie go is not greater than start, so the segment is extended rather
                        // than split.
                        fresh[i + length, m] = go > start;
                        from[i + length, m] = go > start ? best : m;
                    }
                }
            }
            List<Segment> result = new List<Segment>();
            int mode = 0;
            // The final mode is the cheapest state that covers all n bytes. With no bytes the loop
            // below does nothing and the result is empty.
            for (int m = 1; m < 4; m++)
                if (cost[n, m] < cost[n, mode]) mode = m;
            Segment segment = null;
            for (int i = n; i > 0; )
            {
                int length = modes[mode] == KANJI ? 2 : 1;
                if (segment == null)
                {
                    segment = new Segment(modes[mode]);
                    result.Insert(0, segment);
                }
                // Trace back from the end, adding one character (two bytes for Kanji) to the front
                // of the segment being built.
                segment.Data.InsertRange(0, data.GetRange(i - length, length));
                // Once the opening character of a segment is placed, the next step back opens a
                // new segment in the mode that from records.
                if (fresh[i, mode]) segment = null;
                int previous = from[i, mode];
                i -= length;
                mode = previous;
            }
            return result;
        }

        #endregion

        #region ビット列

        /// <summary>
        /// Writes the segments; a segment that does not fit goes on in a new symbol (ConnectAuto)
        /// or fails.
        /// </summary>
        private ErrorNo Write(BitStore store, List<Segment> segments, QRConnect connect)
        {
            foreach (Segment segment in segments)
            {
                // A manual break always starts a new symbol. A false result, meaning no symbol can
                // be added, is reported as too many symbols.
                if (segment.Mode == NEXT_SYMBOL)
                {
                    if (!store.NewSymbol()) return ErrorNo.QRTooManySymbol;
                    continue;
                }
                int header = HeaderBits(segment);
                bool data = segment.IsData;
                int count = segment.Count;
                int done = 0;
                while (true)
                {
                    int left = count - done;
                    int fits = left;
                    while (fits > 0 && header + (data ? DataBits(segment.Mode, fits) : 0) > store.FreeBit) fits--;
                    // UTF-8 の文字はシンボルの間で分けない
                    while (fits > 0 && fits < left && segment.Mode == BYTE && !shiftJis && (segment.Data[done + fits] & 0xC0) == 0x80) fits--;
                    bool room = header + (data ? DataBits(segment.Mode, fits) : 0) <= store.FreeBit;
                    // The whole rest is always written when it fits. A partial piece is written
                    // only with ConnectAuto, and never an empty one.
                    if (room && (fits == left || (fits > 0 && connect == QRConnect.ConnectAuto)))
                    {
                        WriteSegment(store, segment, done, fits);
                        done += fits;
                        // Control segments have a count of 0, so they end here after one write of
                        // their header.
                        if (done == count) break;
                    }
                    else if (connect == QRConnect.ConnectManual)
                    {
                        // With manual breaks the data must fit exactly as the user split it. An
                        // overflow is a position error and is never moved into a new symbol.
                        return ErrorNo.QRConnectPos;
                    }
                    else if (connect == QRConnect.NotConnect)
                    {
                        // Without connection this error makes Encode try the next version.
                        return ErrorNo.QRSourceIsLarge;
                    }
                    // Reached with ConnectAuto, either after a partial write or when not even the
                    // header fits. The rest continues in a new symbol.
                    if (!store.NewSymbol()) return ErrorNo.QRTooManySymbol;
                }
            }
            return ErrorNo.NoError;
        }

        private int HeaderBits(Segment segment)
        {
            switch (segment.Mode)
            {
                // ECI takes 8, 16 or 24 bits depending on the size of the number. This must match
                // the branches in WriteSegment.
                case ECI: return 4 + (segment.Number < 128 ? 8 : segment.Number < 16384 ? 16 : 24);
                case FNC1_FIRST: return 4;
                // 4 mode bits plus the 8-bit application indicator.
                case FNC1_SECOND: return 12;
                default: return 4 + CountBits(segment.Mode);
            }
        }

        /// <summary>
        /// Writes count characters of the segment from character start.
        /// </summary>
        private void WriteSegment(BitStore store, Segment segment, int start, int count)
        {
            // The mode value itself is the 4-bit indicator, for control modes (5, 7, 9) as well.
            store.SetBit(segment.Mode, 4);
            switch (segment.Mode)
            {
                case ECI:
                    if (segment.Number < 128) store.SetBit(segment.Number, 8);
                    else if (segment.Number < 16384) store.SetBit(0x8000 | segment.Number, 16);
                    else store.SetBit(0xC00000 | segment.Number, 24);
                    return;
                case FNC1_FIRST:
                    return;
                case FNC1_SECOND:
                    store.SetBit(segment.Number, 8);
                    return;
            }
            // start and count are in characters, so one segment can be written in several pieces
            // across symbols.
            store.SetBit(count, CountBits(segment.Mode));
            List<byte> d = segment.Data;
            switch (segment.Mode)
            {
                case NUMERIC:
                    for (int i = start; i < start + count; i += 3)
                    {
                        int n = Math.Min(3, start + count - i), v = 0;
                        for (int j = 0; j < n; j++) v = v * 10 + d[i + j] - '0';
                        // Groups of three digits. "12345" gives 123 in 10 bits, then 45 in 7 bits.
                        store.SetBit(v, new int[] { 0, 4, 7, 10 }[n]);
                    }
                    break;
                case ALPHANUMERIC:
                    for (int i = start; i < start + count; i += 2)
                    {
                        if (i + 1 < start + count)
                            store.SetBit(alphanumeric.IndexOf((char)d[i]) * 45 + alphanumeric.IndexOf((char)d[i + 1]), 11);
                        else
                            store.SetBit(alphanumeric.IndexOf((char)d[i]), 6);
                    }
                    break;
                case BYTE:
                    for (int i = start; i < start + count; i++) store.SetBit(d[i], 8);
                    break;
                default:
                    for (int i = start; i < start + count; i++)
                    {
                        // Kanji indices are in characters, so byte i * 2 is the lead byte and i *
                        // 2 + 1 the trail byte.
                        int c = d[i * 2] << 8 | d[i * 2 + 1];
                        c -= c <= 0x9FFC ? 0x8140 : 0xC140;
                        // For 0x935F: minus 0x8140 is 0x121F, and 0x12 * 0xC0 + 0x1F = 3487 is
                        // written in 13 bits.
                        store.SetBit((c >> 8) * 0xC0 + (c & 0xFF), 13);
                    }
                    break;
            }
        }

        #endregion

        #region 誤り訂正

        /// <summary>
        /// Capacity in data codewords for the current version and level. It sets the size of the
        /// BitStore in Encode.
        /// </summary>
        private int DataCodewords()
        {
            if (model == 1)
                return model1Blocks[version - 1, level, 0] * model1Blocks[version - 1, level, 1];
            return RawModules() / 8 - eccPerBlock[level, version - 1] * blockCount[level, version - 1];
        }

        /// <summary>
        /// Modules that carry codewords in a Model 2 symbol.
        /// </summary>
        private int RawModules()
        {
            // All modules minus the finder patterns, separators, timing patterns, format area and
            // dark module. Version 2 gives 384 - 25 = 359 modules, which is 44 codewords with 7
            // remainder bits.
            int result = (16 * version + 128) * version + 64;
            if (version >= 2)
            {
                int align = version / 7 + 2;
                // Removes the alignment patterns and their overlap with the timing patterns.
                result -= (25 * align - 10) * align - 55;
                // From version 7 on, the two 18-module version-information blocks are removed as
                // well.
                if (version >= 7) result -= 36;
            }
            return result;
        }

        /// <summary>
        /// The codewords in placement order: Model 2 interleaves data and parity of its blocks;
        /// Model 1 puts all data, then each block's parity, then remainder codewords of 0.
        /// </summary>
        private byte[] Codewords(byte[] data)
        {
            int blocks, ecc, total;
            if (model == 1)
            {
                blocks = model1Blocks[version - 1, level, 0];
                ecc = model1Blocks[version - 1, level, 2];
                // In Model 1 the slot count can be more than the block codewords. The gap is
                // filled with zero codewords at the end.
                total = Model1Slots().Count;
            }
            else
            {
                blocks = blockCount[level, version - 1];
                ecc = eccPerBlock[level, version - 1];
                total = RawModules() / 8;
            }
            int usable = model == 1 ? blocks * (model1Blocks[version - 1, level, 1] + ecc) : total;
            // Model 2 versions may mix block lengths. For version 5 at Q: 134 codewords in 4
            // blocks gives 2 short blocks of 33 and 2 of 34, holding 15, 15, 16 and 16 data
            // codewords. A Model 1 total divides evenly, so every block counts as short.
            int shortBlocks = blocks - usable % blocks;
            int shortLength = usable / blocks;
            byte[][] code = new byte[blocks][];
            RSCode rs = new RSCode();
            for (int b = 0, k = 0; b < blocks; b++)
            {
                // The data is consumed in block order, with the short blocks first.
                int dataLength = shortLength - ecc + (b < shortBlocks ? 0 : 1);
                code[b] = new byte[dataLength + ecc];
                Array.Copy(data, k, code[b], 0, dataLength);
                k += dataLength;
                // The parity is read back below from the last ecc bytes of each block.
                rs.EnCode(code[b], dataLength + ecc, dataLength);
            }
            List<byte> result = new List<byte>();
            if (model == 1)
            {
                // インターリーブしない
                result.AddRange(data);
                for (int b = 0; b < blocks; b++)
                    for (int i = 0; i < ecc; i++) result.Add(code[b][code[b].Length - ecc + i]);
            }
            else
            {
                // 列ごとに並べる (短いブロックはデータの最後の列がない)
                for (int i = 0; i <= shortLength - ecc; i++)
                    for (int b = 0; b < blocks; b++)
                        if (i < code[b].Length - ecc) result.Add(code[b][i]);
                for (int i = 0; i < ecc; i++)
                    for (int b = 0; b < blocks; b++) result.Add(code[b][code[b].Length - ecc + i]);
            }
            while (result.Count < total) result.Add(0);
            return result.ToArray();
        }

        #endregion

        #region シンボル

        /// <summary>
        /// Marks every module that belongs to a pattern or to format or version information.
        /// PlaceData and ApplyMask skip marked modules.
        /// </summary>
        private bool[,] function;

        private void SetFunction(int x, int y, bool dark)
        {
            // Both arrays are indexed [y, x].
            modules[y, x] = dark;
            function[y, x] = true;
        }

        private void MakeMatrix(byte[] codewords)
        {
            modules = new bool[size, size];
            function = new bool[size, size];
            // 位置検出パターンと分離パターン
            foreach (int[] corner in new int[][] { new[] { 3, 3 }, new[] { size - 4, 3 }, new[] { 3, size - 4 } })
            {
                for (int dy = -4; dy <= 4; dy++)
                    for (int dx = -4; dx <= 4; dx++)
                    {
                        int x = corner[0] + dx, y = corner[1] + dy;
                        int d = Math.Max(Math.Abs(dx), Math.Abs(dy));
                        if (x >= 0 && x < size && y >= 0 && y < size)
                            SetFunction(x, y, d != 2 && d != 4);
                    }
            }
            // タイミングパターン
            for (int i = 8; i < size - 8; i++)
            {
                // Row 6 and column 6 alternate, dark on even positions, between the finder areas.
                SetFunction(6, i, i % 2 == 0);
                SetFunction(i, 6, i % 2 == 0);
            }
            if (model == 2)
            {
                int[] align = AlignmentPositions();
                foreach (int ay in align)
                    foreach (int ax in align)
                    {
                        // 位置検出パターンと重なる 3 か所は置かない
                        if ((ax < 9 || ay < 9) && (ax < 9 || ax > size - 10) && (ay < 9 || ay > size - 10)) continue;
                        for (int dy = -2; dy <= 2; dy++)
                            for (int dx = -2; dx <= 2; dx++)
                                SetFunction(ax + dx, ay + dy, Math.Max(Math.Abs(dx), Math.Abs(dy)) != 1);
                    }
                if (version >= 7)
                {
                    int rem = version;
                    // BCH code of the 6-bit version with generator 0x1F25. This appends 12 check
                    // bits.
                    for (int i = 0; i < 12; i++) rem = (rem << 1) ^ ((rem >> 11) * 0x1F25);
                    int bits = version << 12 | rem;
                    for (int i = 0; i < 18; i++)
                    {
                        bool bit = ((bits >> i) & 1) != 0;
                        // 18 bits in a 3x6 block beside the top-right finder, copied transposed
                        // beside the bottom-left finder.
                        SetFunction(size - 11 + i % 3, i / 3, bit);
                        SetFunction(i / 3, size - 11 + i % 3, bit);
                    }
                }
            }
            else
            {
                // 拡張パターン
                for (int k = 1; k <= version / 2; k++)
                {
                    // Model 1 only. For each k, a 4-module run along the right and bottom edges,
                    // dark on the edge and light one module in. Version 2 (size 25) gets rows and
                    // columns 13 to 16.
                    int s = size - 4 - 8 * k;
                    for (int j = s; j < s + 4; j++)
                    {
                        SetFunction(size - 1, j, true);
                        SetFunction(size - 2, j, false);
                        SetFunction(j, size - 1, true);
                        SetFunction(j, size - 2, false);
                    }
                }
            }
            // 形式情報の場所を予約する
            DrawFormat(0);

            PlaceData(codewords);

            // A QRMask value of 0 gives -1, which means select by penalty. A value n selects mask
            // n - 1.
            int mask = (int)barCodeProp.QRMask - 1;
            if (mask < 0)
            {
                int best = int.MaxValue;
                for (int m = 0; m < 8; m++)
                {
                    ApplyMask(m);
                    DrawFormat(m);
                    int penalty = Penalty();
                    if (penalty < best)
                    {
                        best = penalty;
                        mask = m;
                    }
                    // Masking inverts the same non-function modules each time, so a second call
                    // restores the data before the next mask is tried.
                    ApplyMask(m);
                }
            }
            ApplyMask(mask);
            DrawFormat(mask);
        }

        /// <summary>
        /// Model 2 alignment pattern centres.
        /// </summary>
        private int[] AlignmentPositions()
        {
            if (version == 1) return new int[0];
            int count = version / 7 + 2;
            // Spacing between alignment centres, forced even. Version 32 is set to 26. Version 7:
            // count 3, step 16, size 45, which gives 6, 22 and 38.
            int step = version == 32 ? 26 : (version * 4 + count * 2 + 1) / (count * 2 - 2) * 2;
            int[] result = new int[count];
            result[0] = 6;
            // Filled backwards from size - 7. The first centre is always 6, whatever gap that
            // leaves.
            for (int i = count - 1, pos = size - 7; i >= 1; i--, pos -= step) result[i] = pos;
            return result;
        }

        /// <summary>
        /// Format information: level and mask with BCH(15,5), masked by 0x5412 (Model 2) or 0x2825
        /// (Model 1), in both copies; and the dark module.
        /// </summary>
        private void DrawFormat(int mask)
        {
            // Level index to its 2-bit code, followed by the 3-bit mask number.
            int data = new int[] { 1, 0, 3, 2 }[level] << 3 | mask;
            int rem = data;
            // BCH(15,5) remainder with generator 0x537. Level M with mask 0 gives data 0, so the
            // Model 2 bits are exactly 0x5412.
            for (int i = 0; i < 10; i++) rem = (rem << 1) ^ ((rem >> 9) * 0x537);
            int bits = (data << 10 | rem) ^ (model == 1 ? 0x2825 : 0x5412);
            // The first copy runs down column 8 and skips the timing module at row 6. It then runs
            // left along row 8 and skips column 6.
            for (int i = 0; i <= 5; i++) SetFunction(8, i, Bit(bits, i));
            SetFunction(8, 7, Bit(bits, 6));
            SetFunction(8, 8, Bit(bits, 7));
            SetFunction(7, 8, Bit(bits, 8));
            for (int i = 9; i < 15; i++) SetFunction(14 - i, 8, Bit(bits, i));
            // The second copy: bits 0 to 7 along row 8 from the right edge, and bits 8 to 14 down
            // column 8 at the bottom.
            for (int i = 0; i < 8; i++) SetFunction(size - 1 - i, 8, Bit(bits, i));
            for (int i = 8; i < 15; i++) SetFunction(8, size - 15 + i, Bit(bits, i));
            // The always-dark module beside the lower-left format copy.
            SetFunction(8, size - 8, true);
        }

        /// <summary>
        /// Returns bit i of bits, where bit 0 is the least significant.
        /// </summary>
        private static bool Bit(int bits, int i)
        {
            return ((bits >> i) & 1) != 0;
        }

        /// <summary>
        /// Writes codeword bits into all non-function modules that are still free. Call it after
        /// every pattern and the format area have been reserved.
        /// </summary>
        private void PlaceData(byte[] codewords)
        {
            if (model == 1)
            {
                List<int[]> slots = Model1Slots();
                for (int s = 0; s < slots.Count; s++)
                {
                    int[] slot = slots[s];
                    // 右下が最上位ビット。行は右から左、下から上
                    for (int b = 0; b < 8; b++)
                    {
                        // Width 2 gives a 2-wide, 4-high slot and width 4 gives a 4-wide, 2-high
                        // slot. Bit 0, the most significant, is at the bottom right. For width 4,
                        // b = 5 lands one left and one up.
                        int x = slot[0] - (slot[2] == 2 ? b % 2 : b % 4);
                        int y = slot[1] - (slot[2] == 2 ? b / 2 : b / 4);
                        modules[y, x] = Bit(codewords[s], 7 - b);
                    }
                }
                return;
            }
            int index = 0;
            // Model 2 places data in column pairs from the right edge.
            for (int right = size - 1; right >= 1; right -= 2)
            {
                // Column 6 holds the vertical timing pattern, so the pair starting there shifts
                // one column left and everything after it uses pairs (5, 4), (3, 2), (1, 0).
                if (right == 6) right = 5;
                for (int vert = 0; vert < size; vert++)
                    for (int j = 0; j < 2; j++)
                    {
                        int x = right - j;
                        // The direction alternates between pairs. The first pair at size - 1 goes
                        // upward from the bottom.
                        bool upward = ((right + 1) & 2) == 0;
                        int y = upward ? size - 1 - vert : vert;
                        // Modules left after the last bit stay light, which covers the remainder
                        // bits before masking.
                        if (!function[y, x] && index < codewords.Length * 8)
                        {
                            modules[y, x] = Bit(codewords[index >> 3], 7 - (index & 7));
                            index++;
                        }
                    }
            }
        }

        /// <summary>
        /// Model 1 codeword slots in order: { right x, bottom y, width }.
        /// </summary>
        private List<int[]> Model1Slots()
        {
            // The same as size, computed from version so it also works before size is set.
            // Codewords calls this during encoding.
            int d = 17 + 4 * version;
            List<int[]> slots = new List<int[]>();
            for (int i = 0; i <= version + 1; i++)
                if (i % 2 == 1 || i == 0 || i > version)
                    slots.Add(new[] { d - 1, d - 1 - 4 * i, 2 });
            for (int i = 0; i <= version + 1; i++)
                slots.Add(new[] { d - 3, d - 1 - 4 * i, 2 });
            for (int n = 0; n <= version; n++)
            {
                int x = d - 5 - 4 * n;
                for (int y = d - 1; y >= 1; y -= 2)
                {
                    // Row 6 is the horizontal timing pattern, so the walk moves to row 5 instead.
                    if (y == 6) y = 5;
                    // The rightmost 4-wide column stops before row 10.
                    if (n == 0 && y < 10) break;
                    // The 4-wide columns in odd positions (below the version) start one slot
                    // higher, leaving the bottom row free.
                    if (n % 2 == 1 && n < version && y == d - 1) continue;
                    slots.Add(new[] { x, y, 4 });
                }
            }
            // The remaining 2-wide slots in columns 8, 5, 3 and 1, from y = d - 9 upward.
            foreach (int x in new[] { 8, 5, 3, 1 })
                for (int i = 0; i < version; i++)
                    slots.Add(new[] { x, d - 9 - 4 * i, 2 });
            return slots;
        }

        /// <summary>
        /// Inverts each non-function module where the mask's condition holds. Calling it twice with
        /// the same mask restores the data modules.
        /// </summary>
        private void ApplyMask(int mask)
        {
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    if (function[y, x]) continue;
                    bool invert;
                    switch (mask)
                    {
                        case 0: invert = (x + y) % 2 == 0; break;
                        case 1: invert = y % 2 == 0; break;
                        case 2: invert = x % 3 == 0; break;
                        case 3: invert = (x + y) % 3 == 0; break;
                        case 4: invert = (x / 3 + y / 2) % 2 == 0; break;
                        case 5: invert = x * y % 2 + x * y % 3 == 0; break;
                        case 6: invert = (x * y % 2 + x * y % 3) % 2 == 0; break;
                        default: invert = ((x + y) % 2 + x * y % 3) % 2 == 0; break;
                    }
                    if (invert) modules[y, x] = !modules[y, x];
                }
            if (model == 1)
            {
                // 右下の 2x2 は固定の模様
                modules[size - 1, size - 1] = true;
                // In Model 1 the bottom-right 2x2 is always set after masking, dark at the corner
                // and light in the other three. This holds no matter which mask was used.
                modules[size - 1, size - 2] = modules[size - 2, size - 1] = modules[size - 2, size - 2] = false;
            }
        }

        /// <summary>
        /// The standard's four penalty rules: runs, 2x2 blocks, finder-like patterns and balance.
        /// </summary>
        private int Penalty()
        {
            // Each call scores the whole matrix, including format bits. MakeMatrix therefore draws
            // the format for mask m before calling this.
            int result = 0, dark = 0;
            for (int pass = 0; pass < 2; pass++)
                for (int a = 0; a < size; a++)
                {
                    int run = 0;
                    int history = 0;
                    for (int b = 0; b < size; b++)
                    {
                        bool m = pass == 0 ? modules[a, b] : modules[b, a];
                        if (b > 0 && m == (pass == 0 ? modules[a, b - 1] : modules[b - 1, a])) run++;
                        else run = 1;
                        // A run of 5 equal modules adds 3, and each further module adds 1.
                        if (run == 5) result += 3;
                        else if (run > 5) result++;
                        // The last 11 modules of the row or column, as bits. The history is reset
                        // for each line, so patterns never span two lines.
                        history = (history << 1 | (m ? 1 : 0)) & 0x7FF;
                        // 0x5D0 and 0x05D are a finder-like 1:1:3:1:1 pattern with four light
                        // modules on one side. They are tested only once 11 modules have been
                        // read.
                        if (b >= 10 && (history == 0x5D0 || history == 0x05D)) result += 40;
                    }
                }
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    if (modules[y, x]) dark++;
                    // Every 2x2 block of one colour adds 3. Overlapping blocks each count.
                    if (x > 0 && y > 0 && modules[y, x] == modules[y, x - 1] && modules[y, x] == modules[y - 1, x] && modules[y, x] == modules[y - 1, x - 1])
                        result += 3;
                }
            int total = size * size;
            // Adds 10 for each started 5% that the dark share is away from 50%, less 10. On a
            // 21x21 symbol 220 dark modules add 0, and 265 dark modules add 20.
            result += (Math.Abs(dark * 20 - total * 10) + total - 1) / total * 10 - 10;
            return result;
        }

        #endregion

        #region 描画

        /// <summary>
        /// Module and quiet zone in the given unit; whole pixels in pixel output.
        /// </summary>
        private void Layout(Unit unit, double dpi, out double module, out double quiet)
        {
            // Both lengths are converted from millimetres into the requested unit.
            quiet = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalQuiet, dpi);
            if (barCodeProp.BarWidth > 0)
                module = (ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalBarWidth, dpi) - quiet * 2) / size;
            else
                module = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalElement, dpi);
            if (unit == Unit.Pixel)
            {
                // In pixels the module is rounded to whole pixels and kept at least 1, so modules
                // stay uniform.
                module = Math.Max(1, Math.Round(module));
                quiet = Math.Round(quiet);
            }
        }

        protected internal override bool CalcBarCodeSize()
        {
            // No symbol has been encoded yet, so a fixed 200 x 100 pixel placeholder is set and
            // false is returned.
            if (patternSize == 0)
            {
                SetBarCodeSize(Unit.Pixel, 200, 100);
                return false;
            }
            // Any unit other than pixels is computed in millimetres.
            Unit unit = barCodeProp.Unit == Unit.Pixel ? Unit.Pixel : Unit.Millimeter;
            double module, quiet;
            Layout(unit, barCodeProp.DpiX, out module, out quiet);
            // The symbol is square: modules plus quiet zone on both sides.
            double side = module * size + quiet * 2;
            SetBarCodeSize(unit, side, side);
            return true;
        }

        protected internal override BarCodeSizeD GetScaleSize()
        {
            double module, quiet;
            // Always computed in pixels at the horizontal resolution.
            Layout(Unit.Pixel, barCodeProp.DpiX, out module, out quiet);
            double side = module * size + quiet * 2;
            return ScaleSize(side, side);
        }

        internal override void Draw(Graphics g, bool display)
        {
            // The transform and page unit are saved first, because base.Draw and SetDrawUnit may
            // change them. They are restored at the end.
            Matrix sourceMatrix = g.Transform;
            GraphicsUnit sourceGraphicsUnit = g.PageUnit;
            base.Draw(g, display);
            double dpiX, dpiY;
            // Gives the unit and the resolution in which the coordinates below are given.
            Unit unit = SetDrawUnit(g, display, out dpiX, out dpiY);
            double module, quiet;
            Layout(unit, dpiX, out module, out quiet);
            double side = module * size + quiet * 2;
            // The background covers the symbol and its quiet zone, so light modules need no
            // drawing.
            g.FillRectangle(barCodeProp.BackColorBrush, 0, 0, (float)side, (float)side);
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    if (!modules[y, x]) continue;
                    int run = 1;
                    while (x + run < size && modules[y, x + run]) run++;
                    FillRectangle(g, quiet + x * module, quiet + y * module, run * module, module, unit, dpiX, dpiY);
                    // Skips the modules already covered by the run. The loop's x++ then moves past
                    // the run.
                    x += run - 1;
                }
            // 評価版の印はシンボルの下端の中央に描く (誤り訂正が吸収する。余白に描くと読取りでシンボルの範囲を誤る)
            DrawDemoString(g, quiet + (size / 2 - 5) * module, quiet + (size - 4) * module, display);
            g.PageUnit = sourceGraphicsUnit;
            g.Transform = sourceMatrix;
            sourceMatrix.Dispose();
        }

        #endregion
    }
}
