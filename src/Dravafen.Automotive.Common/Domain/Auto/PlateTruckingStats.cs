/*
 * Holds how many plate trucking records fall under each status, as a list of status and count
 * pairs.
 */
using System.Collections.Generic;
using Dravafen.Common.Collections;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class PlateTruckingStats
    {
        public PlateTruckingStats()
        {
            // Starts as an empty list, so a new instance can be added to or enumerated without a
            // null check.
            CountByStatus = new List<KeyValueEntry<PlateTruckingStatus, int>>();
        }

        public ICollection<KeyValueEntry<PlateTruckingStatus, int>> CountByStatus { get; set; }
    }
}
