/*
 * Bit flags for grip spots on a note, each single grip on its own bit.
 */
namespace telnevel {
    using System.Windows.Forms;

    public enum NoteGrip {
        None = 0x0000,
        Top = 0x0001,
        Bottom = 0x0002,
        Left = 0x0004,
        Right = 0x0008,
        In = 0x0010,
        KeyPoint = 0x0020,
        Begin = 0x0040,
        End = 0x0080,
        Rotate = 0x0100,
        /// <summary>
        /// Corners join two sides: TopLeft is 0x0001 | 0x0004 = 0x0005.
        /// </summary>
        TopLeft = Top | Left,
        TopRight = Top | Right,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,
    }
}
