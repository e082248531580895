namespace JalvoRia.VBReport8.BarCode
{
    internal class Tools
    {
        public Tools()
        {
        }

        /// <summary>
        /// Checks whether a character code is a valid Shift-JIS half-width lead byte.
        /// VBR8 C# equivalent of _ismbblead, which has no .NET counterpart.
        /// </summary>
        /// <param name="c">The character code to check.</param>
        /// <returns>1 if lead byte, 0 otherwise</returns>
        public static int _ismbblead(uint c)
        {
            //      &H81 - &H9F と &HE0 - &HFC
            if (((c >= 129) && (c <= 159)) || ((c >= 224) && (c <= 252)))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Checks whether a character code is a valid Shift-JIS half-width trailing byte.
        /// VBR8 C# equivalent of _ismbbtrail, which has no .NET counterpart.
        /// </summary>
        /// <param name="c">The character code to check.</param>
        /// <returns>1 if valid trailing byte, 0 otherwise</returns>
        public static int _ismbbtrail(uint c)
        {
            // &H40 - &H7E と &H80 - &HFC
            if (((c >= 64) && (c <= 126)) || ((c >= 128) && (c <= 252)))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Checks if a character is a decimal digit (0-9).
        /// Replacement for C run-time library isdigit().
        /// </summary>
        /// <param name="c">The character to check (as int)</param>
        /// <returns>1 if digit, 0 otherwise</returns>
        public static int isdigit(int c)
        {
            return ((c >= '0') && (c <= '9')) ? 1 : 0;
        }

        /// <summary>
        /// Replacement for C run-time library abs().
        /// </summary>
        /// <param name="n">An integer value (as long in VB6).</param>
        /// <returns>The absolute value of n.</returns>
        public static int abs(int n)
        {
            return (n < 0) ? (-n) : n;
        }

        /// <summary>
        /// Calculates and appends a check digit (Modulus 10 with weight 2)
        /// to the given digit string.
        /// </summary>
        /// <param name="sourceString">The source string of digits.</param>
        /// <returns>The check digit character (0-9).</returns>
        public static char Modulus10Weight2(string sourceString)
        {
            return Modulus10Weight(sourceString, 2);
        }

        /// <summary>
        /// Calculates and appends a check digit (Modulus 10 with weight 3)
        /// to the given digit string.
        /// </summary>
        /// <param name="sourceString">The source string of digits.</param>
        /// <returns>The check digit character (0-9).</returns>
        public static char Modulus10Weight3(string sourceString)
        {
            return Modulus10Weight(sourceString, 3);
        }

        /// <summary>
        /// Calculates JAN-13 check digit (Modulus 11).
        /// </summary>
        /// <param name="sourceString">The source digit string.</param>
        /// <returns>The check digit character (0-9).</returns>
        public static char Modulus11(string sourceString)
        {
            int l = sourceString.Length;
            if (l < 6)
            {
                return Modulus10Weight(sourceString, 3);
            }

            char[] numStr = new char[l + 1];
            int k = 0;

            // Extract only the digits
            foreach (char charPtr in sourceString)
            {
                if ((charPtr >= '0') && (charPtr <= '9'))
                {
                    numStr[k++] = charPtr;
                }
            }

            // Validate the extracted digits once more
            if (numStr[0] == '\0')
            {
                return '0';
            }

            char checkCharacter = '0';
            int checkSum = 0;
            l = k;

            // Check if the length is at least 6 to ensure memory safety in .NET
            if (l < 6)
            {
                // In VB6, reading numStr(6) beyond the defined length causes undefined behavior
                // (Reads a 0 from reserved/unused memory)
                return Modulus10Weight(sourceString, 3);
            }

            for (int i = 0; i < 6; i++)
            {
                checkSum += (numStr[i] - 48) * (7 - i);
            }

            checkSum %= 11;

            switch (checkSum)
            {
                case 0:
                    checkCharacter = '1';
                    break;

                case 1:
                    checkCharacter = '0';
                    break;

                default:
                    checkCharacter = (char)((11 - checkSum) + 48);
                    break;
            }

            return checkCharacter;
        }

        /// <summary>
        /// Default Direction calculation (7 Check)
        /// </summary>
        /// <param name="sourceString">Source string.</param>
        /// <returns>Check character</returns>
        public static char SevenCheckDR(string sourceString)
        {
            int l = sourceString.Length;
            char[] numStr = new char[l + 1];
            int k = 0;

            // Extract only the digits
            foreach (char charPtr in sourceString)
            {
                if ((charPtr >= '0') && (charPtr <= '9'))
                {
                    numStr[k++] = charPtr;
                }
            }

            // Validate the extracted digits once more
            if (numStr[0] == '\0')
            {
                return '0';
            }

            int dec = GetDecimalMod(new string(numStr, 0, k), 7);

            return (char)(dec + 48);
        }

        /// <summary>
        /// RUN directory calculation(Modulus 10)
        /// </summary>
        /// <param name="sourceString">Source string.</param>
        /// <returns>Check character.</returns>
        public static char Runes(string sourceString)
        {
            int l = sourceString.Length;

            // Source string (numstr)
            char[] numStr = new char[l + 1];
            // Source string index (NUMSTR)
            int k = 0;

            // Sum of double-numbered digits (SUM). Repurposed to return 0 even when invalid characters are sent
            int sum = 0;
            // Sum of single-numbered digits (SUM_KISU).
            int oddSum = 0;

            // Temporary value
            int tmp = 0;

            // Extract only the digits
            foreach (char charPtr in sourceString)
            {
                if ((charPtr >= '0') && (charPtr <= '9'))
                {
                    numStr[k++] = charPtr;
                }
            } 
			
			// Validate the extracted digits once more
			if (numStr[0] == '\0') {
				return '0';
			}
			
			l = k;
			k = 0;
			
			// Scan from the end of the full string and perform calculations
			foreach (char charPtr in numStr) {
				// l counts the digits left, this one included: an odd count (from the right) is doubled
				if (l % 2 != 0) {
					tmp = (numStr[k++] - 48) * 2;
					if (tmp >= 10) {
						tmp = 1 + tmp - 10;
					}
					oddSum += tmp;
				}
				else {
                    sum += (numStr[k++] - 48);
				}

				l--;

				if (l <= 0) {
					break;
				}
			}   // For i= 0 To lenStr - 1

			char checkCharacter = (char)(10 - ((oddSum + sum) % 10));
			if (checkCharacter == '\n')
			{
				return '0';
			}
			return (char)(checkCharacter + 48);
		}
		
 

		/// <summary>
		/// Calculate weighted Modulus 10.
		/// </summary>
		/// <param name="sourceString">The source string.</param>
		/// <param name="weight">The weight multiplier.</param>
		/// <returns>A character (check digit).</returns>
		private static char Modulus10Weight(string sourceString, int weight)
		{
			int l = sourceString.Length;
			char[] numStr = new char[l + 1];
			int sum = 0;	// Sum of even-number digits (even sum)
			int oddSum = 0;	// Sum of odd-number digits (KISU)
			int k = 0;

			// Extract only the digits
			foreach (char charPtr in sourceString)
			{
				if ((charPtr >= '0') && (charPtr <= '9'))
				{
					numStr[k++] = charPtr;
				}
			}

			// Validate the extracted digits once more
			if (numStr[0] == '\0')
			{
				return '0';
			}

			l = k;
			k = 0;
			foreach (char c in numStr)
			{
				// l counts the digits left, this one included: an odd count (from the right) is weighted.
				if (l % 2 != 0)
				{
					oddSum += numStr[k++] - 48;
				}
				else
				{
					sum += numStr[k++] - 48;
				}
				l--;
				if (l <= 0)
				{
					break;
				}
			}

			char checkCharacter = (char)(10 - ((oddSum * weight + sum) % 10));
			if (checkCharacter == '\n')
			{
				return '0';
			}
			return (char)(checkCharacter + 48);
		}

		/// <summary>
		/// Calculate decimal MOD of the source string.
		/// </summary>
		/// <param name="sourceString">The source digit string.</param>
		/// <param name="mod">The modulus (1-9).</param>
		/// <returns>The MOD result or -1 on error.</returns>
		private static int GetDecimalMod(string sourceString, int mod)
		{
			if (mod < 1 || mod > 9)
			{
				return -1;
			}

			int l = sourceString.Length;
			if (l <= 0)
			{
				return -1;
			}

			int v = sourceString[0] - 48;

			for (int k = 1; k < l; k++)
			{
				v %= mod;
				v = (v * 10) + (sourceString[k] - 48);
			}
			
			v %= mod;

			return v;
		}

	}   //  End of class Tools.
}   //  End of namespace.
