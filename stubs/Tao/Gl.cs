// Plain stand-in for Tao.OpenGl.Gl, the OpenGL bindings of the Tao framework; not the real
// library. No renderer is behind it: every call returns at once and is written to a call log
// (Calls / ClearCalls) that a test can read. Only the members the project calls are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Tao.OpenGl
{
    public static class Gl
    {
        public const int GL_DEPTH_BUFFER_BIT = 0x00000100;
        public const int GL_COLOR_BUFFER_BIT = 0x00004000;
        public const int GL_QUADS = 0x0007;
        public const int GL_CCW = 0x0901;
        public const int GL_LEQUAL = 0x0203;
        public const int GL_CULL_FACE = 0x0B44;
        public const int GL_DEPTH_TEST = 0x0B71;
        public const int GL_PERSPECTIVE_CORRECTION_HINT = 0x0C50;
        public const int GL_TEXTURE_2D = 0x0DE1;
        public const int GL_UNSIGNED_BYTE = 0x1401;
        public const int GL_NICEST = 0x1102;
        public const int GL_MODELVIEW = 0x1700;
        public const int GL_PROJECTION = 0x1701;
        public const int GL_RGBA = 0x1908;
        public const int GL_SMOOTH = 0x1D01;
        public const int GL_LINEAR = 0x2601;
        public const int GL_TEXTURE_MAG_FILTER = 0x2800;
        public const int GL_TEXTURE_MIN_FILTER = 0x2801;
        public const int GL_BGRA = 0x80E1;

        private static readonly List<string> calls = new List<string>();
        private static int lastTexture = 0;

        /// <summary>
        /// A copy of the calls received so far, oldest first, e.g. "glBegin(7)".
        /// </summary>
        public static string[] Calls
        {
            get
            {
                lock (calls)
                {
                    return calls.ToArray();
                }
            }
        }

        public static void ClearCalls()
        {
            lock (calls)
            {
                calls.Clear();
            }
        }

        internal static void Record(string name, params object[] args)
        {
            string[] text = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                text[i] = Convert.ToString(args[i], CultureInfo.InvariantCulture);
            }
            string line = name + "(" + string.Join(", ", text) + ")";
            lock (calls)
            {
                calls.Add(line);
            }
        }

        public static void glBegin(int mode)
        {
            Record("glBegin", mode);
        }

        public static void glEnd()
        {
            Record("glEnd");
        }

        public static void glVertex3f(float x, float y, float z)
        {
            Record("glVertex3f", x, y, z);
        }

        public static void glTexCoord2f(float s, float t)
        {
            Record("glTexCoord2f", s, t);
        }

        public static void glColor3f(float red, float green, float blue)
        {
            Record("glColor3f", red, green, blue);
        }

        public static void glColor4f(float red, float green, float blue, float alpha)
        {
            Record("glColor4f", red, green, blue, alpha);
        }

        public static void glPushMatrix()
        {
            Record("glPushMatrix");
        }

        public static void glPopMatrix()
        {
            Record("glPopMatrix");
        }

        public static void glLoadIdentity()
        {
            Record("glLoadIdentity");
        }

        public static void glMatrixMode(int mode)
        {
            Record("glMatrixMode", mode);
        }

        public static void glTranslatef(float x, float y, float z)
        {
            Record("glTranslatef", x, y, z);
        }

        public static void glRotatef(float angle, float x, float y, float z)
        {
            Record("glRotatef", angle, x, y, z);
        }

        public static void glRotated(double angle, double x, double y, double z)
        {
            Record("glRotated", angle, x, y, z);
        }

        public static void glScalef(float x, float y, float z)
        {
            Record("glScalef", x, y, z);
        }

        public static void glClear(int mask)
        {
            Record("glClear", mask);
        }

        public static void glClearColor(float red, float green, float blue, float alpha)
        {
            Record("glClearColor", red, green, blue, alpha);
        }

        public static void glClearDepth(double depth)
        {
            Record("glClearDepth", depth);
        }

        public static void glFlush()
        {
            Record("glFlush");
        }

        public static void glShadeModel(int mode)
        {
            Record("glShadeModel", mode);
        }

        public static void glEnable(int cap)
        {
            Record("glEnable", cap);
        }

        public static void glFrontFace(int mode)
        {
            Record("glFrontFace", mode);
        }

        public static void glDepthFunc(int func)
        {
            Record("glDepthFunc", func);
        }

        public static void glHint(int target, int mode)
        {
            Record("glHint", target, mode);
        }

        public static void glViewport(int x, int y, int width, int height)
        {
            Record("glViewport", x, y, width, height);
        }

        /// <summary>
        /// Hands out one new texture name, counting up from 1.
        /// </summary>
        public static void glGenTextures(int n, out int textures)
        {
            // The count n is only logged: one name is made whatever n is, whereas real OpenGL
            // writes n names. Names handed out here are never freed or reused.
            textures = Interlocked.Increment(ref lastTexture);
            Record("glGenTextures", n, textures);
        }

        public static void glBindTexture(int target, int texture)
        {
            // Nothing is bound and no state is kept. Real OpenGL makes the texture current for the
            // glTexParameteri and glTexImage2D calls that follow.
            Record("glBindTexture", target, texture);
        }

        public static void glTexParameteri(int target, int pname, int param)
        {
            Record("glTexParameteri", target, pname, param);
        }

        public static void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, IntPtr pixels)
        {
            // The pixels are never read, and only the pointer's value is logged. Real OpenGL
            // copies the image data during this call, which is why callers may unlock the bitmap
            // right after it.
            Record("glTexImage2D", target, level, internalformat, width, height, border, format, type, pixels);
        }
    }
}
