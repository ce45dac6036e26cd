/*
 * Pairs a key string with a value string in public, writable fields.
 */
namespace BelreLio
{
    public class DisplayValue
    {
        public string Key;
        public string Value;
        /// <summary>
        /// Stores both arguments as given, nulls included.
        /// </summary>
        public DisplayValue(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
