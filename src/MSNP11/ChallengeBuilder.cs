/*
 * Builds a 32-hex-digit response to a challenge string from a product key and product ID. The MD5
 * of challenge plus key yields four 31-bit keys and is also the text that is masked at the end.
 * Challenge plus ID, padded with '0', is read as little-endian 32-bit words, and pairs of words
 * are folded with the keys modulo 0x7FFFFFFF into a high and a low value. Those two,
 * byte-reversed, form a 64-bit mask that is XORed into each half of the MD5 hex string.
 */
using System; 
using System.Collections.Generic; 
using System.Text; 
using System.Security.Cryptography; 

namespace MSNP11
{
    /// <summary>Diese Klasse erstellt Antworten auf Challenges.</summary>
    public sealed class ChallengeBuilder
    {
        /// <summary>Diese Methoden erstellt eine Response zu MD5 Challenge.</summary>
        #region public static string CreateChallengeResponse(string ProductKey, string ProductID, string ChallengeData)
        public static string CreateChallengeResponse(string ProductKey, string ProductID, string ChallengeData)
        {
            // Splitting Keys as 32-Bit Integer
            int[] Keys = new int[4];
            // AppendString and Split ClientKey to Keys
            String tAString = MD5(ChallengeData + ProductKey);

            // A copy is cut down 8 hex digits at a time, while tAString stays whole for the final
            // XOR.
            String tAppendingString = tAString;
            for (int I = 0; I < Keys.Length; ++I)
            {
                // ReHex turns "01234567" into "67452301", so each 8 digits are read little-endian.
                // A value of 0x80000000 or more parses as a negative int, and the mask clears that
                // sign bit.
                Keys[I] = Convert.ToInt32("0x" + ReHex(tAppendingString.Substring(0, 8)), 16);
                Keys[I] = Keys[I] & int.MaxValue;
                tAppendingString = tAppendingString.Remove(0, 8);
            }

            // PrefixString and Append Zeros
            String tPString = ChallengeData + ProductID;
            // Pads to the next multiple of 8, and adds 8 zeros when the length already is one: 21
            // becomes 24, and 24 becomes 32. The word count is therefore always even, which the
            // pairwise loop needs.
            tPString = tPString.PadRight(tPString.Length + (8 - tPString.Length % 8), '0');
            int[] tWordArray = new int[tPString.Length / 4];
            for (int I = 0; I < tWordArray.Length; ++I)
            {
                // Each 4 characters become their character codes in hex, byte-reversed: "abcd"
                // gives "61626364" and then the word 0x64636261.
                String tChars = tPString.Substring(I * 4, 4);
                String tString = String.Empty;
                foreach (Char C in tChars)
                {
                    tString += String.Format("{0:x}", (int)C);
                }
                tString = ReHex(tString);
                tWordArray[I] = Convert.ToInt32("0x" + tString, 16);
            }

            Int64 tHigh = 0;
            Int64 tLow = 0;
            Int64 tTemp;

            for (int I = 0; I < tWordArray.Length; I += 2)
            {
                // #1
                tTemp = tWordArray[I];
                // The product is formed in Int64, where a word times this multiplier fits, before
                // it is reduced.
                tTemp *= 0x0E79A9C1;
                tTemp %= 0x7FFFFFFF;

                tTemp += tHigh;

                // #2
                tTemp = Keys[0] * tTemp + Keys[1];
                tTemp %= 0x7FFFFFFF;
                // #3
                tHigh = tWordArray[I + 1];
                tHigh = (tHigh + tTemp) % 0x7FFFFFFF;

                //#4
                tHigh = Keys[2] * tHigh + Keys[3];
                tHigh %= 0x7FFFFFFF;

                // Add
                tLow += tHigh + tTemp;
            }

            tHigh = (tHigh + Keys[1]) % 0x7FFFFFFF;
            // Formatted as exactly 8 hex digits and byte-reversed, so the value is read again in
            // the other byte order.
            String tHHexString = ReHex(string.Format("{0:x8}", tHigh));
            tHigh = Convert.ToInt64("0x" + tHHexString, 16);
            
            tLow = (tLow + Keys[3]) % 0x7FFFFFFF;
            String tLHexString = ReHex(String.Format("{0:x8}", tLow));
            tLow = Convert.ToInt64("0x" + tLHexString, 16);

            // Xor High & Low
            Int64 tMask = (tHigh << 32) + tLow;

            String tMD5String = String.Empty;
            // The 32-digit MD5 string is split into two 16-digit halves, and each half is read as
            // a 64-bit number, XORed with the same mask and written back as 16 hex digits.
            tMD5String = String.Format("{0:x16}", Convert.ToInt64(tAString.Substring(0, 16), 16) ^ tMask) + String.Format("{0:x16}", Convert.ToInt64(tAString.Substring(16, 16), 16) ^ tMask);

            while (tMD5String.Length < 32)
            {
                tMD5String = "0" + tMD5String;
            }
            return tMD5String;
        }
        #endregion

        /// <summary>Diese Methode erstellt den MD5 Hash eines String.</summary>
        #region private static string MD5(string Input)
        private static string MD5(string Input)
        {
            MD5CryptoServiceProvider MD5CSP = new MD5CryptoServiceProvider();
            // Hashes the UTF-8 bytes and writes each byte as two lower-case hex digits, 32 digits
            // in all.
            byte[] HashBytes = MD5CSP.ComputeHash(Encoding.UTF8.GetBytes(Input));

            StringBuilder StringBuild = new StringBuilder();
            foreach (byte Byte in HashBytes)
            {
                StringBuild.Append(string.Format("{0:x2}", Byte));
            }
            return StringBuild.ToString();
        }
        #endregion

        /// <summary>Diese Methode kehrt die Bytereihenfolge einer Hex Zahl um.</summary>
        private static string ReHex(string Hex)
        {
            string tReHex = string.Empty;
            // An odd length gets a leading zero so the pairs line up: "abc" becomes "0abc" and
            // then "bc0a".
            if (Hex.Length % 2 > 0) Hex = "0" + Hex; // PreParsing
            while (Hex.Length > 0)
            {
                tReHex += Hex.Substring(Hex.Length - 2, 2);
                Hex = Hex.Remove(Hex.Length - 2, 2);
            }
            return tReHex;
        }
    }
}
