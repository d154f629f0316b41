/*
 * Checks SplitExtended with a double quote as the quote character against a table of inputs and
 * expected parts.
 */
using PriraTor.AuthorityServer.Client.Extensions;
using System;
using System.Linq;
using Xunit;

namespace PriraTor.AuthorityServer.Client.Tests
{
    /// <summary>
    /// The splitting rules that NetLicense reads the server's replies with.
    /// </summary>
    public class StringExtensionsTests
    {
        /// <summary>
        /// A separator inside quotes stays in its part and the quotes are dropped, as in "a,b".
        /// remove_empty_entries drops the empties that ",," and a trailing "," produce. Count 2
        /// splits once, leaving "b,c" whole, while -1 splits fully. OrdinalIgnoreCase lets "x"
        /// match "X".
        /// </summary>
        [Theory]
        [InlineData("\"a,b\",\"c\"", ",", true, -1, StringComparison.Ordinal, new[] { "a,b", "c" })]
        [InlineData("a,,b,", ",", true, -1, StringComparison.Ordinal, new[] { "a", "b" })]
        [InlineData("a,,b,", ",", false, -1, StringComparison.Ordinal, new[] { "a", "", "b", "" })]
        [InlineData("a,b,c", ",", false, 2, StringComparison.Ordinal, new[] { "a", "b,c" })]
        [InlineData("aXbxc", "x", false, -1, StringComparison.OrdinalIgnoreCase, new[] { "a", "b", "c" })]
        public void SplitExtended_SplitsAtSeparatorsOutsideQuotes(string value, string separator, bool remove_empty_entries, int count, StringComparison comparison_type, string[] expected)
        {
            // ToArray lets Assert.Equal compare element by element, whatever sequence type is
            // returned.
            var parts = value.SplitExtended(separator, remove_empty_entries, count, comparison_type, '"');

            Assert.Equal(expected, parts.ToArray());
        }
    }
}
