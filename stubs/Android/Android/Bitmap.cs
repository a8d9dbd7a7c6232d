// Stands in for Mono.Android's Android.Graphics.Bitmap and BitmapFactory; SkiaSharp decodes the image.
using System;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>The decoded image, or null when the bytes are no image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var imagen = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length)))
                return imagen == null ? null : new Bitmap(imagen.Width, imagen.Height);
        }
    }
}
