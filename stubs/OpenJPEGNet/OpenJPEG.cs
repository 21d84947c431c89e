// Stand-in for the OpenJPEGNet wrapper around the OpenJPEG library; not the real library. It
// hands the JPEG 2000 data on to Debian's opj_decompress (package libopenjp2-tools), which must
// be on the PATH, and loads the PNG it writes.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;

namespace OpenJPEGNet
{
    public static class OpenJPEG
    {
        /// <summary>
        /// Decodes a JPEG 2000 codestream (.j2k) or JP2 file (.jp2) into a Bitmap that holds no
        /// file open. Throws when the tool fails or writes no image.
        /// </summary>
        public static Image DecodeToImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("No JPEG 2000 data to decode");
            }
            string name = Path.Combine(Path.GetTempPath(), "openjpeg-" + Guid.NewGuid().ToString("N"));
            string input = name + (IsJp2(data) ? ".jp2" : ".j2k");
            string output = name + ".png";
            try
            {
                File.WriteAllBytes(input, data);
                ProcessStartInfo info = new ProcessStartInfo("opj_decompress", "-i \"" + input + "\" -o \"" + output + "\"");
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                info.CreateNoWindow = true;
                string messages;
                int exitCode;
                using (Process process = Process.Start(info))
                {
                    System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
                    messages = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    messages += errors.Result;
                    exitCode = process.ExitCode;
                }
                if (exitCode != 0 || !File.Exists(output))
                {
                    throw new Exception("opj_decompress could not decode the JPEG 2000 data: " + messages.Trim());
                }
                // The image reads from a stream over the bytes, not the file, so the file can go.
                // The stream is left open for the image's lifetime, as GDI+ asks. A copy through
                // new Bitmap(image) would not do: GDI+ stores pixels premultiplied, so a copy shifts
                // the colour of half-transparent pixels by one.
                return Image.FromStream(new MemoryStream(File.ReadAllBytes(output)));
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }

        // A JP2 file starts with its signature box; anything else is taken as a raw codestream,
        // which starts FF 4F FF 51.
        private static bool IsJp2(byte[] data)
        {
            byte[] signature = { 0x00, 0x00, 0x00, 0x0C, 0x6A, 0x50, 0x20, 0x20, 0x0D, 0x0A, 0x87, 0x0A };
            if (data.Length < signature.Length)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[i] != signature[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
