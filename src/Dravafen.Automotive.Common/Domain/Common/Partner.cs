/*
 * Entity naming a partner and giving it a decimal ratio, with no range enforced here.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Common
{
    public class Partner : Model
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual decimal Ratio { get; set; }
    }
}
