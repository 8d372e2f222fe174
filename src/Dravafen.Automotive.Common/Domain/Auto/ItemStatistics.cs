/*
 * Defines the row types behind ItemStatisticData's groupings, each pairing a key with a Count.
 * ItemStatisticByMakeType keys on a string named Type, like ItemStatisticByType.
 * ItemStatisticByPeriod pairs a DocType with an int Timer. ItemStatisticTotalPrice adds a nullable
 * Price, so a group can show no price rather than 0, and keeps its DocType as a string instead of
 * the DocType type.
 */
namespace Dravafen.Automotive.Common.Domain.Auto
{
    // The groups that ItemStatisticData reports: a key and the count of items under it.

    public class ItemStatisticByDocType
    {
        public DocType DocType { get; set; }
        public int Count { get; set; }
    }

    public class ItemStatisticByType
    {
        public string Type { get; set; }
        public int Count { get; set; }
    }

    public class ItemStatisticByMakeType
    {
        public string Type { get; set; }
        public int Count { get; set; }
    }

    public class ItemStatisticByDealStatus
    {
        public string DealStatus { get; set; }
        public int Count { get; set; }
    }

    public class ItemStatisticByColor
    {
        public string Color { get; set; }
        public int Count { get; set; }
    }

    public class ItemStatisticByYear
    {
        public int Year { get; set; }
        public int Count { get; set; }
    }

    public class ItemStatisticByPeriod
    {
        public DocType DocType { get; set; }
        public int Timer { get; set; }
        public int Count { get; set; }
    }

    public class ItemStatisticTotalPrice
    {
        public string DocType { get; set; }
        public decimal? Price { get; set; }
        public int Count { get; set; }
    }
}
