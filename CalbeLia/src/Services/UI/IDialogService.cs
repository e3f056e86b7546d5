/*
 * Contract for showing a timed toast and a two-button confirmation.
 */
using System.Threading.Tasks;

namespace CalbeLia.Services.UI
{
    public interface IDialogService
    {
        void ShowToast(string message, int durationMs = 3000);
        Task<bool> ShowConfirmAsync(string message, string title, string okText, string cancelText);
    }
}
