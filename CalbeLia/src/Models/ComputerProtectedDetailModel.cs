/*
 * Pairs a computer with a ProtectedLevelModel value.
 */
namespace CalbeLia.Models
{
    public class ComputerProtectedDetailModel
    {
        public ComputerModel Computer { get; set; }
        public ProtectedLevelModel ProtectedLevel { get; set; }
    }
}
