/*
 * Keeps an almost invisible window that owns global hotkeys and starts the screenshot program when
 * one is pressed. Load registers ids 1001 and 1002 for Print Screen and, if Switch/HotKeyEnable
 * allows, id 1003 for the combination from Data/HotKeyName (default Ctrl+D), parsed by
 * ShortcutKey.FromString. WndProc reacts to those ids by launching
 * VersionController.LocalFilename, and FormClosing unregisters all three.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
namespace telnevel
{
	public class HandleForm : Form
	{
		private IContainer components;

		public HandleForm()
		{
			InitializeComponent();
		}

		private void HandleForm_Load(object sender, EventArgs e)
		{
			HotKey.RegisterHotKey(base.Handle, 1001, HotKey.KeyModifiers.None, Keys.Snapshot);
			HotKey.RegisterHotKey(base.Handle, 1002, HotKey.KeyModifiers.None, Keys.Snapshot);
			ShortcutKey screenshotHotKey = ShortcutKey.FromString(IniFile.ReadStringValue("Data", "HotKeyName", "Ctrl+D"));
			bool hotKeyEnable = IniFile.ReadBoolValue("Switch", "HotKeyEnable", true);
			if (hotKeyEnable)
			{
				try
				{
					// Flags are ORed together, e.g. Ctrl+Shift gives 2|4 = 6.
					HotKey.KeyModifiers modifiers = HotKey.KeyModifiers.None;
					if (screenshotHotKey.Ctrl)
					{
						modifiers |= HotKey.KeyModifiers.Ctrl;
					}
					if (screenshotHotKey.Alt)
					{
						modifiers |= HotKey.KeyModifiers.Alt;
					}
					if (screenshotHotKey.Shift)
					{
						modifiers |= HotKey.KeyModifiers.Shift;
					}
					if (screenshotHotKey.Win)
					{
						modifiers |= HotKey.KeyModifiers.WindowsKey;
					}
					HotKey.RegisterHotKey(base.Handle,1003, modifiers, screenshotHotKey.Alphabel);
				}
				catch
				{
				}
			}
		}

		private void HandleForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			HotKey.UnregisterHotKey(base.Handle, 1001);
			HotKey.UnregisterHotKey(base.Handle, 1002);
			HotKey.UnregisterHotKey(base.Handle, 1003);
		}

		protected override void WndProc(ref Message m)
		{
			bool isHotKey = false;
			// Message 786 carries the hotkey id in WParam; only the three ids registered in Load
			// set the flag.
			if (m.Msg == 786)
			{
				int hotKeyId = (int)m.WParam;
				switch (hotKeyId)
				{
				case 1001:
				{
					isHotKey = true;
					break;
				}
				case 1002:
				{
					isHotKey = true;
					break;
				}
				case 1003:
				{
					isHotKey = true;
					break;
				}
				}
			}
			// The base handler runs first; each press then starts a new process with the startup
			// folder as its working directory.
			base.WndProc(ref m);
			if (isHotKey)
			{
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.FileName = VersionController.LocalFilename;
				startInfo.WorkingDirectory = Application.StartupPath;
				try
				{
					// A Win32Exception, such as one raised for a missing executable, is only
					// written to the console.
					Process.Start(startInfo);
				}
				catch (Win32Exception ex)
				{
					Console.WriteLine(ex.ToString());
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Borderless, minimized, 1% opaque and off the taskbar: the window is there to have a
		/// handle that receives hotkey messages.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(58, 37);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "HandleForm";
			this.Opacity = 0.01D;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HandleForm_FormClosing);
			this.Load += new System.EventHandler(this.HandleForm_Load);
			this.ResumeLayout(false);
		}

		public class ShortcutKey
		{
			public bool Ctrl;

			public bool Alt;

			public bool Shift;

			public bool Win;

			public Keys Alphabel;

			public ShortcutKey()
			{
				this.Ctrl = false;
				this.Alt = false;
				this.Shift = false;
				this.Win = false;
				// Plain D with no modifiers is the default, and it is kept when the parsed text
				// names no key.
				this.Alphabel = Keys.D;
			}

			public ShortcutKey(bool ctrl, bool alt, bool shift, bool win, string alphabel)
			{
				this.Ctrl = ctrl;
				this.Alt = alt;
				this.Shift = shift;
				this.Win = win;
				KeysConverter keysConverter = new KeysConverter();
				this.Alphabel = (Keys)keysConverter.ConvertFromString(alphabel);
			}

			public ShortcutKey(ShortcutKey other)
			{
				this.Ctrl = other.Ctrl;
				this.Alt = other.Alt;
				this.Shift = other.Shift;
				this.Win = other.Win;
				this.Alphabel = other.Alphabel;
			}

			public static Keys StrToKeys(string str)
			{
				KeysConverter keysConverter = new KeysConverter();
				return (Keys)keysConverter.ConvertFromString(str);
			}

			/// <summary>
			/// Splits on '+': exact, case-sensitive names set modifiers, empty tokens are skipped,
			/// and any other token goes to KeysConverter, the last one winning; e.g. Ctrl+Shift+S
			/// sets Ctrl, Shift and S.
			/// </summary>
			public static ShortcutKey FromString(string str)
			{
				ShortcutKey ret = new ShortcutKey();
				foreach (string x in str.Split(new char[] { '+' }))
				{
					if (x == "Ctrl")
					{
						ret.Ctrl = true;
					}
					else if (x == "Alt")
					{
						ret.Alt = true;
					}
					else if (x == "Shift")
					{
						ret.Shift = true;
					}
					else if (x == "Win")
					{
						ret.Win = true;
					}
					else if (x.Length > 0)
					{
						KeysConverter keysConverter = new KeysConverter();
						ret.Alphabel = (Keys)keysConverter.ConvertFromString(x);
					}
				}
				return ret;
			}

			/// <summary>
			/// Writes modifiers in the order Ctrl, Alt, Shift, Win, using the names FromString
			/// matches; declared with new, it does not replace object.ToString.
			/// </summary>
			public new string ToString()
			{
				string ret = "";
				if (this.Ctrl)
				{
					ret += "Ctrl+";
				}
				if (this.Alt)
				{
					ret += "Alt+";
				}
				if (this.Shift)
				{
					ret += "Shift+";
				}
				if (this.Win)
				{
					ret += "Win+";
				}
				return ret + this.Alphabel.ToString();
			}
		}
	}
}
