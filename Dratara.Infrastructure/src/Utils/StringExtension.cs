/*
 * Extension forms of string.Format and string.IsNullOrEmpty; IsNullOrEmpty also works on a null
 * reference and returns true for it.
 */
namespace Dratara.Infrastructure.Utils.Extensions
{
    public static class StringExtension
    {
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
