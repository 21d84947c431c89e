/*
 * Reads and writes values in an INI file through the Windows kernel32 profile functions, using the
 * file at path on each call.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Ini
{
    public class IniFile
    {
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(
            string section, 
            string key,
            string val,
            string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
            string section, 
            string key, 
            string def,
            StringBuilder retVal,
            int size,
            string filePath);

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            // The return value is ignored, so a failed write is not reported.
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        public string IniReadValue(string Section, string Key)
        {
            // Values are read into a buffer of 255 characters, so longer values come back cut
            // short, and a missing key gives the empty default.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }
}
