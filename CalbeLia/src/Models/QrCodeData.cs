/*
 * Holds an API URL and user id read from a QR code.
 */
namespace CalbeLia.Models
{
    public class QrCodeData
    {
        public string ApiUrl { get; set; }
        public string UserId { get; set; }
    }
}
