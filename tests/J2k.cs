using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;

namespace RenriVex.Tests
{
    /// <summary>
    /// Makes JPEG 2000 test data: writes a bitmap as an RGBA PAM file and runs Debian's
    /// opj_compress (package libopenjp2-tools) on it, losslessly. PAM rather than PNG, because
    /// opj_compress applies the gamma chunk that GDI+ writes into PNG files and so changes the
    /// colours.
    /// </summary>
    internal static class J2k
    {
        /// <summary>
        /// Returns the bitmap as JPEG 2000 codestream (.j2k) bytes with four components (RGBA).
        /// </summary>
        public static byte[] Encode(Bitmap bmp)
        {
            string name = Path.Combine(Path.GetTempPath(), "j2k-" + Guid.NewGuid().ToString("N"));
            string input = name + ".pam";
            string output = name + ".j2k";
            try
            {
                using (FileStream file = File.Create(input))
                {
                    string header = "P7\nWIDTH " + bmp.Width + "\nHEIGHT " + bmp.Height + "\nDEPTH 4\nMAXVAL 255\nTUPLTYPE RGB_ALPHA\nENDHDR\n";
                    byte[] headerBytes = Encoding.ASCII.GetBytes(header);
                    file.Write(headerBytes, 0, headerBytes.Length);
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        for (int x = 0; x < bmp.Width; x++)
                        {
                            Color pixel = bmp.GetPixel(x, y);
                            file.WriteByte(pixel.R);
                            file.WriteByte(pixel.G);
                            file.WriteByte(pixel.B);
                            file.WriteByte(pixel.A);
                        }
                    }
                }
                // opj_compress wants 2^(resolutions-1) <= the smaller side; its default of 6
                // resolutions fails on images under 32 pixels.
                int resolutions = 1;
                while (resolutions < 6 && (1 << resolutions) <= Math.Min(bmp.Width, bmp.Height))
                {
                    resolutions++;
                }
                ProcessStartInfo info = new ProcessStartInfo("opj_compress", "-i \"" + input + "\" -o \"" + output + "\" -n " + resolutions);
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                using (Process process = Process.Start(info))
                {
                    System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
                    string messages = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    messages += errors.Result;
                    if (process.ExitCode != 0 || !File.Exists(output))
                    {
                        throw new Exception("opj_compress failed: " + messages.Trim());
                    }
                }
                return File.ReadAllBytes(output);
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }
    }
}
