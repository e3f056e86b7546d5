// Stand-in for Xamarin.Essentials' SecureStorage: key/value pairs kept in secure_storage.json under FileSystem.AppDataDirectory.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object fileLock = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "secure_storage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (fileLock)
            {
                Read().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        /// <summary>
        /// Xamarin.Essentials throws ArgumentNullException for a null or whitespace key or a null
        /// value; this stub stores a null value and accepts a whitespace key.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (fileLock)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }

            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (fileLock)
            {
                var values = Read();
                if (!values.Remove(key))
                {
                    return false;
                }

                Write(values);
                return true;
            }
        }

        public static void RemoveAll()
        {
            lock (fileLock)
            {
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
        }

        static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        static void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
