/*
 * Name, licence text and link of one licence entry.
 */
namespace CalbeLia.Models
{
    public class LicenceModel
    {
        public string Name { get; set; }
        public string Licence { get; set; }
        public string Url { get; set; }
    }
}
