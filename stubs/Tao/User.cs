// Plain stand-in for Tao.Platform.Windows.User, the Tao framework's bindings to Windows user32;
// not the real library. GetDC hands back a made-up non-zero device context.
using System;

namespace Tao.Platform.Windows
{
    public static class User
    {
        public static IntPtr GetDC(IntPtr windowHandle)
        {
            return new IntPtr(1);
        }
    }
}
