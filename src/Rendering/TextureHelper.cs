using System;
using System.Drawing;
using System.Drawing.Imaging;
using Tao.OpenGl;

namespace RenriVex.Rendering
{
    /// <summary>
    /// Turns decoded images into OpenGL textures for the 3D viewer.
    /// </summary>
    public static class TextureHelper
    {
        /// <summary>
        /// Uploads the bitmap as a new 2D texture with linear filtering and returns its GL name,
        /// or 0 ("no texture") for a null bitmap. Needs the viewer's GL context to be current.
        /// The bitmap is read as 32-bit ARGB, which lies in memory as BGRA, top row first.
        /// </summary>
        public static int LoadBitmapToOpenGl(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return 0;
            }

            int texture;
            Gl.glGenTextures(1, out texture);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, texture);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);

            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, bitmap.Width, bitmap.Height, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return texture;
        }
    }
}
