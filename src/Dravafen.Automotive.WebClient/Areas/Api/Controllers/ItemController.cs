/*
 * Sets up a partial Web API controller, whose constructor stores an item service, item settings
 * and a media service in read-only fields.
 */
using System.Web.Http;
using Dravafen.Automotive.Common.Domain;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Automotive.Common.ViewModels.Auto;
using Dravafen.Automotive.Common.ViewModels.Common;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Auto.Configuration;
using Dravafen.Web.Frame.Http;

namespace Dravafen.Automotive.WebClient.Areas.Api.Controllers
{
    public partial class ItemController : AdvancedApiController
    {
        private readonly IItemService _itemService;
        private readonly ItemSettings _itemSettings;
        private readonly IMediaService _mediaService;

        /// <summary>
        /// The fields are readonly and set only here, so each instance keeps these three objects
        /// for its lifetime; null arguments are stored without any check.
        /// </summary>
        public ItemController(IItemService itemService, ItemSettings itemSettings, IMediaService mediaService)
        {
            _itemService = itemService;
            _itemSettings = itemSettings;
            _mediaService = mediaService;
        }
    }
}
