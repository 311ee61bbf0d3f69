/*
 * Draws an ellipse annotation over the base object's Bounds: a fully transparent pen color fills
 * it with the mask brush, and any other color outlines it with the pen after converting Bounds to
 * screen coordinates through Parent.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

namespace telnevel
{
    class NoteEllipse : NoteObject
    {
        public NoteEllipse() 
        {
            m_Inflate = 0;
            this.Color = Color.LightYellow;

            m_SmoothingMode = SmoothingMode.HighQuality;
        }

        public override void Paint(Graphics g)
        {
            #region 画橡皮擦
            if (Pen.Color.A == 0 && Pen.Color.R == 0 && Pen.Color.G == 0 && Pen.Color.B == 0)
            {
                g.FillEllipse(App.MaskBrush(this.RenderPenSize), this.Bounds);
                return;
            }
            #endregion

            #region 画笔擦
            g.DrawEllipse(Pen, Parent.RectangleToScreen(this.Bounds));
            #endregion
        }

        #region 显示激活边框显示、隐藏
        /// <summary>
        /// 此对象的属性 （激活框的状态）
        /// </summary>
        public override bool ShowActivityBorder
        {
            get
            {
                #region 在橡皮擦时执行

                // The border is hidden only while the mouse is down on an object whose press
                // bounds are all zero; otherwise the stored flag is returned.
                if (this.MouseDownBounds.IsEmpty && this.IsMouseDown)
                    return false;
                return m_ShowActivityBorder;
                #endregion
            }
            protected set
            {
                m_ShowActivityBorder = value;
            }
        }
        #endregion
    }
}
