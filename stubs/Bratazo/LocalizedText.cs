// Small working replacement for the maker's shared library (namespace Bratazo): localized texts.
// There is no text table here, so every lookup gives its fallback text, or the key itself.
namespace Bratazo
{
    public static class LocalizedText
    {
        /// <summary>
        /// Two-letter code of the language the texts are asked for.
        /// </summary>
        public static string LanguageId { get; set; }

        public static string Get(string key)
        {
            return Get(key, key);
        }

        public static string Get(string key, string fallback)
        {
            return fallback;
        }
    }
}
