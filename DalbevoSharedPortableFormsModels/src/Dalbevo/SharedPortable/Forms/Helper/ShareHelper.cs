using System.Text.RegularExpressions;

namespace Dalbevo.SharedPortable.Forms.Helper
{
    public static class ShareHelper
    {
        /// <summary>
        /// Returns the six-character pin after "go/" or "gl/", or an empty string for null, empty
        /// or unmatched input.
        /// </summary>
        public static string GetJoinPin(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return "";
            }

            // The go/ pattern is tried first; when it matches, a captured text that is not exactly
            // six characters gives an empty string. Only when it does not match is gl/ tried.
            var match = new Regex(DalbevoShortenerRegex).Match(url);
            if (match.Success)
            {
                var pin = match.Groups[1].Value;
                if (pin.Length != GoogleShortenerPinLength)
                    return "";

                return pin;
            }
            match = new Regex(GoogleShortenerRegex).Match(url);
            if (match.Success)
            {
                var pin = match.Groups[1].Value;
                if (pin.Length != GoogleShortenerPinLength)
                    return "";

                return pin;
            }

            return "";
        }

        /// <summary>
        /// Both patterns capture everything to the end of the URL, so a trailing slash or query
        /// makes the pin too long.
        /// </summary>
        public const int GoogleShortenerPinLength = 6;

        /// <summary>
        /// http://go/123abc
        /// </summary>
        public const string DalbevoShortenerRegex = "go/(.*)";
        /// http://gl/123abc
        public const string GoogleShortenerRegex = "gl/(.*)";
    }
}
