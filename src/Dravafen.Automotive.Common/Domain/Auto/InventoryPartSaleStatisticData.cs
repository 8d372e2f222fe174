/*
 * Carries a count and summed amounts for a set of part sales; LotExpenseAmount and LotNetAmoumt
 * mirror InventoryPartSale's fields.
 */
namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class InventoryPartSaleStatisticData
    {
        public int TotalCount { get; set; }

        public decimal LotExpenseAmount { get; set; }

        public decimal LotNetAmoumt { get; set; }

        public decimal TotalLotCost { get; set; }

        public decimal TotalLotShippingCost { get; set; }
    }
}
