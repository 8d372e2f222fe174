/*
 * Pairs an ad source with a count, listed in ItemStatisticData.
 */
namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class AdStatsData
    {
        public string AdSource { get; set; }

        public int AdCount { get; set; }
    }
}
