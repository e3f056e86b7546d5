/*
 * Dashboard figures: computer count, consumed capacity, the count for each traffic-light colour,
 * and when they were last updated.
 */
using System;

namespace CalbeLia.Models
{
    public class DashboardModel
    {
        public long ComputerCount { get; set; }
        public ByteValue ConsumedCapacity { get; set; }
        public long GreenTrafficLight { get; set; }
        public long AmberTrafficLight { get; set; }
        public long RedTrafficLight { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
