/*
 * Lookup entity giving a warranty an integer id and a name.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class Warranty : Model
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }
    }
}
