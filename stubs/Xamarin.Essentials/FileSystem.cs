// Stand-in for Xamarin.Essentials' FileSystem: the app's data folder, which the stand-in phone points at its own folder.
using System;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }
}
