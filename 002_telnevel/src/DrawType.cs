namespace telnevel {
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// None is zero, so an unassigned DrawType means no shape.
    /// </summary>
    public enum DrawType {
        None,
        Rectangle,
        Ellipse,
        Arrow,
        Text,
        Brush,
        Line,
    }
}
