/*
 * P/Invoke declarations for the user32 RegisterHotKey and UnregisterHotKey calls, which bind a
 * hotkey id to a window handle, plus the modifier flags passed at registration. The flags combine
 * by OR, e.g. Ctrl|Alt = 3.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace telnevel
{
    class HotKey
    {

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(
            IntPtr hWnd,                // ウィンドウ・ハンドル
            int id,                     // ホットキーを識別する値
            KeyModifiers fsModifiers,          // キーの親キーを表す値
            Keys vk                    // キーを識別する仮想キー・コード
            );

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(
            IntPtr hWnd,        // ウィンドウ・ハンドル
            int id           // ホットキーを識別する値
            );

        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Ctrl = 2,
            Shift = 4,
            WindowsKey = 8
        }


    }
}
