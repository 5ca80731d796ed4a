/*
 * Two string helpers: one takes the first run of Latin or Cyrillic letters, the other counts the
 * groups of digits before the first letter.
 */
using System.Text.RegularExpressions;

namespace TelroVex.Helpers
{
    public class UtilSort
    {
        public static string LetterCod(string s)
        {
            string lettersOnlyCod = "";
            // Only the first match is kept, so "AB12CD" gives "AB"; with no letters the result is
            // empty.
            var codString = Regex.Matches(s, @"[A-Za-zА-Яа-я]+");

            if (codString.Count > 0)
                lettersOnlyCod = codString[0].Value;

            return lettersOnlyCod;
        }

        public static int CountNumbersBeforeLetters(string s)
        {
            int count = 0;
            bool previousWasDigit = false;
            bool lettersEncountered = false;

            for (int i = 0; i < s.Length; i++)
            {
                char currentChar = s[i];

                // Any Unicode letter ends the scan, so digits after it are not counted.
                if (char.IsLetter(currentChar))
                {
                    lettersEncountered = true;
                    break;
                }
                if (char.IsDigit(currentChar))
                {
                    if (!previousWasDigit)
                    {
                        count++;
                        previousWasDigit = true;
                    }
                }
                else if (currentChar == '.')
                {
                    previousWasDigit = false;
                }
            }

            return count;
        }
    }
}
