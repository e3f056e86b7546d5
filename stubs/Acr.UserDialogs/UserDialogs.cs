// Stand-in for the Acr.UserDialogs package: toasts and confirm dialogs shown and answered on the stand-in phone.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImpl();
    }

    public class ConfirmConfig
    {
        public string Message { get; set; }

        public string Title { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }
    }

    /// <summary>The dialogs as the stand-in phone's screen holds them.</summary>
    public class UserDialogsImpl : IUserDialogs
    {
        readonly List<string> toasts = new List<string>();
        TaskCompletionSource<bool> confirmAnswer;

        /// <summary>Toasts on the screen, newest last.</summary>
        public IReadOnlyList<string> Toasts => toasts;

        /// <summary>The confirm dialog waiting for an answer, or null.</summary>
        public ConfirmConfig OpenConfirm { get; private set; }

        public IDisposable Toast(string message, TimeSpan? dismissTimer = null)
        {
            toasts.Add(message);
            return new Dismissal(() => toasts.Remove(message));
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            OpenConfirm = new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "OK", CancelText = cancelText ?? "Cancel" };
            confirmAnswer = new TaskCompletionSource<bool>();
            cancelToken?.Register(() => AnswerConfirm(false));
            return confirmAnswer.Task;
        }

        /// <summary>Taps the open confirm dialog's OK (true) or Cancel (false) button.</summary>
        public void AnswerConfirm(bool ok)
        {
            var answer = confirmAnswer;
            OpenConfirm = null;
            confirmAnswer = null;
            answer?.SetResult(ok);
        }

        sealed class Dismissal : IDisposable
        {
            readonly Action dismiss;

            public Dismissal(Action dismiss) => this.dismiss = dismiss;

            public void Dispose() => dismiss();
        }
    }
}
