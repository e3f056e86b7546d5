using System.Collections.Generic;
using Humanizer;

namespace CalbeLia.Models
{
    public class ProtectedLevelModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public string EntityType { get; set; }
        public int EntityId { get; set; }
        public List<PolicyModel> Policies { get; set; }

        public string EntityTypeForDisplay => EntityType?.Humanize(LetterCasing.Title);

        /// <summary>
        /// A level that comes from something other than the computer itself names where it comes
        /// from, e.g. "Gold (Customer)".
        /// </summary>
        public string NameForDisplay => EntityType == nameof(ProtectableEntityType.Machine) ? Name : $"{Name} ({EntityTypeForDisplay})";
    }

    public enum ProtectableEntityType
    {
        Machine,
        Customer
    }
}
