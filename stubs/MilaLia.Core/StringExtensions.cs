// Stand-in for the MilaLia.Core library, which no registry serves: only the string extension
// that PretyXLS2007 calls.
namespace MilaLia.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The string with every occurrence of each given char removed.
        /// </summary>
        public static string RemovePieces(this string value, char[] pieces)
        {
            return string.Concat(value.Split(pieces));
        }
    }
}
