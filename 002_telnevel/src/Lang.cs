/*
 * Lang keeps every user interface text as a key with an English and a Simplified Chinese text, and
 * t picks one of the two with a flag fixed when the type is first used. The table is built with a
 * collection initializer, which calls Add for each entry, so a key listed twice would throw while
 * the type is being initialized, and every later use of Lang would then fail. Keys such as "Kaka"
 * and "Cutter" are separate entries even where their texts are the same.
 */
using System.Collections.Generic;
using System.Globalization;

namespace telnevel
{
    /// <summary>
    /// User interface texts in English and Simplified Chinese. The language is taken once from
    /// the UI culture at start; an unknown key is returned unchanged.
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// TwoLetterISOLanguageName is "zh" for every Chinese culture, whatever its region or
        /// script, so all of them get the Simplified Chinese texts. Any other language, the
        /// invariant culture included, gets English. The field is static readonly, so changing
        /// CurrentUICulture after Lang is first used has no effect.
        /// </summary>
        private static readonly bool is_chinese = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh";

        // Each entry holds the English text first and the Simplified Chinese text second.
        private static readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>
        {
            // Titles and names
            { "Kaka", new string[] { "Screenshot", "截图" } },
            { "Cutter", new string[] { "Screenshot", "截图" } },
            { "ScreenshotTitle", new string[] { "Screenshot", "截图" } },
            { "SettingTitle", new string[] { "Screenshot Settings", "截图设置" } },
            { "AboutTitle", new string[] { "About Screenshot", "关于截图" } },
            { "PromptTitle", new string[] { "Notice", "提示" } },
            { "ErrorTitle", new string[] { "Error", "错误" } },
            { "Guangzhou", new string[] { "Guangzhou", "广州" } },
            { "CopyrightText", new string[] { "Copyright © Screenshot. All rights reserved.", "版权所有 © 截图，保留所有权利。" } },

            // Context menu of the capture window
            { "MenuSave", new string[] { "Save", "保存" } },
            { "MenuCopy", new string[] { "Copy", "复制" } },
            { "MenuFloat", new string[] { "Pin to screen", "贴到屏幕" } },
            { "MenuCopyColor", new string[] { "Copy color", "复制颜色" } },
            { "MenuCopyColorAs", new string[] { "Copy ", "复制 " } },
            { "MenuMore", new string[] { "More", "更多" } },
            { "MenuSetting", new string[] { "Settings...", "设置..." } },
            { "MenuToMobilePhone", new string[] { "Send file to phone...", "发送文件到手机..." } },
            { "MenuCopyAs", new string[] { "Copy as ", "复制为 " } },
            { "MenuTimer", new string[] { "Delayed capture", "延时截图" } },
            { "MenuSecondsUnit", new string[] { " sec", "秒" } },
            { "MenuLongImage", new string[] { "Scrolling capture", "长截图" } },
            { "MenuShortcut", new string[] { "Keyboard shortcuts", "快捷键说明" } },
            { "MenuShowDonate", new string[] { "Supporters", "赞助者名单" } },
            { "MenuDonate", new string[] { "Donate", "赞助" } },
            { "MenuFeedback", new string[] { "Feedback", "意见反馈" } },
            { "MenuAbout", new string[] { "About", "关于" } },
            { "MenuExit", new string[] { "Exit", "退出" } },

            // Context menu of an annotation
            { "NoteMenuCopy", new string[] { "Copy", "复制" } },
            { "NoteMenuPaste", new string[] { "Paste", "粘贴" } },
            { "NoteMenuDelete", new string[] { "Delete", "删除" } },
            { "NoteMenuFont", new string[] { "Font...", "字体..." } },
            { "NoteMenuSendToBack", new string[] { "Send to back", "置于底层" } },

            // Context menu of the pinned window
            { "FloatEdit", new string[] { "Back to editing", "返回编辑" } },
            { "FloatCopy", new string[] { "Copy", "复制" } },
            { "FloatSave", new string[] { "Save as...", "另存为..." } },

            // Toolbar tooltips
            { "ToolsColor", new string[] { "Color", "颜色" } },
            { "ToolsSize", new string[] { "Line width", "粗细" } },
            { "ToolsRectangle", new string[] { "Rectangle", "矩形" } },
            { "ToolsEllipse", new string[] { "Ellipse", "椭圆" } },
            { "ToolsText", new string[] { "Text", "文字" } },
            { "ToolsArrow", new string[] { "Arrow", "箭头" } },
            { "ToolsBrush", new string[] { "Brush", "画笔" } },
            { "ToolsUndo", new string[] { "Undo", "撤销" } },
            { "ToolsExit", new string[] { "Exit", "退出" } },
            { "ToolsSave", new string[] { "Save", "保存" } },
            { "ToolsQrCode", new string[] { "Send to phone", "发送到手机" } },
            { "ColorMosaics", new string[] { "Mosaic", "马赛克" } },
            { "GaussianBlur", new string[] { "Blur", "模糊" } },

            // Information panel and tips
            { "TipsColor", new string[] { "Color: ", "颜色：" } },
            { "TipsLocation", new string[] { "Position: ", "位置：" } },
            { "TipsRegion", new string[] { "Size: ", "大小：" } },
            { "PointCount", new string[] { "Points: {0}", "点数：{0}" } },
            { "FullScreenSelected", new string[] { "Full screen selected", "已选中全屏" } },
            { "SelectImageFirst", new string[] { "Please select an area first.", "请先选择截图区域。" } },
            { "AutoSaveTo", new string[] { "Saved to", "已保存到" } },
            { "LongImageBetaPrompt", new string[] { "Scrolling capture is still in beta and may not work in every window. Do you want to try it?", "长截图功能仍处于测试阶段，可能无法在所有窗口中正常使用。是否继续？" } },

            // Files
            { "FileNamePrefix", new string[] { "Screenshot", "截图" } },
            { "ImageFileFilter", new string[] { "PNG (*.png)|*.png|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|GIF (*.gif)|*.gif|BMP (*.bmp)|*.bmp", "PNG 图片 (*.png)|*.png|JPEG 图片 (*.jpg;*.jpeg)|*.jpg;*.jpeg|GIF 图片 (*.gif)|*.gif|BMP 图片 (*.bmp)|*.bmp" } },
            { "AutoSaveFileFilter", new string[] { "Folder, one PNG per capture (*.folder)|*.folder|Web page (*.html)|*.html|RTF document (*.doc)|*.doc", "文件夹，每张截图一个 PNG 文件 (*.folder)|*.folder|网页 (*.html)|*.html|RTF 文档 (*.doc)|*.doc" } },
            { "AllFilesFilter", new string[] { "All files (*.*)|*.*", "所有文件 (*.*)|*.*" } },
            { "SelectTransferFile", new string[] { "Choose a file to send to your phone", "选择要发送到手机的文件" } },

            // Sharing to a phone
            { "ShareIntroTitle", new string[] { "Send to your phone", "发送到手机" } },
            { "ShareIntroBody", new string[] { "Scan the code with your phone's camera to open the screenshot or file in its browser. Your phone and this computer must be on the same local network.", "用手机相机扫描二维码，即可在手机浏览器中打开截图或文件。手机和电脑需连接同一局域网。" } },
            { "TextScanToMobile", new string[] { "Scan to view on your phone", "手机扫码查看" } },
            { "QrScanToMobile", new string[] { "Scan to get the image on your phone", "手机扫码获取图片" } },
            { "MobileAndComputerInLAN", new string[] { "Scan on the same network as this PC", "手机需与电脑在同一局域网，扫码下载" } },
            { "CopyLink", new string[] { "Copy link", "复制链接" } },
            { "DownloadFile", new string[] { "Download", "下载" } },
            { "ShareExpired", new string[] { "This link has expired.", "该链接已失效。" } },
            { "SupportWechat", new string[] { "Scan to support us", "扫码赞赏支持" } },
            { "SupportInternational", new string[] { "Scan to support us", "扫码支持我们" } },

            // Settings window
            { "BtnSubmit", new string[] { "OK", "确定" } },
            { "BtnCancel", new string[] { "Cancel", "取消" } },
            { "BtnBrowser", new string[] { "Browse...", "浏览..." } },
            { "AdvanceSetting", new string[] { "Advanced", "高级设置" } },
            { "SpaceKey", new string[] { "Space", "空格" } },
            { "ScreenshotShortcut", new string[] { "Hotkey", "截图快捷键" } },
            { "HotKeyModifierRequired", new string[] { "The hotkey must include Ctrl or Alt.", "快捷键必须包含 Ctrl 或 Alt。" } },
            { "RememberRegion", new string[] { "Remember the last selection", "记住上次截图区域" } },
            { "ShowColor", new string[] { "Show color names", "显示颜色名称" } },
            { "ScaleAnnotationsWithDpi", new string[] { "Scale annotations with screen DPI", "标注大小随屏幕 DPI 缩放" } },
            { "AnonymousTelemetry", new string[] { "Send anonymous usage statistics", "发送匿名使用统计" } },
            { "AutoSaveText", new string[] { "Save automatically to:", "自动保存到：" } },
        };

