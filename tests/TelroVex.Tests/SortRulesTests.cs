/*
 * Checks the ordering helpers for position numbers. NumberSequenceComparer orders integer
 * sequences part by part, and UtilSort takes the letter code out of a position and counts the
 * numeric groups before it.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVex.Helpers;
using Xunit;

namespace TelroVex.Tests
{
    // How position numbers and their letter codes are ordered.
    public class SortRulesTests
    {
        [Fact]
        public void NumberSequences_CompareByFirstDifferentPart_ThenByLength()
        {
            var cmp = new NumberSequenceComparer();
            var sorted = new List<int[]> { new[] { 1, 10 }, new[] { 1, 2, 0 }, new[] { 1, 2 }, new[] { 1, 9 } }
                .OrderBy(x => x, cmp).Select(x => string.Join(".", x)).ToList();
            // Parts compare as numbers, so 2 < 9 < 10 puts 1.9 before 1.10. A sequence that is a
            // prefix of another sorts first, so 1.2 comes before 1.2.0.
            Assert.Equal(new[] { "1.2", "1.2.0", "1.9", "1.10" }, sorted);
            // null sorts before any non-empty array and counts as equal to an empty one.
            Assert.True(cmp.Compare(null, new[] { 0 }) < 0);
            Assert.Equal(0, cmp.Compare(null, new int[0]));
        }

        [Fact]
        public void LetterCod_TakesFirstRunOfLatinOrCyrillicLetters()
        {
            Assert.Equal("АБ", UtilSort.LetterCod("12АБ3В"));
            // Digits, dots and hyphens are skipped and only the first run of letters is taken.
            Assert.Equal("KP", UtilSort.LetterCod("1.KP-2"));
            Assert.Equal("", UtilSort.LetterCod("1.2.3"));
        }

        [Fact]
        public void CountNumbersBeforeLetters_CountsDotSeparatedGroups()
        {
            // "1.2.10А" has the three groups 1, 2 and 10 before the letter; a hyphen does not
            // start a new group, and a leading letter gives 0.
            Assert.Equal(3, UtilSort.CountNumbersBeforeLetters("1.2.10А"));
            Assert.Equal(1, UtilSort.CountNumbersBeforeLetters("12-3"));
            Assert.Equal(0, UtilSort.CountNumbersBeforeLetters("А1.2"));
        }
    }
}
