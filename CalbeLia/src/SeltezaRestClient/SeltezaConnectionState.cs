/*
 * RestCall sends requests to BaseUrl with Token as the bearer; Username is also stored.
 */
namespace SeltezaRestClient
{
    public class SeltezaConnectionState
    {
        public string BaseUrl { get; set; }
        public string Username { get; set; }
        public string Token { get; set; }
    }
}
