/*
 * Its one value matches the key itemsettings.sellreadytitlestatusid, which the initializer seeds.
 */
using Dravafen.Common.Configuration;

namespace Dravafen.Automotive.Common.Domain.Auto.Configuration
{
    public class ItemSettings : ISettings
    {
        public int SellReadyTitleStatusId { get; set; }
    }
}
