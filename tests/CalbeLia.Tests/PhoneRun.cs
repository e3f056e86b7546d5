using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using ZXing;
using ZXing.Common;

namespace CalbeLia.Tests
{
    /// <summary>
    /// The stand-in phone as the README starts it, `dotnet Phone.dll --data DIR [--tablet]`, with the commands on its
    /// standard input. Each run is a fresh process, so each is one start of the app; a run with the same DIR is the next start.
    /// </summary>
    public static class PhoneRun
    {
        /// <summary>
        /// The screens the phone showed: the first after the start, then one after each command. A step that is a
        /// <see cref="Func{Task}"/> runs once the screen before it is shown, e.g. to change the server under the app.
        /// </summary>
        public static async Task<string[]> Run(string dataDir, bool tablet, params object[] steps)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Phone.dll"), "--data", dataDir }.Concat(tablet ? new[] { "--tablet" } : Array.Empty<string>()))
            {
                start.ArgumentList.Add(arg);
            }
            using var phone = Process.Start(start);
            try
            {
                return await Drive(phone, steps);
            }
            finally
            {
                if (!phone.HasExited) phone.Kill(true);
            }
        }

        private static async Task<string[]> Drive(Process phone, object[] steps)
        {
            var errors = phone.StandardError.ReadToEndAsync();
            var transcript = new StringBuilder();
            foreach (var step in steps)
            {
                if (step is Func<Task> action)
                {
                    // An unknown command is answered with the help line at once: seen, the screen before it is complete.
                    phone.StandardInput.WriteLine("?");
                    for (string line; (line = await phone.StandardOutput.ReadLineAsync()) != "> ?" && line != null;)
                    {
                        transcript.Append(line).Append('\n');
                    }
                    await phone.StandardOutput.ReadLineAsync();
                    await action();
                }
                else
                {
                    phone.StandardInput.WriteLine(step);
                }
            }
            phone.StandardInput.Close();
            transcript.Append(await phone.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromMinutes(2)));
            var text = transcript.ToString().ReplaceLineEndings("\n");
            await phone.WaitForExitAsync();
            // A command the screen could not take ("! ...") or a crash on the main thread ("!! crash") fails the run.
            if (phone.ExitCode != 0 || Regex.IsMatch(text, "^!", RegexOptions.Multiline))
            {
                Assert.Fail($"the phone run failed:\n{text}\n{await errors}");
            }
            return Regex.Split(text, @"^> .*\n", RegexOptions.Multiline);
        }

        /// <summary>Writes the text as a QR code in an 8-bit greyscale PNG file, the stand-in camera's image.</summary>
        public static string QrPng(string path, string text)
        {
            var image = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 300, Height = 300 } }.Write(text);
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                for (var y = 0; y < image.Height; y++)
                {
                    zlib.WriteByte(0); // filter: none
                    for (var x = 0; x < image.Width; x++)
                    {
                        zlib.WriteByte(image.Pixels[(y * image.Width + x) * 4]); // BGRA, black or white
                    }
                }
            }
            using var png = File.Create(path);
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(image.Width).Concat(BigEndian(image.Height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return path;
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var crc = ~typed.Aggregate(~0u, (c, b) => Enumerable.Range(0, 8).Aggregate(c ^ b, (r, _) => (r >> 1) ^ (0xEDB88320u & (0u - (r & 1)))));
            png.Write(BigEndian(data.Length));
            png.Write(typed);
            png.Write(BigEndian((int)crc));
        }

        private static byte[] BigEndian(int value) => BitConverter.GetBytes(value).Reverse().ToArray();
    }
}
