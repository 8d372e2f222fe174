/*
 * Entity for a kind of activity, identified by a system keyword, with a display name and an
 * Enabled switch.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Logging
{
    public class ActivityLogType : Model
    {
        public virtual int Id { get; set; }

        public virtual string SystemKeyword { get; set; }

        public virtual string Name { get; set; }

        public virtual bool Enabled { get; set; }
    }
}
