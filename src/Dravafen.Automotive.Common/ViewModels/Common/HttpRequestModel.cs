/*
 * Carries the parameters of a list request: search text, Skip and Take for paging, a sort field
 * and direction, and item, flag, token and cart fields.
 */
using System;
using System.Collections.Generic;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.ViewModels.Auto;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Common
{
    public class HttpRequestModel : IModel
    {
        public string Search { get; set; }

        public int Skip { get; set; }

        public int Take { get; set; }

        public string OrderBy { get; set; }

        public SortDirection OrderDirection { get; set; }

        public long? ItemId { get; set; }

        public ItemModel Item { get; set; }

        public ItemFlags Flags { get; set; }

        public bool IsSellReady { get; set; }

        public string Token { get; set; }

        public CartItemStatus? CartStatus { get; set; }

        public IEnumerable<ShoppingCartModel> Cart { get; set; }

        /// <summary>
        /// Turns OrderBy and OrderDirection into an orderer delegate of the type that the
        /// ItemService list methods take. When OrderBy is null or empty it returns null instead of
        /// a handler.
        /// </summary>
        public Action<Orderable<T>> CreateOrderer<T>()
        {
            if (string.IsNullOrEmpty(OrderBy))
            {
                return null;
            }

            return Orderable<T>.CreateHandler(OrderBy, OrderDirection);
        }
    }
}
