/*
 * Reads and writes settings in an INI file through the kernel32 private-profile API, at path,
 * which defaults to conf.ini in the startup folder. Every typed reader goes through ReadValue,
 * which returns empty text for a missing key. Each reader then treats empty text, or text its
 * conversion rejects, as absent and returns the caller's default. Writers turn values into text
 * first, and colors are split over two keys.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace telnevel
{
	static class IniFile
	{
		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

		/// <summary>
		/// Shared by every call, so changing it with SetInitFilePath redirects all later reads and
		/// writes.
		/// </summary>
		public static string path = Application.StartupPath + "/conf.ini";

		/// <summary>
		/// INIファイルのパスを設定します。
		/// </summary>
		/// <param name="INIPath">INIファイルの絶対パス</param>
		public static void SetInitFilePath(string INIPath)
		{
			path = INIPath;
		}

		/// <summary>
		/// Keyに対してValueの値を書き込むメソッド。
		/// データがファイルになければ、Keyを作成しValueの値を書き込む。
		/// データがファイルにあれば上書きする。
		/// </summary>
		/// <param name="Section">INIファイルのセクション名</param>
		/// <param name="Key">書き込み先のキー名</param>
		/// <param name="Value">値</param>
		public static void WriteValue(string Section, string Key, string Value)
		{
			// The containing folder is created first if it does not exist yet.
			var dirname = System.IO.Path.GetDirectoryName(path);
			if (!Directory.Exists(dirname))
				Directory.CreateDirectory(dirname);
			WritePrivateProfileString(Section, Key, Value, path);
		}

		/// <summary>
		/// Stores the color as HTML text under Key and its alpha separately under Key.Alpha, since
		/// the HTML form carries no alpha; e.g. FromArgb(128, 255, 0, 0) writes #FF0000 and 128.
		/// </summary>
		public static void WriteValue(string Section, string Key, System.Drawing.Color color)
		{
			var color_str = ColorTranslator.ToHtml(color);
			WriteValue(Section, Key, color_str);
			WriteValue(Section, Key + ".Alpha", color.A.ToString());
		}

		/// <summary>
		/// バインド変数のBoolean値をKeyにValueで書き込みます。
		/// </summary>
		/// <param name="Section">INIファイルのセクション名</param>
		/// <param name="Key">書き込み先のキー名</param>
		/// <param name="Value">Boolean値</param>
		public static void WriteBoolValue(string Section, string Key, bool Value)
		{
			WriteValue(Section, Key, Value.ToString());
		}

		/// <summary>
		/// 指定したKeyのValueの値を取得するメソッド。
		/// </summary>
		/// <param name="Section">INIファイルのセクション名</param>
		/// <param name="Key">読み込み先のキー名</param>
		/// <returns>キー名に存在する値</returns>
		public static string ReadValue(string Section, string Key)
		{
			// Missing keys come back as the empty default; the buffer holds 255 characters
			// including the terminator, so longer values are cut off.
			StringBuilder temp = new StringBuilder(255);
			GetPrivateProfileString(Section, Key, "", temp, 255, path);
			return temp.ToString();
		}

		/// <summary>
		/// 指定したキーのValueの値からKeysを返すメソッド
		/// </summary>
		/// <param name="Section">INIファイルのセクション名</param>
		/// <param name="Key">読み込み先のキー名</param>
		public static System.Windows.Forms.Keys ReadKeys(string Section, string Key)
		{

			// Returns Keys.None whenever KeysConverter rejects the stored text.
			string value = ReadValue(Section, Key);
			try
			{
				KeysConverter keysConverter = new KeysConverter();
				return (Keys)keysConverter.ConvertFromString(value);
			}
			catch
			{
				return Keys.None;
			}
		}

		public static System.Drawing.Color ReadColorValue(string Section, string key, System.Drawing.Color defaultValue)
		{
			string value = ReadValue(Section, key);
			if (value != "")
			{
				try
				{
					// Alpha comes from Key.Alpha and is 255 when that key is absent; e.g. #FF0000
					// with Alpha 128 gives half-transparent red. Malformed color text falls back
					// to defaultValue.
					return System.Drawing.Color.FromArgb(ReadIntValue(Section, key + ".Alpha", 255), System.Drawing.ColorTranslator.FromHtml(value));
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
					// Text that is not a whole number in Int32 range, such as 3.5 or 99999999999,
					// yields defaultValue.
					return Convert.ToInt32(value);
				}
				catch
				{
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// 指定したキーのValueの値をBoolean値に変換して返すメソッド
		/// </summary>
		/// <param name="Section">INIファイルのセクション名</param>
		/// <param name="key">読み込み先のキー名</param>
		public static Boolean ReadBoolValue(string Section, string key, bool defaultValue)
		{
			string value = ReadValue(Section, key);
			if (value != "")
			{
				try
				{
					// Convert.ToBoolean accepts True or False in any letter case, which matches
					// what WriteBoolValue writes; any other text yields defaultValue.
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
			// No conversion can fail here, so only an empty value falls back to the default.
			return (value != "") ? value : defaultValue;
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
					// Convert.ToSingle parses with the current culture, so the decimal separator
					// in the file must match it.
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
