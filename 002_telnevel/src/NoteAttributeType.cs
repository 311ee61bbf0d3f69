/*
 * Lists the value kinds a note attribute can hold; None is first, so it is 0 and the default.
 */
namespace telnevel {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public enum NoteAttributeType {
        None,
        Integer,
        Float,
        Color,
        String,
        Font,
        Bool,
    }
}
