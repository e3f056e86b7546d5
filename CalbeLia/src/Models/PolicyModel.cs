/*
 * A backup policy's settings: its paths, type id and warning threshold in hours, plus flags.
 * IsWithinThreshold is nullable, so it has a third state besides true and false.
 */
using System;
using System.Collections.Generic;

namespace CalbeLia.Models
{
    public class PolicyModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<string> Paths { get; set; }
        public int PolicyTypeId { get; set; }
        public int WarningThresholdHours { get; set; }
        public bool? IsWithinThreshold { get; set; }
        public bool IsFileProtect { get; set; }
        public bool IsImmediate { get; set; }

        public string PathListText => Paths.Concat("\n");
    }
}
