/*
 * Implements a straight-line note shape that the mouse edits on top of NoteObject's press, drag
 * and grip tracking. A press while MouseDownBounds has an empty size starts a new line at the
 * cursor; dragging moves its end and release fixes it. Otherwise the grip pressed decides whether
 * dragging moves the start, the end or the whole line, and each change is first written to
 * NoteHistory. Bounds is derived from the two endpoints and keys the grip path cache in
 * CalcGripPath, which supplies Begin, End and In regions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace telnevel
{
    class NoteLine : NoteObject
    {
        /// <summary>
        /// Endpoints in the coordinates returned by App.MousePositionClient.
        /// </summary>
        protected Point m_Begin = Point.Empty;
        protected Point m_End = Point.Empty;
        /// <summary>
        /// Endpoints saved at the press. Whole-line moves offset these rather than the live values,
        /// so successive move events do not add up.
        /// </summary>
        protected Point m_MouseDownBegin = Point.Empty;
        protected Point m_MouseDownEnd = Point.Empty;

        public NoteLine()
        {
            // Sets the inherited inflate margin to the grip width.
            m_Inflate = m_GripWidth;
        }

        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            
            // Zero-size bounds at the press means there is no line yet, so both endpoints start at
            // the cursor.
            if (MouseDownBounds.Size.IsEmpty)
            {
                m_Begin = App.MousePositionClient;
                m_End = m_Begin;
            }
            m_MouseDownBegin = m_Begin;
            m_MouseDownEnd = m_End;            
        }

        public Point Begin 
        {
            get { return m_Begin; }
            set { m_Begin = value; }
        }
        public Point End
        {
            get { return m_End; }
            set { m_End = value; }
        }

        public override void MouseMove(MouseEventArgs e)
        {
            base.MouseMove(e);

            // While a new line is being drawn, only the end follows the cursor.
            if (MouseDownBounds.Size.IsEmpty && IsMouseDown)
            {
                m_End = App.MousePositionClient;
            }
            else if (IsMouseDown)
            {                
                switch (MouseDownGrip)
                {
                    case NoteGrip.Begin:
                        // The previous value is recorded before each change, so one drag adds a
                        // history step per move event.
                        NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.Begin, m_Begin));
                        m_Begin = App.MousePositionClient;
                        break;
                    
                    case NoteGrip.End:
                        NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.End, m_End));
                        m_End = App.MousePositionClient;
                        break;
                    
                    case NoteGrip.In:
                        // Records the old start and the drag offset, then rebuilds both ends from
                        // the press snapshot plus the total offset from MouseDownPosition.
                        // Pressing at (100,100) and moving to (130,90) shifts both ends by
                        // (30,−10).
                        NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.Begin, m_Begin));
                        NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.BeginAndEnd, new Point(App.MousePositionClient.X - MouseDownPosition.X, App.MousePositionClient.Y - MouseDownPosition.Y)));
                        m_Begin = m_MouseDownBegin;
                        m_End = m_MouseDownEnd;
                        m_Begin.Offset(
                            App.MousePositionClient.X - MouseDownPosition.X,
                            App.MousePositionClient.Y - MouseDownPosition.Y);
                        m_End.Offset(
                            App.MousePositionClient.X - MouseDownPosition.X,
                            App.MousePositionClient.Y - MouseDownPosition.Y);
                        break;
                }
            }
        }

        public override void MouseUp(MouseEventArgs e)
        {
            base.MouseUp(e);

            // Ends a new line at the release point and sets m_NeedRefresh.
            if (MouseDownBounds.Size.IsEmpty)
            {                
                m_End = App.MousePositionClient;
                m_NeedRefresh = true;
            }
        }

        public override void Paint(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The shared pen takes the current width and color on every paint, and round caps are
            // set on both ends.
            Pen.Width = RenderPenWidth;
            Pen.Color = Color;
            Pen.EndCap = LineCap.Round;
            Pen.StartCap = LineCap.Round;
            if (MouseDownBounds.Size.IsEmpty && IsMouseDown)
            {                
                g.DrawLine(Pen, m_Begin.X, m_Begin.Y, m_End.X, m_End.Y);
            }
            else
            {                
                g.DrawLine(Pen, m_Begin.X, m_Begin.Y, m_End.X, m_End.Y);
            }
        }

        public override bool Contains(Point point)
        {
            return base.Contains(point);
        }

        public override bool ShowActivityBorder
        { 
            get 
            {
                // The border shows only when MouseDownBounds is not the all-zero rectangle and the
                // flag is set.
                return MouseDownBounds.IsEmpty == false && m_ShowActivityBorder;
            }
            protected set
            {
                m_ShowActivityBorder = value;
            }
        }

        public override Rectangle Bounds
        {
            get
            {
                // Normalizes the endpoints into a rectangle: begin (50,10) and end (20,40) give
                // (20,10,30,30). A horizontal or vertical line has zero height or width.
                return new Rectangle(
                    Math.Min(m_Begin.X, m_End.X), Math.Min(m_Begin.Y, m_End.Y),
                    Math.Abs(m_End.X - m_Begin.X), Math.Abs(m_End.Y - m_Begin.Y));
            }
            set
            {
                base.Bounds = value;
            }
        }

        public override Dictionary<NoteGrip, GraphicsPath> CalcGripPath(bool border)
        {
            int inf = GetGripInflate();      

            // There are two caches, with and without border, and each is reused while Bounds and
            // the inflate value are unchanged.
            if (border && Bounds ==m_TempGripPathBoundBorder && inf == m_TempGripInflateBorder)
                return m_TempGripPathBorder;
            if (!border && Bounds == m_TempGripPathBoundNone && inf == m_TempGripInflateNone)
                return m_TempGripPathNone;
            
            Dictionary<NoteGrip, GraphicsPath> gripPath = new Dictionary<NoteGrip, GraphicsPath>(16);

            // Endpoint grips are 1×1 squares at the points, grown by inf.
            int size = 1;            
            
            GraphicsPath pathBegin = new GraphicsPath();
            pathBegin.AddRectangle(InflateRect(m_Begin.X, m_Begin.Y, size, size, inf));

            GraphicsPath pathEnd = new GraphicsPath();
            pathEnd.AddRectangle(InflateRect(m_End.X, m_End.Y, size, size, inf));

            GraphicsPath pathIn = new GraphicsPath();
            // The In grip covers the line's bounding box grown by inf.
            pathIn.AddRectangle(InflateRect(
                Math.Min(m_Begin.X, m_End.X), Math.Min(m_Begin.Y, m_End.Y),
                Math.Abs(m_End.X - m_Begin.X), Math.Abs(m_End.Y - m_Begin.Y), inf));
            
            gripPath.Add(NoteGrip.Begin, pathBegin);            
            gripPath.Add(NoteGrip.End, pathEnd);
            gripPath.Add(NoteGrip.In, pathIn);

            if (border)
            {
                // The replaced paths are no longer handed out, so they are disposed here.
                foreach (GraphicsPath oldPath in m_TempGripPathBorder.Values)
                    oldPath.Dispose();
                // Stores the Bounds and inflate value this dictionary was built for, so the next
                // call can reuse it.
                m_TempGripPathBorder = gripPath;
                m_TempGripPathBoundBorder = Bounds;
                m_TempGripInflateBorder = inf;
                return m_TempGripPathBorder;
            }
            else
            {
                // The replaced paths are no longer handed out, so they are disposed here.
                foreach (GraphicsPath oldPath in m_TempGripPathNone.Values)
                    oldPath.Dispose();
                m_TempGripPathNone = gripPath;
                m_TempGripPathBoundNone = Bounds;
                m_TempGripInflateNone = inf;
                return m_TempGripPathNone;
            }                                                                   
        }

    }
}
