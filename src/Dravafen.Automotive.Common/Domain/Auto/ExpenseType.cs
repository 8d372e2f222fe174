/*
 * A named expense type; ItemExpense keeps its type as text instead.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class ExpenseType : Model
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }
    }
}
