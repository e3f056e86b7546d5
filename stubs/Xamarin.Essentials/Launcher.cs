// Stand-in for Xamarin.Essentials' Launcher: addresses the app hands to the stand-in phone's browser, kept in order.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        static readonly List<string> openedUris = new List<string>();

        public static IReadOnlyList<string> OpenedUris => openedUris;

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            openedUris.Add(uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }
}
