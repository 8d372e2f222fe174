/*
 * Declares only an integer id; any other data comes from Model.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Finance
{
    public class PaymentService : Model
    {
        public virtual int Id { get; set; }
    }
}
