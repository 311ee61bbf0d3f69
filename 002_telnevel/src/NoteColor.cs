/*
 * Names any RGB colour by finding the closest entry in a fixed table of named colours, each
 * carrying an English and a Chinese name. The table is a static dictionary keyed by Color. The
 * ColorDictionary getter fills it on first use by calling InitColorDictionary while it is still
 * empty. ToName scans every entry, keeps the one with the smallest squared RGB distance, and
 * returns its Chinese or English name depending on Lang.IsChinese. Alpha is never compared, so a
 * translucent colour gets the same name as its opaque counterpart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
namespace telnevel
{
    /// <summary>
    /// Every member is static, so the class is used without creating an instance.
    /// </summary>
    public class NoteColor
    {
        #region Color Dictionaries:
        /// <summary>
        /// Fills m_ColorDictionary with one Add per table entry. Add throws ArgumentException for a
        /// key already present, so this must run at most once, on an empty dictionary. The
        /// ColorDictionary getter keeps that rule by calling it only while Count is zero. Each RGB
        /// triple must also stay unique when the table is edited, or the first repeat stops the
        /// fill partway and leaves the dictionary partly filled and non-empty.
        /// </summary>
        public static void InitColorDictionary()
        {
            // Color.Empty has R, G and B all zero, the same as the Black entry at the end of the
            // table, and both map to the names Black / 纯黑. Pure black is therefore named the same
            // whichever of the two the nearest-match scan settles on. This key differs from
            // FromArgb(0, 0, 0) because Color equality also compares whether a colour is empty or
            // named.
            m_ColorDictionary.Add(Color.Empty, ColorName.Empty);
            // Keys are built with FromArgb, so they are unnamed colours and wouldn't equal a named
            // constant such as Color.Pink. ToName compares R, G and B rather than indexing by the
            // input colour, so named inputs still resolve.
            m_ColorDictionary.Add(Color.FromArgb(255, 182, 193), new ColorName("LightPink", "浅粉红"));
            m_ColorDictionary.Add(Color.FromArgb(255, 192, 203), new ColorName("Pink", "粉红"));
            m_ColorDictionary.Add(Color.FromArgb(220, 20, 60), new ColorName("Crimson", "猩红"));
            m_ColorDictionary.Add(Color.FromArgb(255, 240, 245), new ColorName("LavenderBlush", "脸红的淡紫色"));
            m_ColorDictionary.Add(Color.FromArgb(219, 112, 147), new ColorName("PaleVioletRed", "苍白的紫罗兰红色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 105, 180), new ColorName("HotPink", "热情的粉红"));
            m_ColorDictionary.Add(Color.FromArgb(255, 20, 147), new ColorName("DeepPink", "深粉色"));
            m_ColorDictionary.Add(Color.FromArgb(199, 21, 133), new ColorName("MediumVioletRed", "适中的紫罗兰红色"));
            m_ColorDictionary.Add(Color.FromArgb(218, 112, 214), new ColorName("Orchid", "兰花的紫色"));
            m_ColorDictionary.Add(Color.FromArgb(216, 191, 216), new ColorName("Thistle", "蓟"));
            m_ColorDictionary.Add(Color.FromArgb(221, 160, 221), new ColorName("plum", "李子"));
            m_ColorDictionary.Add(Color.FromArgb(238, 130, 238), new ColorName("Violet", "紫罗兰"));
            m_ColorDictionary.Add(Color.FromArgb(255, 0, 255), new ColorName("Magenta", "洋红"));
            m_ColorDictionary.Add(Color.FromArgb(139, 0, 139), new ColorName("DarkMagenta", "深洋红色"));
            m_ColorDictionary.Add(Color.FromArgb(128, 0, 128), new ColorName("Purple", "紫色"));
            m_ColorDictionary.Add(Color.FromArgb(186, 85, 211), new ColorName("MediumOrchid", "适中的兰花紫"));
            m_ColorDictionary.Add(Color.FromArgb(148, 0, 211), new ColorName("DarkViolet", "深紫罗兰色"));
            m_ColorDictionary.Add(Color.FromArgb(153, 50, 204), new ColorName("DarkOrchid", "深兰花紫"));
            m_ColorDictionary.Add(Color.FromArgb(75, 0, 130), new ColorName("Indigo", "靛青"));
            m_ColorDictionary.Add(Color.FromArgb(138, 43, 226), new ColorName("BlueViolet", "深紫罗兰的蓝色"));
            m_ColorDictionary.Add(Color.FromArgb(147, 112, 219), new ColorName("MediumPurple", "适中的紫色"));
            m_ColorDictionary.Add(Color.FromArgb(123, 104, 238), new ColorName("MediumSlateBlue", "适中的板岩暗蓝灰色"));
            m_ColorDictionary.Add(Color.FromArgb(106, 90, 205), new ColorName("SlateBlue", "板岩暗蓝灰色"));
            m_ColorDictionary.Add(Color.FromArgb(72, 61, 139), new ColorName("DarkSlateBlue", "深岩暗蓝灰色"));
            m_ColorDictionary.Add(Color.FromArgb(230, 230, 250), new ColorName("Lavender", "熏衣草花的淡紫色"));
            m_ColorDictionary.Add(Color.FromArgb(248, 248, 255), new ColorName("GhostWhite", "幽灵的白色"));
            m_ColorDictionary.Add(Color.FromArgb(0, 0, 255), new ColorName("Blue", "纯蓝"));
            m_ColorDictionary.Add(Color.FromArgb(0, 0, 205), new ColorName("MediumBlue", "适中的蓝色"));
            m_ColorDictionary.Add(Color.FromArgb(25, 25, 112), new ColorName("MidnightBlue", "午夜的蓝色"));
            m_ColorDictionary.Add(Color.FromArgb(0, 0, 139), new ColorName("DarkBlue", "深蓝色"));
            m_ColorDictionary.Add(Color.FromArgb(0, 0, 128), new ColorName("Navy", "海军蓝"));
            m_ColorDictionary.Add(Color.FromArgb(65, 105, 225), new ColorName("RoyalBlue", "皇军蓝"));
            m_ColorDictionary.Add(Color.FromArgb(100, 149, 237), new ColorName("CornflowerBlue", "矢车菊的蓝色"));
            m_ColorDictionary.Add(Color.FromArgb(176, 196, 222), new ColorName("LightSteelBlue", "淡钢蓝"));
            m_ColorDictionary.Add(Color.FromArgb(119, 136, 153), new ColorName("LightSlateGray", "浅石板灰"));
            m_ColorDictionary.Add(Color.FromArgb(112, 128, 144), new ColorName("SlateGray", "石板灰"));
            m_ColorDictionary.Add(Color.FromArgb(30, 144, 255), new ColorName("DodgerBlue", "道奇蓝"));
            m_ColorDictionary.Add(Color.FromArgb(240, 248, 255), new ColorName("AliceBlue", "爱丽丝蓝"));
            m_ColorDictionary.Add(Color.FromArgb(70, 130, 180), new ColorName("SteelBlue", "钢蓝"));
            // LightSkyBlue and SkyBlue below differ only in blue, 250 against 235. An input of
            // (135, 206, 243) sits 7 from the first and 8 from the second and is named
            // LightSkyBlue, at distance 49 versus 64.
            m_ColorDictionary.Add(Color.FromArgb(135, 206, 250), new ColorName("LightSkyBlue", "淡蓝色"));
            m_ColorDictionary.Add(Color.FromArgb(135, 206, 235), new ColorName("SkyBlue", "天蓝色"));
            m_ColorDictionary.Add(Color.FromArgb(0, 191, 255), new ColorName("DeepSkyBlue", "深天蓝"));
            m_ColorDictionary.Add(Color.FromArgb(173, 216, 230), new ColorName("LightBlue", "淡蓝"));
            m_ColorDictionary.Add(Color.FromArgb(176, 224, 230), new ColorName("PowderBlue", "火药蓝"));
            m_ColorDictionary.Add(Color.FromArgb(95, 158, 160), new ColorName("CadetBlue", "军校蓝"));
            m_ColorDictionary.Add(Color.FromArgb(240, 255, 255), new ColorName("Azure", "蔚蓝色"));
            m_ColorDictionary.Add(Color.FromArgb(225, 255, 255), new ColorName("LightCyan", "淡青色"));
            m_ColorDictionary.Add(Color.FromArgb(175, 238, 238), new ColorName("PaleTurquoise", "苍白的绿宝石"));
            m_ColorDictionary.Add(Color.FromArgb(0, 255, 255), new ColorName("Aqua", "水绿色"));
            m_ColorDictionary.Add(Color.FromArgb(0, 206, 209), new ColorName("DarkTurquoise", "深绿宝石"));
            m_ColorDictionary.Add(Color.FromArgb(47, 79, 79), new ColorName("DarkSlateGray", "深石板灰"));
            m_ColorDictionary.Add(Color.FromArgb(0, 139, 139), new ColorName("DarkCyan", "深青色"));
            m_ColorDictionary.Add(Color.FromArgb(0, 128, 128), new ColorName("Teal", "水鸭色"));
            m_ColorDictionary.Add(Color.FromArgb(72, 209, 204), new ColorName("MediumTurquoise", "适中的绿宝石"));
            m_ColorDictionary.Add(Color.FromArgb(32, 178, 170), new ColorName("LightSeaGreen", "浅海洋绿"));
            m_ColorDictionary.Add(Color.FromArgb(64, 224, 208), new ColorName("Turquoise", "绿宝石"));
            m_ColorDictionary.Add(Color.FromArgb(127, 255, 170), new ColorName("Aquamarine", "绿玉/碧绿色"));
            m_ColorDictionary.Add(Color.FromArgb(0, 250, 154), new ColorName("MediumSpringGreen", "适中的春天的绿色"));
            m_ColorDictionary.Add(Color.FromArgb(245, 255, 250), new ColorName("MintCream", "薄荷奶油"));
            m_ColorDictionary.Add(Color.FromArgb(0, 255, 127), new ColorName("SpringGreen", "春天的绿色"));
            m_ColorDictionary.Add(Color.FromArgb(60, 179, 113), new ColorName("MediumSeaGreen", "适中的海洋绿"));
            m_ColorDictionary.Add(Color.FromArgb(46, 139, 87), new ColorName("SeaGreen", "海洋绿"));
            m_ColorDictionary.Add(Color.FromArgb(240, 255, 240), new ColorName("Honeydew", "蜂蜜"));
            m_ColorDictionary.Add(Color.FromArgb(144, 238, 144), new ColorName("LightGreen", "淡绿色"));
            m_ColorDictionary.Add(Color.FromArgb(152, 251, 152), new ColorName("PaleGreen", "苍白的绿色"));
            m_ColorDictionary.Add(Color.FromArgb(143, 188, 143), new ColorName("DarkSeaGreen", "深海洋绿"));
            m_ColorDictionary.Add(Color.FromArgb(50, 205, 50), new ColorName("LimeGreen", "酸橙绿"));
            // Lime is the (0, 255, 0) entry, while Green two lines below is (0, 128, 0). An input
            // of (0, 200, 0) is therefore nearer Lime (3025) than Green (5184) or LimeGreen
            // (5025).
            m_ColorDictionary.Add(Color.FromArgb(0, 255, 0), new ColorName("Lime", "酸橙色"));
            m_ColorDictionary.Add(Color.FromArgb(34, 139, 34), new ColorName("ForestGreen", "森林绿"));
            m_ColorDictionary.Add(Color.FromArgb(0, 128, 0), new ColorName("Green", "纯绿"));
            m_ColorDictionary.Add(Color.FromArgb(0, 100, 0), new ColorName("DarkGreen", "深绿色"));
            m_ColorDictionary.Add(Color.FromArgb(127, 255, 0), new ColorName("Chartreuse", "查特酒绿"));
            m_ColorDictionary.Add(Color.FromArgb(124, 252, 0), new ColorName("LawnGreen", "草坪绿"));
            m_ColorDictionary.Add(Color.FromArgb(173, 255, 47), new ColorName("GreenYellow", "绿黄色"));
            m_ColorDictionary.Add(Color.FromArgb(85, 107, 47), new ColorName("DarkOliveGreen", "暗橄榄绿"));
            m_ColorDictionary.Add(Color.FromArgb(107, 142, 35), new ColorName("OliveDrab", "橄榄土褐色"));
            m_ColorDictionary.Add(Color.FromArgb(250, 250, 210), new ColorName("LightGoldenrodYellow", "浅秋麒麟黄"));
            m_ColorDictionary.Add(Color.FromArgb(255, 255, 240), new ColorName("Ivory", "象牙"));
            m_ColorDictionary.Add(Color.FromArgb(255, 255, 224), new ColorName("LightYellow", "浅黄色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 255, 0), new ColorName("Yellow", "纯黄"));
            m_ColorDictionary.Add(Color.FromArgb(128, 128, 0), new ColorName("Olive", "橄榄"));
            m_ColorDictionary.Add(Color.FromArgb(189, 183, 107), new ColorName("DarkKhaki", "深卡其布"));
            m_ColorDictionary.Add(Color.FromArgb(255, 250, 205), new ColorName("LemonChiffon", "柠檬薄纱"));
            m_ColorDictionary.Add(Color.FromArgb(238, 232, 170), new ColorName("PaleGodenrod", "灰秋麒麟"));
            m_ColorDictionary.Add(Color.FromArgb(240, 230, 140), new ColorName("Khaki", "卡其布"));
            m_ColorDictionary.Add(Color.FromArgb(255, 215, 0), new ColorName("Gold", "金"));
            m_ColorDictionary.Add(Color.FromArgb(255, 248, 220), new ColorName("Cornsilk", "玉米色"));
            m_ColorDictionary.Add(Color.FromArgb(218, 165, 32), new ColorName("Goldenrod", "秋麒麟"));
            m_ColorDictionary.Add(Color.FromArgb(255, 250, 240), new ColorName("FloralWhite", "花的白色"));
            m_ColorDictionary.Add(Color.FromArgb(253, 245, 230), new ColorName("OldLace", "老饰带"));
            m_ColorDictionary.Add(Color.FromArgb(245, 222, 179), new ColorName("Wheat", "小麦色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 228, 181), new ColorName("Moccasin", "鹿皮鞋"));
            m_ColorDictionary.Add(Color.FromArgb(255, 165, 0), new ColorName("Orange", "橙色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 239, 213), new ColorName("PapayaWhip", "番木瓜"));
            m_ColorDictionary.Add(Color.FromArgb(255, 235, 205), new ColorName("BlanchedAlmond", "漂白的杏仁"));
            m_ColorDictionary.Add(Color.FromArgb(255, 222, 173), new ColorName("NavajoWhite", "Navajo白"));
            m_ColorDictionary.Add(Color.FromArgb(250, 235, 215), new ColorName("AntiqueWhite", "古代的白色"));
            m_ColorDictionary.Add(Color.FromArgb(210, 180, 140), new ColorName("Tan", "晒黑"));
            m_ColorDictionary.Add(Color.FromArgb(222, 184, 135), new ColorName("BurlyWood", "结实的树"));
            m_ColorDictionary.Add(Color.FromArgb(255, 228, 196), new ColorName("Bisque", "(浓汤)乳脂, 番茄等"));
            m_ColorDictionary.Add(Color.FromArgb(255, 140, 0), new ColorName("DarkOrange", "深橙色"));
            m_ColorDictionary.Add(Color.FromArgb(250, 240, 230), new ColorName("Linen", "亚麻布"));
            m_ColorDictionary.Add(Color.FromArgb(205, 133, 63), new ColorName("Peru", "秘鲁"));
            m_ColorDictionary.Add(Color.FromArgb(255, 218, 185), new ColorName("PeachPuff", "桃色"));
            m_ColorDictionary.Add(Color.FromArgb(244, 164, 96), new ColorName("SandyBrown", "沙棕色"));
            m_ColorDictionary.Add(Color.FromArgb(210, 105, 30), new ColorName("Chocolate", "巧克力"));
            m_ColorDictionary.Add(Color.FromArgb(139, 69, 19), new ColorName("SaddleBrown", "马鞍棕色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 245, 238), new ColorName("SeaShell", "海贝壳"));
            m_ColorDictionary.Add(Color.FromArgb(160, 82, 45), new ColorName("Sienna", "黄土赭色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 160, 122), new ColorName("LightSalmon", "浅鲜肉(鲑鱼)色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 127, 80), new ColorName("Coral", "珊瑚"));
            m_ColorDictionary.Add(Color.FromArgb(255, 69, 0), new ColorName("OrangeRed", "橙红色"));
            m_ColorDictionary.Add(Color.FromArgb(233, 150, 122), new ColorName("DarkSalmon", "深鲜肉(鲑鱼)色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 99, 71), new ColorName("Tomato", "番茄"));
            m_ColorDictionary.Add(Color.FromArgb(255, 228, 225), new ColorName("MistyRose", "薄雾玫瑰"));
            m_ColorDictionary.Add(Color.FromArgb(250, 128, 114), new ColorName("Salmon", "鲜肉(鲑鱼)色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 250, 250), new ColorName("Snow", "雪"));
            m_ColorDictionary.Add(Color.FromArgb(240, 128, 128), new ColorName("LightCoral", "淡珊瑚色"));
            m_ColorDictionary.Add(Color.FromArgb(188, 143, 143), new ColorName("RosyBrown", "玫瑰棕色"));
            m_ColorDictionary.Add(Color.FromArgb(205, 92, 92), new ColorName("IndianRed", "印度红"));
            m_ColorDictionary.Add(Color.FromArgb(255, 0, 0), new ColorName("Red", "纯红"));
            m_ColorDictionary.Add(Color.FromArgb(165, 42, 42), new ColorName("Brown", "棕色"));
            m_ColorDictionary.Add(Color.FromArgb(178, 34, 34), new ColorName("FireBrick", "耐火砖"));
            m_ColorDictionary.Add(Color.FromArgb(139, 0, 0), new ColorName("DarkRed", "深红色"));
            m_ColorDictionary.Add(Color.FromArgb(128, 0, 0), new ColorName("Maroon", "栗色"));
            m_ColorDictionary.Add(Color.FromArgb(255, 255, 255), new ColorName("White", "纯白"));
            m_ColorDictionary.Add(Color.FromArgb(245, 245, 245), new ColorName("WhiteSmoke", "白烟"));
            m_ColorDictionary.Add(Color.FromArgb(220, 220, 220), new ColorName("Gainsboro", "Gainsboro"));
            m_ColorDictionary.Add(Color.FromArgb(211, 211, 211), new ColorName("LightGrey", "浅灰色"));
            m_ColorDictionary.Add(Color.FromArgb(192, 192, 192), new ColorName("Silver", "银白色"));
            m_ColorDictionary.Add(Color.FromArgb(169, 169, 169), new ColorName("DarkGray", "深灰色"));
            // In the grey ramp, (100, 100, 100) lands on DimGray at 3 × 5² = 75, while Gray costs
            // 3 × 28² = 2352.
            m_ColorDictionary.Add(Color.FromArgb(128, 128, 128), new ColorName("Gray", "灰色"));
            m_ColorDictionary.Add(Color.FromArgb(105, 105, 105), new ColorName("DimGray", "暗淡的灰色"));
            m_ColorDictionary.Add(Color.FromArgb(0, 0, 0), new ColorName("Black", "纯黑"));
        }
        /// <summary>
        /// Shared by every caller through the ColorDictionary getter. The capacity of 256 exceeds
        /// the number of entries InitColorDictionary adds, so filling it does not regrow the table.
        /// </summary>
        static Dictionary<Color, ColorName> m_ColorDictionary = new Dictionary<Color, ColorName>(256);
        /// <summary>
        /// Pair of display names for one table colour; ToName returns exactly one of the two
        /// fields.
        /// </summary>
        public struct ColorName
        {
            public string English;
            public string Chinese;
            public ColorName(string english, string chinese)
            {
                English = english;
                Chinese = chinese;
            }
            /// <summary>
            /// Names stored under the Color.Empty key; they equal the names of the Black entry.
            /// </summary>
            public static ColorName Empty = new ColorName("Black", "纯黑");
        }
        /// <summary>
        /// Reading through this getter ensures the table is filled. ToName goes through it on each
        /// access, so the first call to ToName triggers the fill.
        /// </summary>
        public static Dictionary<Color, ColorName> ColorDictionary
        {
            get
            {
                // Once filled, Count stays above zero unless a caller clears the returned
                // dictionary, so later reads skip the fill.
                if (m_ColorDictionary.Count == 0) InitColorDictionary();
                return m_ColorDictionary;
            }
        }

        #endregion
        #region ToName
        /// <summary>
        /// Uses only the R, G and B of c, so alpha and whether c is a named colour play no part.
        /// Color.Red and FromArgb(128, 255, 0, 0) both give the name of the (255, 0, 0) entry.
        /// </summary>
        public static string ToName(Color c)
        {
            return ToName(c.R, c.G, c.B);
        }
        /// <summary>
        /// according (int)red,(int)green,(int)blue to find the nearest NoteColor.ColorName.
        /// </summary>
        /// <param name="r">(int)Color.Red</param>
        /// <param name="g">(int)Color.Green</param>
        /// <param name="b">(int)Color.Blue</param>
        /// <returns>Color name in English or Chinese language.</returns>
        public static string ToName(int r, int g, int b)
        {
            // For inputs within 0..255 the largest possible distance is 3 × 255² = 195075, far
            // below int.MaxValue. The first entry examined therefore always replaces mincolor. If
            // r, g or b lie so far outside that range that every distance exceeds int.MaxValue,
            // mincolor stays Color.Empty. That key is in the table, so the result is Black / 纯黑.
            double minValue = int.MaxValue;
            Color mincolor = Color.Empty;
            // Visits every entry, including the Color.Empty one. The strict < below keeps the
            // entry met first on a tie, so equally distant colours resolve by enumeration order.
            foreach(KeyValuePair<Color, ColorName>kv in ColorDictionary)
            {
                // Squared Euclidean distance in RGB; taking the square root would not change which
                // entry is smallest. Example: ToName(250, 10, 10) scores 225 for Red (255, 0, 0)
                // against 3500 for Crimson and 3606 for OrangeRed, so Red wins.
                double val= Math.Pow(kv.Key.R-r,2)+
                Math.Pow(kv.Key.G - g, 2) +
                Math.Pow(kv.Key.B - b, 2);
                if (val<minValue)
                {
                    minValue = val; mincolor = kv.Key;
                }
            }
            // The winning key came from the dictionary itself, so this lookup finds it.
            var cname= ColorDictionary[mincolor];
            // The language is chosen on each call, so the same colour can be named differently if
            // Lang.IsChinese changes between calls.
            if (Lang.IsChinese) return cname.Chinese;
            return cname.English;
            
        }
        #endregion
    }
}
