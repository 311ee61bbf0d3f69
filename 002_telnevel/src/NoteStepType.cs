/*
 * Kinds of note step, numbered in order from LocationPoint = 0 to Rotation = 11.
 */
namespace telnevel {
    using System.Windows.Forms;

    public enum NoteStepType {
        LocationPoint,
        SizeSize,
        BoundRectangle,
        ForeColor,
        BackColor,
        PenWidthFloat,
        NoteAddObject,
        NoteRemoveObject,
        Begin,
        End,
        /// <summary>
        /// Plain value 10, not a bit union of Begin and End.
        /// </summary>
        BeginAndEnd,
        Rotation,
    }
}
