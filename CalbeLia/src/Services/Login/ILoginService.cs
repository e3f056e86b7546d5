/*
 * Contract for signing in and out, reading the stored connection state and the signed-in user.
 * Sign-in returns a success flag and a message for the user.
 */
using System.Threading.Tasks;
using CalbeLia.Models;
using SeltezaRestClient;

namespace CalbeLia.Services.Login
{
    public interface ILoginService
    {
        Task<(bool isSuccessful, string message)> SignInAsync(string url, string username, string password);
        Task<SeltezaConnectionState> GetCurrentConnectionState();
        Task<UserModel> GetLoggedInUserAsync();
        Task SignOutAsync();
    }
}
