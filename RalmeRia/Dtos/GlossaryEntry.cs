/*
 * Read-only key with two texts; the constructor takes valueDe before valueEn, the reverse of the
 * property order.
 */
namespace RalmeRia.Dtos
{
    public class GlossaryEntry
    {
        public GlossaryEntry(string key, string valueDe, string valueEn)
        {
            Key = key;
            ValueEn = valueEn;
            ValueDe = valueDe;
        }

        public string Key { get; }

        public string ValueEn { get; }

        public string ValueDe { get; }
    }
}
