// Stand-in camera image for the ZXing.Net.Mobile.Forms package: reads a non-interlaced 8-bit greyscale, RGB or RGBA PNG file.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace ZXing.Net.Mobile.Forms
{
    static class PngImage
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static LuminanceSource Read(string path)
        {
            int width = 0, height = 0, channels = 0;
            var compressed = new MemoryStream();
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (!reader.ReadBytes(8).SequenceEqual(Signature))
                {
                    throw new InvalidDataException(path + " is not a PNG file.");
                }

                while (true)
                {
                    var length = ReadInt(reader.ReadBytes(4), 0);
                    var type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    var data = reader.ReadBytes(length);
                    reader.ReadBytes(4); // CRC
                    if (type == "IHDR")
                    {
                        width = ReadInt(data, 0);
                        height = ReadInt(data, 4);
                        channels = data[9] == 0 ? 1 : data[9] == 2 ? 3 : data[9] == 6 ? 4 : 0;
                        if (data[8] != 8 || channels == 0 || data[12] != 0)
                        {
                            throw new NotSupportedException(path + ": only non-interlaced 8-bit greyscale, RGB and RGBA PNG files are read.");
                        }
                    }
                    else if (type == "IDAT")
                    {
                        compressed.Write(data, 0, data.Length);
                    }
                    else if (type == "IEND")
                    {
                        break;
                    }
                }
            }

            var stride = width * channels;
            var raw = new byte[(stride + 1) * height];
            compressed.Position = 2; // zlib header
            using (var inflater = new DeflateStream(compressed, CompressionMode.Decompress))
            {
                for (int read = 0, n; read < raw.Length; read += n)
                {
                    n = inflater.Read(raw, read, raw.Length - read);
                    if (n == 0)
                    {
                        throw new EndOfStreamException(path + ": image data ends early.");
                    }
                }
            }

            var pixels = new byte[stride * height];
            for (var y = 0; y < height; y++)
            {
                var filter = raw[y * (stride + 1)];
                var source = y * (stride + 1) + 1;
                var row = y * stride;
                for (var x = 0; x < stride; x++)
                {
                    int left = x >= channels ? pixels[row + x - channels] : 0;
                    int up = y > 0 ? pixels[row - stride + x] : 0;
                    int upLeft = x >= channels && y > 0 ? pixels[row - stride + x - channels] : 0;
                    int predictor = filter == 1 ? left
                        : filter == 2 ? up
                        : filter == 3 ? (left + up) / 2
                        : filter == 4 ? Paeth(left, up, upLeft)
                        : 0;
                    pixels[row + x] = (byte)(raw[source + x] + predictor);
                }
            }

            var format = channels == 1 ? RGBLuminanceSource.BitmapFormat.Gray8
                : channels == 3 ? RGBLuminanceSource.BitmapFormat.RGB24
                : RGBLuminanceSource.BitmapFormat.RGBA32;
            return new RGBLuminanceSource(pixels, width, height, format);
        }

        static int ReadInt(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
