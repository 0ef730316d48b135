/*
 * Stands in for the camera device (Unity's WebCamTexture). The camera "sees" the image file last
 * given to SetImage (the host's typed `camera FILE`): a PNG, 8-bit RGB/RGBA/grey(+alpha) or
 * 1/2/4/8-bit grey/palette, not interlaced. A playing camera delivers a new frame when it starts
 * and whenever a new image is set (didUpdateThisFrame is true in that frame, and width/height
 * are the frame's from then on); GetPixels32 gives the frame bottom row first, as Unity does.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public partial class WebCamTexture : Texture
    {
        private static readonly object imageLock = new object();
        private static Color32[] image;
        private static int imageWidth, imageHeight, imageVersion;

        private bool playing;
        private int seenVersion = -1;
        private int updateFrame = -1;
        private Color32[] frame;

        public WebCamTexture()
        {
            width = height = 16; // until the first frame, as the engine reports
        }

        /// <summary>Puts the image in this file in front of the camera (null: nothing).</summary>
        public static void SetImage(string file)
        {
            Color32[] pixels = null;
            int w = 0, h = 0;
            if (!string.IsNullOrEmpty(file))
            {
                pixels = Png.Decode(File.ReadAllBytes(file), out w, out h);
            }
            lock (imageLock)
            {
                image = pixels;
                imageWidth = w;
                imageHeight = h;
                imageVersion++;
            }
        }

        public bool isPlaying { get { return playing; } }

        /// <summary>
        /// Frames arrive only when this or GetPixels32 calls Refresh, not on their own as in Unity;
        /// the first query after a new SetImage or Play marks the current frame as updated.
        /// </summary>
        public bool didUpdateThisFrame { get { Refresh(); return updateFrame == Time.frameCount; } }

        public void Play()
        {
            if (!playing)
            {
                playing = true;
                // Opens no device, unlike Unity; resetting seenVersion makes the next Refresh take
                // the image already set as a fresh frame.
                seenVersion = -1;
            }
        }

        public void Stop()
        {
            playing = false;
            frame = null;
        }

        public Color32[] GetPixels32()
        {
            Refresh();
            Color32[] copy = new Color32[width * height];
            if (frame != null)
            {
                Array.Copy(frame, copy, copy.Length);
            }
            return copy;
        }

        private void Refresh()
        {
            if (!playing)
            {
                return;
            }
            lock (imageLock)
            {
                if (seenVersion != imageVersion)
                {
                    seenVersion = imageVersion;
                    updateFrame = Time.frameCount;
                    frame = image;
                    if (image != null)
                    {
                        width = imageWidth;
                        height = imageHeight;
                    }
                }
            }
        }

        // A plain PNG decoder: zlib data through DeflateStream, scanline filters undone.
        private static class Png
        {
            public static Color32[] Decode(byte[] data, out int width, out int height)
            {
                if (data.Length < 8 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                {
                    throw new InvalidDataException("not a PNG file");
                }
                int pos = 8, depth = 0, colorType = 0;
                width = height = 0;
                byte[] palette = null, alpha = null;
                MemoryStream idat = new MemoryStream();
                while (pos + 8 <= data.Length)
                {
                    int length = BigEndian(data, pos);
                    string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    int start = pos + 8;
                    if (type == "IHDR")
                    {
                        width = BigEndian(data, start);
                        height = BigEndian(data, start + 4);
                        depth = data[start + 8];
                        colorType = data[start + 9];
                        if (data[start + 12] != 0)
                        {
                            throw new InvalidDataException("interlaced PNG is not supported");
                        }
                    }
                    else if (type == "PLTE")
                    {
                        palette = new byte[length];
                        Array.Copy(data, start, palette, 0, length);
                    }
                    else if (type == "tRNS")
                    {
                        alpha = new byte[length];
                        Array.Copy(data, start, alpha, 0, length);
                    }
                    else if (type == "IDAT")
                    {
                        idat.Write(data, start, length);
                    }
                    else if (type == "IEND")
                    {
                        break;
                    }
                    pos = start + length + 4;
                }

                int channels = colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 1;
                if ((channels > 1 && depth != 8) || depth > 8)
                {
                    throw new InvalidDataException("PNG colour type " + colorType + " with depth " + depth + " is not supported");
                }
                int bpp = Math.Max(1, channels * depth / 8);
                int stride = (width * channels * depth + 7) / 8;
                byte[] raw = new byte[(stride + 1) * height];
                idat.Position = 2; // zlib header
                using (DeflateStream inflate = new DeflateStream(idat, CompressionMode.Decompress))
                {
                    int read = 0, n;
                    while (read < raw.Length && (n = inflate.Read(raw, read, raw.Length - read)) > 0)
                    {
                        read += n;
                    }
                }

                Color32[] pixels = new Color32[width * height];
                byte[] prev = new byte[stride], line = new byte[stride];
                for (int y = 0; y < height; y++)
                {
                    int filter = raw[y * (stride + 1)];
                    Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                        int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
                        line[i] = (byte)(line[i] + add);
                    }
                    int row = (height - 1 - y) * width; // bottom row first
                    for (int x = 0; x < width; x++)
                    {
                        pixels[row + x] = Pixel(line, x, depth, colorType, palette, alpha);
                    }
                    byte[] t = prev; prev = line; line = t;
                }
                return pixels;
            }

            private static Color32 Pixel(byte[] line, int x, int depth, int colorType, byte[] palette, byte[] alpha)
            {
                switch (colorType)
                {
                    case 2: return new Color32(line[x * 3], line[x * 3 + 1], line[x * 3 + 2], 255);
                    case 4: return new Color32(line[x * 2], line[x * 2], line[x * 2], line[x * 2 + 1]);
                    case 6: return new Color32(line[x * 4], line[x * 4 + 1], line[x * 4 + 2], line[x * 4 + 3]);
                }
                int bit = x * depth;
                int v = (line[bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
                if (colorType == 3)
                {
                    byte a = alpha != null && v < alpha.Length ? alpha[v] : (byte)255;
                    return new Color32(palette[v * 3], palette[v * 3 + 1], palette[v * 3 + 2], a);
                }
                byte g = (byte)(v * 255 / ((1 << depth) - 1));
                return new Color32(g, g, g, 255);
            }

            private static int Paeth(int a, int b, int c)
            {
                int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
            }

            private static int BigEndian(byte[] d, int i)
            {
                return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
            }
        }
    }
}
