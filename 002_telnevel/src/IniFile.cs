/*
 * Reads and writes settings in an INI file through the Windows profile-string calls, with path
 * defaulting to conf.ini beside the executable until SetInitFilePath replaces it. Each typed
 * reader starts from ReadValue, treats an empty result as missing, and returns the given default
 * when the text is missing or fails to convert.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace telnevel
{
    static class IniFile
    {
        public static string path = Application.StartupPath + "/conf.ini";

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);

        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section,
            string key, string def, StringBuilder retVal,
            int size, string filePath);

        public static void SetInitFilePath(string INIPath)
        {
            path = INIPath;
        }

        public static void WriteValue(string Section, string Key, string Value)
        {
            // Creates the folder of path first if it is missing; the file itself is left to
            // WritePrivateProfileString.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                Directory.CreateDirectory(Path.GetDirectoryName(path));

            WritePrivateProfileString(Section, Key, Value, path);
        }

        public static void WriteValue(string Section, string Key, Color color)
        {
            // The HTML form carries no alpha, so alpha goes under a second key, e.g. key Back
            // gives Back and Back.Alpha; half-transparent pure red is stored as #FF0000 and 128.
            string value = ColorTranslator.ToHtml(color);
            WriteValue(Section, Key, value);
            WriteValue(Section, Key + ".Alpha", color.A.ToString());
        }

        public static void WriteBoolValue(string Section, string Key, bool Value)
        {
            IniFile.WriteValue(Section, Key, Value.ToString());
        }

        public static string ReadValue(string Section, string Key)
        {
            // Values that do not fit the 255-character buffer come back truncated; a missing key
            // yields the empty default, which the typed readers treat as absent.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, path);
            return temp.ToString();
        }

        public static Keys ReadKeys(string Section, string Key)
        {
            string v = IniFile.ReadValue(Section, Key);
            try
            {
                KeysConverter cvt = new KeysConverter();
                // Text such as Ctrl+Shift+A converts to combined Keys flags; an empty or
                // unparsable value ends as Keys.None.
                return (Keys)cvt.ConvertFromString(v);
            }
            catch
            {
                return Keys.None;
            }
        }

        public static Color ReadColorValue(string Section, string key, Color defaultValue)
        {
            string value = ReadValue(Section, key);
            if (value != "")
            {
                try
                {
                    // Alpha defaults to 255 when the .Alpha key is missing, so a hand-written
                    // #RRGGBB comes out opaque; an invalid HTML color or an alpha outside 0 to 255
                    // throws and falls back to defaultValue.
                    return Color.FromArgb(ReadIntValue(Section, key + ".Alpha", 255),
                        ColorTranslator.FromHtml(value));
                }
                catch
                {
                }
            }
            return defaultValue;
        }

        public static int ReadIntValue(string Section, string key, int defaultValue)
        {
            string value = ReadValue(Section, key);
            if (value != "")
            {
                try
                {
                    // Text such as 12.5 or 99999999999 fails to convert or overflows, and
                    // defaultValue is returned.
                    return Convert.ToInt32(value);
                }
                catch
                {
                }
            }
            return defaultValue;
        }

        public static bool ReadBoolValue(string Section, string key, bool defaultValue)
        {
            string value = ReadValue(Section, key);
            if (value != "")
            {
                try
                {
                    return Convert.ToBoolean(value);
                }
                catch
                {
                }
            }
            return defaultValue;
        }

        public static string ReadStringValue(string Section, string key, string defaultValue)
        {
            string value = ReadValue(Section, key);
            if (value != "")
            {
                // No conversion can fail here, so only an empty value yields defaultValue.
                return value;
            }
            return defaultValue;
        }

        public static long ReadLongValue(string Section, string key, long defaultValue)
        {
            string value = ReadValue(Section, key);
            if (value != "")
            {
                try
                {
                    return Convert.ToInt64(value);
                }
                catch
                {
                }
            }
            return defaultValue;
        }

        public static float ReadFloatValue(string Section, string key, float defaultValue)
        {
            string value = ReadValue(Section, key);
            if (value != "")
            {
                try
                {
                    // Parsed with the current culture, so if the decimal separator differs from
                    // the one written, this may return defaultValue or a different number.
                    return Convert.ToSingle(value);
                }
                catch
                {
                }
            }
            return defaultValue;
        }
    }
}
