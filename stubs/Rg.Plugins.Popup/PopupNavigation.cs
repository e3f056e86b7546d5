// Stand-in for the Rg.Plugins.Popup package: the popup stack shown over the app's pages on the stand-in phone.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        sealed class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack;

            /// <summary>
            /// The animate argument is ignored and the task is already complete, in this stub,
            /// where the real package waits for the popup's animation.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                // The popup joins the app's element tree so app resources and lookups reach it.
                if (page.Parent == null)
                {
                    page.Parent = Application.Current;
                }

                stack.Add(page);
                ((IPageController)page).SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (stack.Count == 0)
                {
                    throw new InvalidOperationException("No popup is open.");
                }

                var page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                ((IPageController)page).SendDisappearing();
                if (page.Parent == Application.Current)
                {
                    page.Parent = null;
                }

                return Task.CompletedTask;
            }
        }
    }
}
