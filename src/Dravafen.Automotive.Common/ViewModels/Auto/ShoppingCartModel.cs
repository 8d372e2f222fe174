/*
 * Holds one shopping-cart line for display: the item id and cart Token, the item's description,
 * image and price, the CartItemStatus with its text and reason, and who created and last edited
 * it. CreatedBy and LastEditBy are nullable ids, and the user names are carried separately as
 * text.
 */
using System;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class ShoppingCartModel : IModel
    {
        public int ItemId { get; set; }

        public string Token { get; set; }

        public string Description { get; set; }

        public string ImageUrl { get; set; }

        public decimal Price { get; set; }

        public string Notes { get; set; }

        public CartItemStatus Status { get; set; }

        public string StatusText { get; set; }

        public string StatusReason { get; set; }

        public long? CreatedBy { get; set; }

        public string CreatedByUser { get; set; }

        public DateTime CreatedOn { get; set; }

        public long? LastEditBy { get; set; }

        public string LastEditByUser { get; set; }

        public DateTime? LastEditOn { get; set; }
    }
}
