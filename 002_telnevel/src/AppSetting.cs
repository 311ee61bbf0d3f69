/*
 * Exposes the program's settings as static properties backed by IniFile, using a "Switch" section
 * for on/off flags and a "Data" section for values. Most getters read the file on every access,
 * and most setters write straight through to it. ScaleAnnotationsWithDpi and ShowColorNameEnable
 * instead keep an in-memory copy that is loaded on the first read and refreshed by their setters.
 * The nested ShortcutKey type turns a hotkey string such as "Ctrl+D" into modifier flags plus one
 * key and back again, and ScreenshotHotKey uses it to store the hotkey as text.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace telnevel
{
    public static class AppSetting
    {
        public static bool HotKeyEnable
        {
            // The third argument is the value returned when the file has no entry, so hotkeys
            // count as enabled until something turns them off.
            get { return IniFile.ReadBoolValue("Switch", "HotKeyEnable", true); }
            set { IniFile.WriteBoolValue("Switch", "HotKeyEnable", value); }
        }

        public static bool AutoSaveEnable
        {
            get { return IniFile.ReadBoolValue("Switch", "AutoSaveEnable", false); }
            set { IniFile.WriteBoolValue("Switch", "AutoSaveEnable", value); }
        }

        public static bool TelemetryEnabled
        {
            get { return IniFile.ReadBoolValue("Switch", "TelemetryEnabled", true); }
            set { IniFile.WriteBoolValue("Switch", "TelemetryEnabled", value); }
        }

        private static bool m_ScaleAnnotationsWithDpi = true;
        // calling ReadBoolValue() every time is too time-consuming, thus
        // make it a mirrored variable
        private static bool m_InitScaleAnnotationsWithDpi = false;
        /// <summary>
        /// After the first get, changes made to the file by other code are not seen here; only this
        /// property's setter refreshes the copy.
        /// </summary>
        public static bool ScaleAnnotationsWithDpi
        {
            get
            {
                if( !m_InitScaleAnnotationsWithDpi )
                {
                    m_ScaleAnnotationsWithDpi = IniFile.ReadBoolValue("Switch", "ScaleAnnotationsWithDpi", true);
                    m_InitScaleAnnotationsWithDpi = true;
                }
                return m_ScaleAnnotationsWithDpi;
            }
            // Writes the file and the mirror together and marks the mirror as loaded, so a set
            // before any get skips the file read.
            set { IniFile.WriteBoolValue("Switch", "ScaleAnnotationsWithDpi", value); m_ScaleAnnotationsWithDpi = value; m_InitScaleAnnotationsWithDpi = true; }
        }

        public static string AutoSaveFilename
        {
            // With no stored value the getter returns the desktop folder path, not a file name.
            get { return IniFile.ReadStringValue("Data", "AutoSaveFilename", Environment.GetFolderPath(Environment.SpecialFolder.Desktop)); }
            set { IniFile.WriteValue("Data", "AutoSaveFilename", value); }
        }

        public static bool RemenberRegionEnable
        {
            get { return IniFile.ReadBoolValue("Switch", "RemenberRegionEnable", false); }
            set { IniFile.WriteBoolValue("Switch", "RemenberRegionEnable", value); }
        }

        private static bool m_ShowColorNameEnable = false;
        // calling ReadBoolValue() every time is too time-consuming, thus
        // make it a mirrored variable
        private static bool m_InitShowColorNameEnable = false;
        /// <summary>
        /// Uses the same lazy mirror as ScaleAnnotationsWithDpi, but the default here is false.
        /// </summary>
        public static bool ShowColorNameEnable
        {
            get
            {
                if (!m_InitShowColorNameEnable)
                {
                    m_ShowColorNameEnable = IniFile.ReadBoolValue("Switch", "ShowColorNameEnable", false);
                    m_InitShowColorNameEnable = true;
                }
                return m_ShowColorNameEnable;
            }
            set
            {
                IniFile.WriteBoolValue("Switch", "ShowColorNameEnable", value);
                m_ShowColorNameEnable = value;
                m_InitShowColorNameEnable = true;
            }
        }

        /// <summary>
        /// Holds one hotkey as four modifier flags and a single key in Alphabel.
        /// </summary>
        public class ShortcutKey
        { 
            public bool Ctrl;
            public bool Alt;
            public bool Shift;
            public bool Win;
            public Keys Alphabel;

            public ShortcutKey()
            {
                Ctrl = false;
                Alt = false;
                Shift = false;
                Win = false;
                // The default is Keys.D with no modifiers; FromString starts from this, so a
                // string that names only modifiers keeps D as its key.
                Alphabel = Keys.D;

                return;
            }

            public ShortcutKey( bool ctrl, bool alt, bool shift, bool win, string alphabel )
            {
                Ctrl = ctrl;
                Alt = alt;
                Shift = shift;
                Win = win;

                KeysConverter keysConverter = new KeysConverter();
                // The key name is parsed by KeysConverter, so for example "F5" gives Keys.F5.
                Alphabel = (Keys)keysConverter.ConvertFromString(alphabel);
            }

            public ShortcutKey( ShortcutKey other )
            {
                Ctrl = other.Ctrl;
                Alt = other.Alt;
                Shift = other.Shift;
                Win = other.Win;
                Alphabel = other.Alphabel;
            }

            public static System.Windows.Forms.Keys StrToKeys(string str)
            {
                KeysConverter keysConverter = new KeysConverter();
                return (Keys)keysConverter.ConvertFromString(str);
            }

            /// <summary>
            /// Splits on '+' and matches the four modifier names exactly. Any other non-empty token
            /// becomes the key, and a later key token overwrites an earlier one. For example,
            /// "Ctrl+Shift+S" gives Ctrl and Shift true with Alphabel Keys.S, while "Ctrl+" splits
            /// into "Ctrl" and an empty token that is skipped, leaving the default D.
            /// </summary>
            public static ShortcutKey FromString(String str)
            {
                ShortcutKey to_return = new ShortcutKey();

                String[] tokens = str.Split('+');

                foreach (String token in tokens)
                {
                    if (token == "Ctrl")
                    {
                        to_return.Ctrl = true;
                    }
                    else if (token == "Alt")
                    {
                        to_return.Alt = true;
                    }
                    else if (token == "Shift")
                    {
                        to_return.Shift = true;
                    }
                    else if (token == "Win")
                    {
                        to_return.Win = true;
                    }
                    else if (token.Length > 0) // Alphabel part
                    {
                        KeysConverter keysConverter = new KeysConverter();
                        to_return.Alphabel = (Keys)keysConverter.ConvertFromString(token);
                    }
                }

                return to_return;
            }

            /// <summary>
            /// Modifiers always come out in the order Ctrl, Alt, Shift, Win, so "Shift+Ctrl+S" read
            /// by FromString is written back as "Ctrl+Shift+S". The key part is the Keys enum name.
            /// </summary>
            public string ToString()
            {
                string str = "";

                if (Ctrl == true) { str += "Ctrl+"; }
                if (Alt == true) { str += "Alt+"; }
                if (Shift == true) { str += "Shift+"; }
                if (Win == true) { str += "Win+"; }
                
                str += Alphabel.ToString();

                return str;
            }
        };

        /// <summary>
        /// Each get parses the stored text into a new object, so changing the returned object's
        /// fields is not saved until the object is assigned back through the setter.
        /// </summary>
        public static ShortcutKey ScreenshotHotKey
        {
            get 
            {
                string str = IniFile.ReadStringValue("Data", "HotKeyName", "Ctrl+D");
                return ShortcutKey.FromString(str); 
            }
            set { IniFile.WriteValue("Data", "HotKeyName", value.ToString()); }
        }
    }
}
