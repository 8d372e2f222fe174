/*
 * Name/value setting entity, optionally scoped by a nullable StoreId; ToString shows only the
 * name.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Configuration
{
    public class Setting : Model
    {
        public Setting()
        {
        }

        /// <summary>
        /// Leaves Id and StoreId at their defaults, 0 and null.
        /// </summary>
        public Setting(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
        public int? StoreId { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
