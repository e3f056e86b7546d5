/*
 * Shows toasts and confirmation prompts through Acr.UserDialogs. The toast duration is in
 * milliseconds, 3000 by default, which is three seconds. The confirm task completes with the
 * user's choice.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace CalbeLia.Services.UI
{
    public class DialogService : IDialogService
    {
        public void ShowToast(string message, int durationMs = 3000)
        {
            UserDialogs.Instance.Toast(message, TimeSpan.FromMilliseconds(durationMs));
        }

        public Task<bool> ShowConfirmAsync(string message, string title, string okText, string cancelText)
        {
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);
        }
    }
}
