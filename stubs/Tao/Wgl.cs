// Plain stand-in for Tao.Platform.Windows.Wgl, the Tao framework's bindings to the Windows
// OpenGL context calls; not the real library. wglCreateContext hands back a made-up non-zero
// context, and calls return at once.
using System;

namespace Tao.Platform.Windows
{
    public static class Wgl
    {
        public static IntPtr wglCreateContext(IntPtr deviceContext)
        {
            return new IntPtr(1);
        }

        public static bool wglMakeCurrent(IntPtr deviceContext, IntPtr renderingContext)
        {
            return true;
        }
    }
}
