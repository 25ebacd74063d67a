// Stand-in for the engine's ImageConversion: real PNG and baseline JPEG encoders for a texture's pixels (blank
// art here, but a valid file of the texture's size), and reading the size from a PNG or JPEG header.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, tex.width);
            WriteBigEndian(header, 4, tex.height);
            header[8] = 8; // bits per channel
            // Always 8-bit RGBA whatever the texture's format, whereas the engine writes other
            // layouts for some formats, such as no alpha channel for an RGB24 texture.
            header[9] = 6; // RGBA
            WriteChunk(png, "IHDR", header);

            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + tex.width * 4];
                // PNG rows run top to bottom; the texture's rows bottom to top.
                for (int y = tex.height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < tex.width; x++)
                    {
                        Color32 c = tex.Pixels[y * tex.width + x];
                        row[1 + x * 4] = c.r;
                        row[2 + x * 4] = c.g;
                        row[3 + x * 4] = c.b;
                        row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBigEndian(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                body[i] = (byte)type[i];
            }
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, (int)Crc32(body));
            s.Write(crc, 0, 4);
        }

        private static uint[] _crcTable;

        private static uint Crc32(byte[] data)
        {
            if (_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                _crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data)
            {
                crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            return new JpegWriter(tex, quality).Encode();
        }

        // Width and height from a PNG (IHDR) or JPEG (SOFn) header.
        internal static bool ReadSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
            {
                width = ReadBigEndian(data, 16, 4);
                height = ReadBigEndian(data, 20, 4);
                return true;
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 9 < data.Length)
            {
                if (data[i] != 0xFF)
                {
                    return false;
                }
                byte marker = data[i + 1];
                int length = ReadBigEndian(data, i + 2, 2);
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = ReadBigEndian(data, i + 5, 2);
                    width = ReadBigEndian(data, i + 7, 2);
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        private static int ReadBigEndian(byte[] data, int offset, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++)
            {
                v = (v << 8) | data[offset + i];
            }
            return v;
        }

        // A baseline JPEG: YCbCr without subsampling, one flat quantization table from the quality, and
        // simple Huffman tables of fixed code lengths (valid, if not the smallest files).
        private sealed class JpegWriter
        {
            private readonly Texture2D _tex;
            private readonly int _quant;
            private readonly MemoryStream _out = new MemoryStream();
            private int _bitBuffer;
            private int _bitCount;
            private static readonly int[] ZigZag =
            {
                0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21,
                28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61,
                54, 47, 55, 62, 63,
            };

            private readonly byte[] _acSymbols = new byte[162];
            private readonly int[] _acCode = new int[256];

            internal JpegWriter(Texture2D tex, int quality)
            {
                _tex = tex;
                quality = Mathf.Clamp(quality, 1, 100);
                // One divisor serves all 64 coefficients: quality 75 gives 1 + 25 / 3 = 9, 100
                // gives 1 and 1 gives 34, so the bytes and file sizes will not match what the
                // engine writes at the same quality.
                _quant = 1 + (100 - quality) / 3;
                // AC symbols: end of block, 16 zeros, then (run, size) for run 0..15 and size 1..10; all 8 bits.
                int n = 0;
                _acSymbols[n++] = 0x00;
                _acSymbols[n++] = 0xF0;
                for (int run = 0; run < 16; run++)
                {
                    for (int size = 1; size <= 10; size++)
                    {
                        _acSymbols[n++] = (byte)((run << 4) | size);
                    }
                }
                for (int i = 0; i < _acSymbols.Length; i++)
                {
                    _acCode[_acSymbols[i]] = i;
                }
            }

            internal byte[] Encode()
            {
                int w = _tex.width;
                int h = _tex.height;
                Marker(0xD8);
                Segment(0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
                byte[] dqt = new byte[65];
                for (int i = 1; i < 65; i++)
                {
                    dqt[i] = (byte)_quant;
                }
                Segment(0xDB, dqt);
                Segment(0xC0, new byte[]
                {
                    8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3,
                    1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0,
                });
                // DC table 0: 12 symbols of 4 bits.
                byte[] dht = new byte[1 + 16 + 12 + 1 + 16 + 162];
                dht[0] = 0x00;
                dht[1 + 3] = 12;
                for (int i = 0; i < 12; i++)
                {
                    dht[17 + i] = (byte)i;
                }
                int a = 29;
                dht[a] = 0x10;
                dht[a + 1 + 7] = 162;
                Array.Copy(_acSymbols, 0, dht, a + 17, 162);
                Segment(0xC4, dht);
                Segment(0xDA, new byte[] { 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0 });

                int[] lastDc = new int[3];
                double[][] block = { new double[64], new double[64], new double[64] };
                for (int by = 0; by < h; by += 8)
                {
                    for (int bx = 0; bx < w; bx += 8)
                    {
                        FillBlocks(bx, by, block);
                        for (int c = 0; c < 3; c++)
                        {
                            EncodeBlock(block[c], ref lastDc[c]);
                        }
                    }
                }
                if (_bitCount > 0)
                {
                    WriteBits((1 << (8 - _bitCount)) - 1, 8 - _bitCount);
                }
                Marker(0xD9);
                return _out.ToArray();
            }

            // JPEG rows run top to bottom; edge blocks repeat the last pixel.
            private void FillBlocks(int bx, int by, double[][] block)
            {
                int w = _tex.width;
                int h = _tex.height;
                for (int y = 0; y < 8; y++)
                {
                    for (int x = 0; x < 8; x++)
                    {
                        int px = Math.Min(bx + x, w - 1);
                        int py = h - 1 - Math.Min(by + y, h - 1);
                        Color32 p = _tex.Pixels[py * w + px];
                        double r = p.r;
                        double g = p.g;
                        double b = p.b;
                        block[0][y * 8 + x] = 0.299 * r + 0.587 * g + 0.114 * b - 128;
                        block[1][y * 8 + x] = -0.168736 * r - 0.331264 * g + 0.5 * b;
                        block[2][y * 8 + x] = 0.5 * r - 0.418688 * g - 0.081312 * b;
                    }
                }
            }

            private void EncodeBlock(double[] pixels, ref int lastDc)
            {
                double[] coef = Dct(pixels);
                int[] q = new int[64];
                for (int i = 0; i < 64; i++)
                {
                    // Baseline JPEG allows at most 10 bits for an AC value.
                    q[i] = Math.Clamp((int)Math.Round(coef[ZigZag[i]] / _quant), i == 0 ? -2047 : -1023, i == 0 ? 2047 : 1023);
                }
                int diff = q[0] - lastDc;
                lastDc = q[0];
                int dcSize = BitSize(diff);
                WriteBits(dcSize, 4);
                WriteValue(diff, dcSize);
                int run = 0;
                for (int i = 1; i < 64; i++)
                {
                    if (q[i] == 0)
                    {
                        run++;
                        continue;
                    }
                    while (run > 15)
                    {
                        WriteBits(_acCode[0xF0], 8);
                        run -= 16;
                    }
                    int size = BitSize(q[i]);
                    WriteBits(_acCode[(run << 4) | size], 8);
                    WriteValue(q[i], size);
                    run = 0;
                }
                if (run > 0)
                {
                    WriteBits(_acCode[0x00], 8);
                }
            }

            private static double[] Dct(double[] p)
            {
                double[] tmp = new double[64];
                double[] result = new double[64];
                for (int y = 0; y < 8; y++)
                {
                    for (int u = 0; u < 8; u++)
                    {
                        double sum = 0;
                        for (int x = 0; x < 8; x++)
                        {
                            sum += p[y * 8 + x] * Math.Cos((2 * x + 1) * u * Math.PI / 16);
                        }
                        tmp[y * 8 + u] = sum * (u == 0 ? Math.Sqrt(0.5) : 1) / 2;
                    }
                }
                for (int u = 0; u < 8; u++)
                {
                    for (int v = 0; v < 8; v++)
                    {
                        double sum = 0;
                        for (int y = 0; y < 8; y++)
                        {
                            sum += tmp[y * 8 + u] * Math.Cos((2 * y + 1) * v * Math.PI / 16);
                        }
                        result[v * 8 + u] = sum * (v == 0 ? Math.Sqrt(0.5) : 1) / 2;
                    }
                }
                return result;
            }

            private static int BitSize(int v)
            {
                v = Math.Abs(v);
                int n = 0;
                while (v > 0)
                {
                    n++;
                    v >>= 1;
                }
                return n;
            }

            // Negative values are written as the one's complement of their magnitude.
            private void WriteValue(int v, int size)
            {
                if (size > 0)
                {
                    WriteBits(v < 0 ? v + (1 << size) - 1 : v, size);
                }
            }

            private void WriteBits(int bits, int count)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    _bitBuffer = (_bitBuffer << 1) | ((bits >> i) & 1);
                    _bitCount++;
                    if (_bitCount == 8)
                    {
                        _out.WriteByte((byte)_bitBuffer);
                        if (_bitBuffer == 0xFF)
                        {
                            _out.WriteByte(0);
                        }
                        _bitBuffer = 0;
                        _bitCount = 0;
                    }
                }
            }

            private void Marker(int code)
            {
                _out.WriteByte(0xFF);
                _out.WriteByte((byte)code);
            }

            private void Segment(int code, byte[] body)
            {
                Marker(code);
                _out.WriteByte((byte)((body.Length + 2) >> 8));
                _out.WriteByte((byte)(body.Length + 2));
                _out.Write(body, 0, body.Length);
            }
        }
    }
}
