/*
 * Represents an arrow annotation as two client-coordinate endpoints and turns the base object's
 * mouse events into creating, moving or reshaping it. A press on an arrow whose recorded press
 * bounds have an empty size starts a new arrow at the cursor, and End then follows the drag.
 * Otherwise the grip under the press decides whether both points move together or one end moves
 * alone, and the prior values are pushed onto NoteHistory. Paint draws the segment with a custom
 * triangular head at End. Bounds and CalcGripPath derive the box and the hit paths from the same
 * two points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace telnevel
{
    class NoteArrow : NoteObject
    {
        /// <summary>
        /// Endpoints in client coordinates; End is the end that carries the arrowhead.
        /// </summary>
        protected Point m_Begin = Point.Empty;
        protected Point m_End = Point.Empty;

        /// <summary>
        /// Snapshots of the endpoints taken at each press; the whole-arrow drag offsets these
        /// rather than the live points, so successive move events never add up.
        /// </summary>
        protected Point m_MouseDownBegin = Point.Empty;
        protected Point m_MouseDownEnd = Point.Empty;

        public NoteArrow()
        {
            m_Inflate = m_GripWidth;
        }

        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);

            // An empty press size means the arrow had no extent when pressed, which is handled as
            // a new arrow: both points start at the cursor, so the first Bounds is zero-sized.
            if (this.MouseDownBounds.Size.IsEmpty)
            {
                m_Begin = App.MousePositionClient;
                m_End = m_Begin;
            }

            // Taken after the new-arrow case, so a fresh arrow snapshots the cursor position.
            m_MouseDownBegin = m_Begin;
            m_MouseDownEnd = m_End;
        }

        public Point Begin
        {
            get
            {
                return m_Begin;
            }
            set
            {
                m_Begin = value;
            }
        }

        public Point End
        {
            get
            {
                return m_End;
            }

            set
            {
                m_End = value;
            }
        }

        public override void MouseMove(MouseEventArgs e)
        {
            base.MouseMove(e);
            // Same empty-size test as MouseDown: while creating, only End tracks the cursor and no
            // grip is consulted.
            if (this.MouseDownBounds.Size.IsEmpty)
            {
                if (this.IsMouseDown) m_End = App.MousePositionClient;
            }
            else if (this.IsMouseDown)
            {
                switch (this.MouseDownGrip)
                {
                    // On every move event one Begin step and one BeginAndEnd step holding the
                    // total offset since the press are added. The points are then rebuilt from the
                    // snapshots: a press at (100,100) with Begin (10,10) and End (50,50), and a
                    // cursor at (105,98), give offset (5,-2), so Begin becomes (15,8) and End
                    // (55,48).
                    case NoteGrip.In:
                        NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.Begin, m_Begin));
                        NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.BeginAndEnd,
                                        new Point(App.MousePositionClient.X - this.MouseDownPosition.X,
                                                  App.MousePositionClient.Y - this.MouseDownPosition.Y)));
                        m_Begin = m_MouseDownBegin;
                        m_End = m_MouseDownEnd;
                        m_Begin.Offset(App.MousePositionClient.X - this.MouseDownPosition.X, App.MousePositionClient.Y - this.MouseDownPosition.Y);
                        m_End.Offset(App.MousePositionClient.X - this.MouseDownPosition.X, App.MousePositionClient.Y - this.MouseDownPosition.Y);
                        break;
                    // The old value is recorded before each move, so one drag adds one step per
                    // move event.
                    case NoteGrip.Begin:
                        NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.Begin, m_Begin));
                        m_Begin = App.MousePositionClient;
                        break;
                    case NoteGrip.End:
                        NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.End, m_End));
                        m_End = App.MousePositionClient;
                        break;
                }
            }
        }

        public override void MouseUp(MouseEventArgs e)
        {
            base.MouseUp(e);

            // Finishes a new arrow at the release point and asks for a refresh; a release after an
            // edit keeps the points MouseMove last set.
            if (this.MouseDownBounds.Size.IsEmpty)
            {
                m_End = App.MousePositionClient;
                m_NeedRefresh = true;
            }

        }

        public override void Paint(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            TextureBrush maskBrush = null;
            // A fully transparent Color.FromArgb(0, 0, 0, 0) selects the mask brush sized by
            // RenderPenSize instead of a solid color; the same test picks the pen constructor
            // below.
            if (Color == Color.FromArgb(0, 0, 0, 0))
            {
                maskBrush = App.MaskBrush(this.RenderPenSize);
            }

            // The segment always runs from Begin to End whatever the mouse state, and the custom
            // end cap puts the head at End.
            using (Pen pen = (Color == Color.FromArgb(0, 0, 0, 0)) ? new Pen(maskBrush, this.RenderPenWidth) : new Pen(this.Color, this.RenderPenWidth))
            {
                #region 在箭头中点口径自定义  分1
                pen.EndCap = LineCap.ArrowAnchor;//箭头口径大小
                pen.EndCap = LineCap.Custom;//自编写箭头口径开关
                // Custom cap coordinates are in pen-width units: this triangle is 4 wide and 5
                // long, so a 3 px pen gives a 12×15 px head.
                // The pen keeps its own copy of the cap, so the path and cap are disposed here.
                using (GraphicsPath capPath = new GraphicsPath())
                {
                    capPath.AddLine(new Point(0, -1), new Point(2, -1));
                    capPath.AddLine(new Point(2, -1), new Point(0, 4));
                    capPath.AddLine(new Point(0, 4), new Point(-2, -1));
                    capPath.CloseFigure();
                    using (CustomLineCap cap = new CustomLineCap(capPath, null))
                    {
                        pen.CustomEndCap = cap;
                    }
                }
                #endregion

                #region 笔画
                //除去橡皮擦
                if (this.MouseDownBounds.Size.IsEmpty && this.IsMouseDown)
                    g.DrawLine(pen, m_Begin.X, m_Begin.Y, m_End.X, m_End.Y);
                //除去橡皮擦
                else
                    g.DrawLine(pen, m_Begin.X, m_Begin.Y, m_End.X, m_End.Y);
                #endregion
            }
        }

        public override bool Contains(Point point)
        {
            return base.Contains(point);
        }


        /// <summary>
        /// 此对象的属性 （激活框的状态）
        /// </summary>
        public override bool ShowActivityBorder
        {
            get
            {
                #region 在橡皮擦时执行
                // Rectangle.IsEmpty needs all four press-bounds values at zero; only then is the
                // border hidden, otherwise the stored flag is returned.
                if (this.MouseDownBounds.IsEmpty)
                    return false;

                #endregion
                return m_ShowActivityBorder;//要激活框
            }
            protected set
            {
                m_ShowActivityBorder = value;
            }
        }

        #region Bounds获取或设置对象的矩形区域。创建边框。
        public override Rectangle Bounds
        {
            get
            {
                // Normalises the two points whatever the drag direction: Begin (50,10) and End
                // (20,40) give X 20, Y 10, width 30, height 30; a horizontal arrow has height 0.
                return new Rectangle(
                    Math.Min(m_Begin.X, m_End.X), Math.Min(m_Begin.Y, m_End.Y),
                    Math.Abs(m_End.X - m_Begin.X), Math.Abs(m_End.Y - m_Begin.Y)

                    );
            }
            set
            {
                // Assigning Bounds goes to the base and leaves Begin and End unchanged, so the
                // getter keeps reporting the endpoint box.
                base.Bounds = value;
            }
        }
        #endregion

        #region 点列出在四个结点坐标
        public override Dictionary<NoteGrip, GraphicsPath> CalcGripPath(bool border)
        {
            int inflate = GetGripInflate();//取膨胀后的结

            #region 如果筆畫小过14，白加了4就污染畫布
            // Border and no-border paths are cached separately, each keyed by Bounds and inflate;
            // a hit returns the same dictionary instance without building new paths.
            if (border && this.Bounds == m_TempGripPathBoundBorder && inflate == m_TempGripInflateBorder)
                return m_TempGripPathBorder;

            if (!border && this.Bounds == m_TempGripPathBoundNone && inflate == m_TempGripInflateNone)
                return m_TempGripPathNone;
            #endregion

            #region 置集
            Dictionary<NoteGrip, GraphicsPath> gripPath = new Dictionary<NoteGrip, GraphicsPath>(16);
            // Each endpoint grip starts as a 1×1 rectangle at its point and is passed to
            // InflateRect with the grip inflate.
            const int size = 1;
            #endregion

            #region 记录膨胀后的4个结点坐标
            GraphicsPath pathBegin = new GraphicsPath();
            pathBegin.AddRectangle(InflateRect(m_Begin.X, m_Begin.Y, size, size, inflate));
            GraphicsPath pathEnd = new GraphicsPath();
            pathEnd.AddRectangle(InflateRect(m_End.X, m_End.Y, size, size, inflate));
            GraphicsPath pathIn = new GraphicsPath();
            // The In grip covers the same box as Bounds, inflated; it drives the whole-arrow move
            // in MouseMove.
            pathIn.AddRectangle(InflateRect(Math.Min(m_Begin.X, m_End.X), Math.Min(m_Begin.Y, m_End.Y),
                Math.Abs(m_End.X - m_Begin.X), Math.Abs(m_End.Y - m_Begin.Y), inflate));

            gripPath.Add(NoteGrip.Begin, pathBegin);
            gripPath.Add(NoteGrip.End, pathEnd);
            gripPath.Add(NoteGrip.In, pathIn);
            #endregion

            #region 切换四个结点
            if (border)
            {
                // Paths of the previous cache are disposed before the swap, so a dictionary
                // returned earlier must not be used once the bounds or inflate change.
                foreach (GraphicsPath oldPath in m_TempGripPathBorder.Values) oldPath.Dispose();
                m_TempGripPathBorder = gripPath;
                m_TempGripPathBoundBorder = Bounds;
                m_TempGripInflateBorder = inflate;
                return m_TempGripPathBorder;
            }
            else
            {
                foreach (GraphicsPath oldPath in m_TempGripPathNone.Values) oldPath.Dispose();
                m_TempGripPathNone = gripPath;
                m_TempGripPathBoundNone = Bounds;
                m_TempGripInflateNone = inflate;
                return m_TempGripPathNone;
            }
            #endregion
        }
        #endregion
    }
}
