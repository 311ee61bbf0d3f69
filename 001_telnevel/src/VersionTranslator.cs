/*
 * Converts between a 32-bit version number, one byte per part with the most significant part
 * first, and dotted text.
 */
using System;

namespace telnevel
{
    public static class VersionTranslator
    {
        /// <summary>
        /// バージョン識別用の数値から、人が理解しやすい文字列に変換する
        /// </summary>
        public static string ToStrVersion(uint ver)
        {
            // E.g. 16909060 (0x01020304) gives 1.2.3.4.
            string ret = (ver % 256).ToString();
            ver /= 256;
            for (int i = 0; i < 3; ++i)
            {
                ret = (ver % 256).ToString() + "." + ret;
                ver /= 256;
            }
            return ret;
        }

        /// <summary>
        /// 文字列を、バージョン識別用の数値に変換する
        /// </summary>
        public static uint ToUIntVersion(string str)
        {
            var parts = str.Split(new char[] { '.' });
            uint ret = 0;
            for (int i = 0; i < 4; ++i)
            {
                // Missing parts count as 0 and parts past four are ignored; e.g. 1.2 gives
                // 16908288, which prints as 1.2.0.0. A part above 255 or non-numeric makes
                // Convert.ToByte throw.
                ret *= 256u;
                if (i < parts.Length)
                    ret += Convert.ToByte(parts[i]);
            }
            return ret;
        }
    }
}
