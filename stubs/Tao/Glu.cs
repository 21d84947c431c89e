// Plain stand-in for Tao.OpenGl.Glu, the GLU bindings of the Tao framework; not the real
// library. Calls return at once and go into the same call log as Gl (Gl.Calls).
namespace Tao.OpenGl
{
    public static class Glu
    {
        public static void gluPerspective(double fovy, double aspect, double zNear, double zFar)
        {
            Gl.Record("gluPerspective", fovy, aspect, zNear, zFar);
        }
    }
}
