/*
 * Declares only an integer id; any other data comes from Model.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Common
{
    public class StateProvince : Model
    {
        public virtual int Id { get; set; }
    }
}
