/*
 * Holds a user's display name and the IsMsp flag.
 */
namespace CalbeLia.Models
{
    public class UserModel
    {
        public string DisplayName { get; set; }
        public bool IsMsp { get; set; }
    }
}
