using System.Windows.Forms;
using System.IO;

namespace telnevel
{
    public static class VersionController
    {
        /// <summary>
        /// アプリ名　.exeはなし
        /// </summary>
		public static string AppNameWithoutExt = "screenshot";

        /// <summary>
        /// アプリ名 .exeを含む
        /// </summary>
        public static string AppName = AppNameWithoutExt + ".exe";

        /// <summary>
        /// ローカルファイル名
        /// </summary>
        public static string LocalFilename = Path.Combine(Application.StartupPath, AppName);
    }
}