        /// <summary>
        /// The same flag that t uses, for callers that need to choose language-specific content of
        /// their own.
        /// </summary>
        public static bool IsChinese
        {
            get { return is_chinese; }
        }

        /// <summary>
        /// "zh" or "en", as passed in the lang parameter of help page links.
        /// </summary>
        public static string Language
        {
            get { return is_chinese ? "zh" : "en"; }
        }

        /// <summary>
        /// Looks the key up in the table and returns the text for the language chosen at start. For
        /// example, t("BtnSubmit") gives "OK" under English and "确定" under Chinese, and
        /// t("NoSuchKey") gives "NoSuchKey".
        /// </summary>
        public static string t(string key)
        {
            string[] text;
            // The dictionary uses its default comparer, so the lookup is ordinal and
            // case-sensitive: "btnsubmit" does not match "BtnSubmit" and comes back unchanged. A
            // null key makes TryGetValue throw ArgumentNullException.
            if (texts.TryGetValue(key, out text))
            {
                // Index 1 needs every entry to hold at least two texts, which each shown entry
                // does. The returned text is used as it stands. PointCount keeps its {0}
                // placeholder in both languages, and t does not fill it in.
                return is_chinese ? text[1] : text[0];
            }
            // Returning the key lets a text that is not in the table show up on screen as its key
            // rather than fail.
            return key;
        }
    }
}
