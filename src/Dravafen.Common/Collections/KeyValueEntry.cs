namespace Dravafen.Common.Collections
{
    /// <summary>
    /// A key and its value, serialisable both ways.
    /// </summary>
    public class KeyValueEntry<TKey, TValue>
    {
        public KeyValueEntry()
        {
        }

        public KeyValueEntry(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }
}
