/*
 * Base class for an on-screen annotation shape. It holds a bounding rectangle, a rotation, a color
 * and a pen width, records changes to them as NoteHistory steps, and sets a refresh flag that
 * Paint clears. Mouse handling runs in the order MouseDown, MouseMove, MouseUp: MouseDown
 * snapshots the bounds, location, rotation and the grip under the cursor, MouseMove uses that
 * snapshot to create, move, resize or rotate the shape, and MouseUp ends the drag. Grip hit areas
 * are GraphicsPaths rotated with the shape and cached until the bounds, rotation or grip size
 * change. Coordinate conversion walks the Parent chain up to the shared Empty sentinel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace telnevel
{
    public class NoteObject : IDisposable
    {
        protected int m_HashCode = 0;

        /// <summary>
        /// Returns the live dictionary itself, so changes made through it do not set the refresh
        /// flag the way SetAttribute does.
        /// </summary>
        public Dictionary<string, NoteAttrValue> CustomAttributes
        {
            get { return m_CustomAttributes; }
        }

        /// <summary>
        /// Adds the entry or overwrites an existing key, then marks the object for repaint; no
        /// history step is recorded.
        /// </summary>
        public void SetAttribute(string key, NoteAttrValue value)
        {
            m_CustomAttributes[key] = value;
            m_NeedRefresh = true;
        }

        public bool Validate
        {
            get { return m_Validate; }
        }

        /// <summary>
        /// Sentinel built through the private constructor, so it skips NoteManager registration and
        /// history. The parent-walking loops stop when they reach this instance, and it is the
        /// default Parent of every object.
        /// </summary>
        public static NoteObject Empty = new NoteObject(null);

        public delegate void NoteObjectEventHandle(object sender, EventArgs args);

        /// <summary>
        /// Carries both the previous and the new page index to OnPageIndexChanged handlers.
        /// </summary>
        public class PageIndexEventArgs : EventArgs
        {
            private int m_OldPageIndex = 0;
            private int m_NewPageIndex = 0;

            public PageIndexEventArgs(int oldPageIndex, int newPageIndex)
            {
                m_OldPageIndex = oldPageIndex;
                m_NewPageIndex = newPageIndex;
            }

            public int OldPageIndex
            {
                get { return m_OldPageIndex; }
            }

            public int NewPageIndex
            {
                get { return m_NewPageIndex; }
            }
        }

        private event NoteObjectEventHandle m_PageIndexChanged = null;

        /// <summary>
        /// Explicit accessors forward subscriptions to the private m_PageIndexChanged delegate,
        /// which only PageIndex raises.
        /// </summary>
        public event NoteObjectEventHandle OnPageIndexChanged
        {
            add { m_PageIndexChanged += value; }
            remove { m_PageIndexChanged -= value; }
        }

        private NoteObject m_Parent = NoteObject.Empty;

        /// <summary>
        /// Stored defaults only; the EqualZoom and CenterZoom getters invert them while Shift or
        /// Alt is held.
        /// </summary>
        private bool m_CenterZoom = false;
        private bool m_EqualZoom = false;

        private int m_PageIndex = 0;

        protected int m_Inflate = 0;

        /// <summary>
        /// Angle in degrees, applied around Center by ContainByGrip and CalcGripPath.
        /// </summary>
        public float Rotation
        {
            get { return m_Rotation; }
            set
            {
                // Adding 1440 before the modulo keeps inputs down to -1440 non-negative, and the
                // result is rounded to whole degrees. For example, -30 becomes 1410 % 360 = 330,
                // and 359.6 rounds up to 360. Below -1440 the result stays negative, because C# %
                // keeps the sign of the dividend.
                value = (float)Convert.ToInt32(Math.Round((value + 360 * 4) % 360));
                if (m_Rotation != value)
                {
                    // The history step keeps the angle from before the change. Both the last angle
                    // region and the angle rectangle are invalidated so the angle readout is
                    // redrawn.
                    NoteHistory.Add(new NoteStep<float>(this, NoteStepType.Rotation, m_Rotation));
                    m_Rotation = value;
                    App.MainForm.Invalidate(App.m_LastAngleRegion);
                    App.m_LastAngleRegion.MakeEmpty();
                    App.MainForm.Invalidate(App.AngleRect);
                }
            }
        }

        /// <summary>
        /// Rotation can be negative for very large negative inputs, so callers use this with a
        /// 0.001 threshold to decide whether the shape is rotated at all.
        /// </summary>
        public float AbsRotation
        {
            get { return Math.Abs(m_Rotation); }
        }


        protected float m_Rotation = 0;


        private Rectangle m_Bounds = new Rectangle();

        /// <summary>
        /// Rotation converted to radians; for example, 90 gives π/2.
        /// </summary>
        public float ArcRotation
        {
            get { return (float)(m_Rotation * Math.PI / 180.0); }
        }

        /// <summary>
        /// Setting an empty rectangle changes the bounds without a history step. Any non-empty
        /// assignment records the previous bounds, even when the value is unchanged, so every
        /// MouseMove resize adds a step.
        /// </summary>
        public virtual Rectangle Bounds
        {
            get { return m_Bounds; }
            set
            {
                if (!value.IsEmpty)
                {
                    NoteHistory.Add(new NoteStep<Rectangle>(this, NoteStepType.BoundRectangle, this.Bounds));
                }
                m_Bounds = value;
                m_NeedRefresh = true;
            }
        }

        public NoteObject Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                // Use NoteObject.Empty rather than null for "no parent"; the coordinate loops
                // depend on reaching that sentinel.
                if (value == null) throw new NullReferenceException();
                m_Parent = value;
                m_NeedRefresh = true;
            }
        }

        /// <summary>
        /// X, Y, Width and Height setters all go through Bounds, so each one records a history
        /// step.
        /// </summary>
        public int X
        {
            get { return m_Bounds.X; }
            set { this.Bounds = new Rectangle(value, Bounds.Y, Bounds.Width, Bounds.Height); }
        }

        public int Y
        {
            get { return m_Bounds.Y; }
            set { this.Bounds = new Rectangle(Bounds.X, value, Bounds.Width, Bounds.Height); }
        }

        public int Width
        {
            get { return m_Bounds.Width; }
            set
            {
                this.Bounds = new Rectangle(
                    Bounds.X,
                    Bounds.Y,
                    value,
                    Bounds.Height
                );
            }
        }

        public int Height
        {
            get { return m_Bounds.Height; }
            set
            {
                this.Bounds = new Rectangle(
                    Bounds.X,
                    Bounds.Y,
                    Bounds.Width,
                    value
                );
            }
        }

        public virtual bool ShowActivityBorder
        {
            get
            {
                return m_ShowActivityBorder;
            }
            protected set
            {
                m_ShowActivityBorder = value;
            }
        }

        /// <summary>
        /// The width of the shared pen is reset to the monitor-scaled RenderPenWidth on every read.
        /// The object owns this pen and disposes it when Color or PenWidth changes.
        /// </summary>
        public Pen Pen
        {
            get
            {
                m_Pen.Width = RenderPenWidth;
                return m_Pen;
            }
        }

        /// <summary>
        /// Starts as a 1-pixel white pen. After the first Color or PenWidth change it becomes a
        /// translucent black (alpha 32) pen that is 6 wider than the pen width.
        /// </summary>
        public Pen ShadowPen
        {
            get { return m_ShadowPen; }
        }

        public int Right
        {
            get { return this.X + this.Width; }
        }

        public int Bottom
        {
            get { return this.Y + this.Height; }
        }

        /// <summary>
        /// Integer division truncates; for example, X 10 and Width 5 give 12.
        /// </summary>
        public int MiddleWidth
        {
            get
            {
                return this.X + this.Width / 2;
            }
        }

        public int MiddleHeight
        {
            get
            {
                return this.Y + this.Height / 2;
            }
        }

        /// <summary>
        /// Writes m_Bounds directly and bypasses the Bounds setter, so no history step is recorded
        /// here. The In drag in MouseMove records its own LocationPoint step before assigning.
        /// </summary>
        public virtual Point Location
        {
            get
            {
                return m_Bounds.Location;
            }
            set
            {
                m_Bounds.Location = value;
                m_NeedRefresh = true;
            }
        }

        public bool NeedRefresh
        {
            get { return m_NeedRefresh; }
        }

        /// <summary>
        /// Only raises the flag; Paint clears it again.
        /// </summary>
        public void Refresh()
        {
            m_NeedRefresh = true;
        }

        /// <summary>
        /// Bounds shrunk by m_InputTextInflate on every side. For example, (0,0,100,50) gives
        /// (6,6,88,38). Widths or heights under 12 produce a negative size.
        /// </summary>
        public Rectangle InputTextRectangle
        {
            get
            {
                return new Rectangle(X + m_InputTextInflate, Y + m_InputTextInflate, Width - 2 * m_InputTextInflate, Height - 2 * m_InputTextInflate);
            }
        }

        public SmoothingMode SmoothingMode
        {
            get
            {
                return m_SmoothingMode;
            }
        }

        /// <summary>
        /// Read on every call, so pressing or releasing Shift in the middle of a drag switches
        /// proportional resizing immediately.
        /// </summary>
        public Boolean EqualZoom
        {
            get
            {
                if ((Control.ModifierKeys & Keys.Shift) != Keys.None) return !m_EqualZoom;
                return m_EqualZoom;
            }
            set
            {
                m_EqualZoom = value;
            }
        }

        /// <summary>
        /// Alt inverts the stored setting, which switches between resizing from the opposite edge
        /// and resizing symmetrically around the snapshot center.
        /// </summary>
        public Boolean CenterZoom
        {
            get
            {
                if ((Control.ModifierKeys & Keys.Alt) != Keys.None) return !m_CenterZoom;
                return m_CenterZoom;
            }
            set
            {
                m_CenterZoom = value;
            }
        }

        public virtual Color Color
        {
            get { return m_Color; }
            set
            {
                // On a real change the old color goes to history, and both pens are disposed and
                // rebuilt with the logical m_PenWidth; the Pen getter applies the scaled width
                // later.
                if (m_Color != value)
                {
                    NoteHistory.Add(new NoteStep<Color>(this, NoteStepType.ForeColor, m_Color));
                    m_Color = value;
                    m_Pen.Dispose();
                    m_ShadowPen.Dispose();
                    m_Pen = new Pen(m_Color, m_PenWidth);
                    m_ShadowPen = new Pen(Color.FromArgb(32, 0, 0, 0), m_PenWidth + 6);
                    m_NeedRefresh = true;
                }
            }
        }

        public virtual String Text
        {
            get { return m_Text; }
            set
            {
                // No history step is recorded for text changes.
                m_Text = value;
                m_NeedRefresh = true;
            }
        }

        public bool HasInputText
        {
            get { return m_HasInputText; }
        }

        public int PageIndex
        {
            get { return m_PageIndex; }
            set
            {
                // The event fires only for a different value, and only after the new index is
                // stored, so handlers see PageIndex already updated while the args keep the old
                // value.
                if (m_PageIndex != value)
                {
                    PageIndexEventArgs args = new PageIndexEventArgs(m_PageIndex, value);
                    m_PageIndex = value;
                    if (m_PageIndexChanged != null) m_PageIndexChanged(this, args);
                }
            }
        }

        /// <summary>
        /// Rotates p around o by an angle in degrees and rounds to whole pixels. For example, p
        /// (10,0), o (0,0) and 90 give (0,10), which is clockwise on screen because Y grows
        /// downward. Passing -Rotation maps a screen point into the shape's unrotated frame.
        /// </summary>
        public static Point RotatePoint(PointF p, Point o, double angle)
        {
            angle = angle * Math.PI / 180.0;
            return Point.Round(new PointF(
                (float)(Math.Cos(angle) * (p.X - o.X) - Math.Sin(angle) * (p.Y - o.Y) + o.X),
                (float)(Math.Sin(angle) * (p.X - o.X) + Math.Cos(angle) * (p.Y - o.Y) + o.Y)
                ));
        }

        public Point Center
        {
            get
            {
                return new Point(X + Width / 2, Y + Height / 2);
            }
        }

        /// <summary>
        /// Center of the bounds captured at MouseDown, so it stays fixed while Bounds changes
        /// during a drag.
        /// </summary>
        public Point MouseDownCenter
        {
            get
            {
                return new Point(m_MouseDownBounds.X + m_MouseDownBounds.Width / 2, m_MouseDownBounds.Y + m_MouseDownBounds.Height / 2);
            }
        }

        public virtual bool Contains(Point p)
        {
            return ContainByGrip(p, true);
        }

        /// <summary>
        /// A rotated shape is tested with its bounds region rotated about Center. An unrotated
        /// shape uses Rectangle.Contains, which excludes the right and bottom edges. Grip areas
        /// count only when withGrip is set and this object is NoteManager.ActivityNote.
        /// </summary>
        public virtual bool ContainByGrip(Point point, bool withGrip)
        {
            if (AbsRotation > 0.001)
            {
                using (Region region = new Region(this.Bounds))
                {
                    using (Matrix matrix = new Matrix())
                    {
                        matrix.RotateAt(Rotation, Point.Round(this.Center));
                        region.Transform(matrix);
                    }
                    if (region.IsVisible(point)) return true;
                }
            }
            else
            {
                if (Bounds.Contains(point)) return true;
            }

            if (!withGrip) return false;

            if (NoteManager.ActivityNote == this)
            {
                foreach (KeyValuePair<NoteGrip, GraphicsPath> kvp in this.CalcGripPath())
                {
                    if (kvp.Value.IsVisible(point)) return true;
                }
            }
            return false;
        }


        protected int m_GripWidth = 8;

        /// <summary>
        /// When false, MouseMove handles only the In grip (moving) and ignores resize and rotate
        /// grips.
        /// </summary>
        protected bool m_ResizeEnable = true;

        protected Pen m_Pen = new Pen(Color.Red);
        protected Pen m_ShadowPen = new Pen(Color.White);

        /// <summary>
        /// Logical width before monitor scaling; RenderPenWidth multiplies it by AnnotationScale.
        /// </summary>
        private float m_PenWidth = 3;

        public float PenWidth
        {
            get { return m_PenWidth; }
            set
            {
                if (m_PenWidth != value)
                {
                    // Same pattern as the Color setter: the old width goes to history and both
                    // pens are rebuilt.
                    NoteHistory.Add(new NoteStep<float>(this, NoteStepType.PenWidthFloat, m_PenWidth));
                    m_PenWidth = value;
                    m_Pen.Dispose();
                    m_ShadowPen.Dispose();
                    m_Pen = new Pen(m_Color, m_PenWidth);
                    m_ShadowPen = new Pen(Color.FromArgb(32, 0, 0, 0), m_PenWidth + 6);
                    m_NeedRefresh = true;
                }
            }
        }

        public float AnnotationScale
        {
            get
            {
                // While the bounds are still empty (a shape not yet drawn) the mouse position
                // picks the monitor; otherwise the shape's center does.
                Point centerOfBounds = Bounds.IsEmpty ? App.MousePositionClient : Center;
                return ScreenExtensions.GetAnnotationScalingFactor(App.MainForm, centerOfBounds);
            }
        }

        public float RenderPenWidth
        {
            get
            {
                // Never below 1; for example, width 3 at scale 1.5 gives 4.5.
                return Math.Max(1, m_PenWidth * AnnotationScale);
            }
        }

        public int RenderPenSize
        {
            get
            {
                // Math.Round rounds halves to even, so 4.5 becomes 4 and 5.5 becomes 6.
                return Math.Max(1, Convert.ToInt32(Math.Round(RenderPenWidth)));
            }
        }

        protected int m_InputTextInflate = 6;

        protected bool m_ShowActivityBorder = true;

        protected SmoothingMode m_SmoothingMode = SmoothingMode.AntiAlias;

        /// <summary>
        /// When false, CalcGripPath adds no Rotate grip.
        /// </summary>
        protected bool m_EnableRotation = true;

        protected bool m_NeedRefresh = false;

        protected bool m_HasInputText = false;

        /// <summary>
        /// Exposed read-only through Validate; only subclasses can change it.
        /// </summary>
        protected bool m_Validate = true;

        private Color m_Color = Color.FromArgb(255, 128, 128);
        protected string m_Text = string.Empty;

        protected Dictionary<String, NoteAttrValue> m_CustomAttributes = new Dictionary<string, NoteAttrValue>(4);

        #region Draw Cache
        private Dictionary<NoteGrip, GraphicsPath> m_TempPath = new Dictionary<NoteGrip, GraphicsPath>(16);
        private Rectangle m_TempBounds = Rectangle.Empty;
        /// <summary>
        /// Two grip-path caches, one per border flag. Each is keyed by the bounds, grip inflate and
        /// rotation used to build it. The initial inflate of -1 makes the first call rebuild even
        /// for empty bounds and zero rotation, unless GetGripInflate returns -1.
        /// </summary>
        protected Dictionary<NoteGrip, GraphicsPath> m_TempGripPathNone = new Dictionary<NoteGrip, GraphicsPath>(16);
        protected Dictionary<NoteGrip, GraphicsPath> m_TempGripPathBorder = new Dictionary<NoteGrip, GraphicsPath>(16);
        protected Rectangle m_TempGripPathBoundNone = Rectangle.Empty;
        protected Rectangle m_TempGripPathBoundBorder = Rectangle.Empty;
        protected int m_TempGripInflateNone = -1;
        protected int m_TempGripInflateBorder = -1;
        protected float m_TempRotationNone = 0;
        protected float m_TempRotationBorder = 0;
        #endregion

        /// <summary>
        /// Used only to build Empty, so the sentinel never registers with NoteManager or history.
        /// </summary>
        private NoteObject(NoteObject parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Every other instance registers itself with NoteManager. Each one except a NoteSelection
        /// also records a NoteAddObject step. This runs before any subclass constructor body.
        /// </summary>
        public NoteObject()
        {
            m_Parent = NoteObject.Empty;
            NoteManager.Add(this);

            if (!(this is NoteSelection)) NoteHistory.Add(new NoteStep<int>(this, NoteStepType.NoteAddObject, 0));
        }

        /// <summary>
        /// Setting PageIndex to -1 raises OnPageIndexChanged if the index was different. The parent
        /// is reset to the sentinel.
        /// </summary>
        public void Dispose()
        {
            NoteManager.Remove(this);
            this.PageIndex = -1;
            m_Parent = NoteObject.Empty;
        }

        public virtual Dictionary<NoteGrip, GraphicsPath> CalcGripPath() { return CalcGripPath(false); }
        /// <summary>
        /// Returns the cached dictionary while the bounds, rotation and grip inflate still match.
        /// The returned paths belong to the object and are disposed on the next rebuild for the
        /// same flag, so callers should neither keep nor dispose them. In this implementation the
        /// flag only selects the cache slot; both build the same geometry.
        /// </summary>
        public virtual Dictionary<NoteGrip, GraphicsPath> CalcGripPath(bool border)
        {
            int gripInflate = GetGripInflate();

            if (border && Bounds == m_TempGripPathBoundBorder && Rotation == m_TempRotationBorder && gripInflate == m_TempGripInflateBorder)
            {
                return m_TempGripPathBorder;
            }
            if (!border && Bounds == m_TempGripPathBoundNone && Rotation == m_TempRotationNone && gripInflate == m_TempGripInflateNone)
            {
                return m_TempGripPathNone;
            }
            // Eight resize handles, each a square of side 2×inflate centered on a corner or edge
            // midpoint. For example, with inflate 4 and bounds (100,100,200,100), TopLeft is
            // (96,96,8,8) and Top is centered at (200,100).
            Dictionary<NoteGrip, GraphicsPath> gripPath = new Dictionary<NoteGrip, GraphicsPath>(16);
            Rectangle bounds = Bounds;
            int Left = bounds.Left;
            int Top = bounds.Top;
            int Right = bounds.Right;
            int Bottom = bounds.Bottom;
            int middleX = Left + bounds.Width / 2;
            int middleY = Top + bounds.Height / 2;
            GraphicsPath pathLeftTop = new GraphicsPath();
            pathLeftTop.AddRectangle(InflatePoint(Left, Top, gripInflate));
            GraphicsPath pathRightTop = new GraphicsPath();
            pathRightTop.AddRectangle(InflatePoint(Right, Top, gripInflate));
            GraphicsPath pathLeftBottom = new GraphicsPath();
            pathLeftBottom.AddRectangle(InflatePoint(Left, Bottom, gripInflate));
            GraphicsPath pathRightBottom = new GraphicsPath();
            pathRightBottom.AddRectangle(InflatePoint(Right, Bottom, gripInflate));
            GraphicsPath pathTopMiddle = new GraphicsPath();
            pathTopMiddle.AddRectangle(InflatePoint(middleX, Top, gripInflate));
            GraphicsPath pathBottomMiddle = new GraphicsPath();
            pathBottomMiddle.AddRectangle(InflatePoint(middleX, Bottom, gripInflate));
            GraphicsPath pathMiddleLeft = new GraphicsPath();
            pathMiddleLeft.AddRectangle(InflatePoint(Left, middleY, gripInflate));
            GraphicsPath pathMiddleRight = new GraphicsPath();
            pathMiddleRight.AddRectangle(InflatePoint(Right, middleY, gripInflate));
            gripPath.Add(NoteGrip.TopLeft, pathLeftTop);
            gripPath.Add(NoteGrip.TopRight, pathRightTop);
            gripPath.Add(NoteGrip.BottomLeft, pathLeftBottom);
            gripPath.Add(NoteGrip.BottomRight, pathRightBottom);
            gripPath.Add(NoteGrip.Top, pathTopMiddle);
            gripPath.Add(NoteGrip.Bottom, pathBottomMiddle);
            gripPath.Add(NoteGrip.Left, pathMiddleLeft);
            gripPath.Add(NoteGrip.Right, pathMiddleRight);
            if (m_EnableRotation)
            {
                GraphicsPath rotatePath = new GraphicsPath();
                // Four squares of side 4×inflate, centered diagonally outside each corner by
                // inflate. For example, with inflate 4 the top-right corner (300,100) gives
                // (296,88,16,16), which overlaps the TopRight handle; MouseDown takes whichever
                // grip it reaches first.
                rotatePath.AddRectangle(InflatePoint(Right + gripInflate, Top - gripInflate, 2 * gripInflate));
                rotatePath.AddRectangle(InflatePoint(Right + gripInflate, Bottom + gripInflate, 2 * gripInflate));
                rotatePath.AddRectangle(InflatePoint(Left - gripInflate, Top - gripInflate, 2 * gripInflate));
                rotatePath.AddRectangle(InflatePoint(Left - gripInflate, Bottom + gripInflate, 2 * gripInflate));
                gripPath.Add(NoteGrip.Rotate, rotatePath);
            }

            // The same rotation about the rounded Center that ContainByGrip uses, so hit-testing
            // matches the drawn shape.
            if (AbsRotation > 0.001)
            {
                using (Matrix matrix = new Matrix())
                {
                    matrix.RotateAt(Rotation, Point.Round(Center));
                    foreach (KeyValuePair<NoteGrip, GraphicsPath> g in gripPath)
                    {
                        g.Value.Transform(matrix);
                    }
                }
            }

            if (border)
            {
                // The old paths are disposed before the cache slot is replaced.
                foreach (GraphicsPath old in m_TempGripPathBorder.Values) old.Dispose();
                m_TempGripPathBorder = gripPath;
                m_TempGripPathBoundBorder = this.Bounds;
                m_TempGripInflateBorder = gripInflate;
                m_TempRotationBorder = Rotation;
                return m_TempGripPathBorder;
            }
            else
            {
                foreach (GraphicsPath old in m_TempGripPathNone.Values) old.Dispose();
                m_TempGripPathNone = gripPath;
                m_TempGripPathBoundNone = this.Bounds;
                m_TempGripInflateNone = gripInflate;
                m_TempRotationNone = Rotation;
                return m_TempGripPathNone;
            }
        }

        /// <summary>
        /// A 4-pixel handle half-size scaled by the monitor factor at the shape's center.
        /// </summary>
        protected int GetGripInflate()
        {
            float scalingFactor = ScreenExtensions.GetScalingFactor(App.MainForm, Center);
            return ScreenExtensions.ScalePixel(4, scalingFactor);
        }

        /// <summary>
        /// Grows the rectangle on every side; for example, (10,10,20,20) with inflate 2 gives
        /// (8,8,24,24).
        /// </summary>
        public Rectangle InflateRect(int x, int y, int w, int h, int inflate)
        {
            return new Rectangle(x - inflate, y - inflate, w + 2 * inflate, h + 2 * inflate);
        }

        /// <summary>
        /// A square centered on the point; for example, (50,50) with inflate 4 gives (46,46,8,8).
        /// </summary>
        public Rectangle InflatePoint(int x, int y, int inflate)
        {
            return new Rectangle(x - inflate, y - inflate, 2 * inflate, 2 * inflate);
        }

        private NoteGrip m_MouseDownGrip = NoteGrip.None;
        public NoteGrip MouseDownGrip
        {
            get { return m_MouseDownGrip; }
        }
        private Point m_MouseDownPoint = new Point();
        public Point MouseDownPoint
        {
            get { return m_MouseDownPoint; }
        }

        private Point m_MouseDownPosition = new Point();
        public Point MouseDownPosition
        {
            get { return m_MouseDownPosition; }
        }

        /// <summary>
        /// Mouse position at press, mapped into the unrotated frame; the Rotate case measures its
        /// start angle from this.
        /// </summary>
        private Point m_RotateMouseDownPosition = new Point();

        private Point m_MouseDownLocation = new Point();

        public Point MouseDownLocation
        {
            get { return m_MouseDownLocation; }
        }

        private Rectangle m_MouseDownBounds = new Rectangle();
        public Rectangle MouseDownBounds
        {
            get { return m_MouseDownBounds; }
        }

        private float m_MouseDownRotation = 0;

        private bool m_IsMouseDown = false;

        public bool IsMouseDown
        {
            get { return m_IsMouseDown; }
        }

        /// <summary>
        /// Must run before MouseMove; it snapshots everything a drag measures from.
        /// </summary>
        public virtual void MouseDown(MouseEventArgs e)
        {
            // Press point in the unrotated frame, relative to Location.
            m_MouseDownPoint = new Point(RotatePoint(App.MousePositionClient, Center, -Rotation).X - Location.X, RotatePoint(App.MousePositionClient, Center, -Rotation).Y - Location.Y);
            m_MouseDownLocation = Location;
            m_MouseDownPosition = App.MousePositionClient;
            m_RotateMouseDownPosition = RotatePoint(App.MousePositionClient, Center, -Rotation);
            m_MouseDownGrip = NoteGrip.None;
            m_MouseDownBounds = Bounds;
            m_MouseDownRotation = Rotation;

            // The first grip whose path contains the press point is chosen.
            Dictionary<NoteGrip, GraphicsPath> gripPath = CalcGripPath();
            foreach (NoteGrip grip in gripPath.Keys)
            {
                GraphicsPath path = gripPath[grip];
                if (path.IsVisible(MouseDownPosition.X, MouseDownPosition.Y))
                {
                    m_MouseDownGrip = grip;
                    break;
                }
            }

            // A NoteSelection with no hit gets a second test with the press point offset by its
            // Location.
            if (this.m_MouseDownGrip == NoteGrip.None && this is NoteSelection)
            {
                Dictionary<NoteGrip, GraphicsPath> gripPath2 = CalcGripPath();
                foreach (NoteGrip grip in gripPath2.Keys)
                {
                    GraphicsPath path = gripPath2[grip];
                    if (path.IsVisible(MouseDownPosition.X + MouseDownLocation.X, MouseDownPosition.Y + MouseDownLocation.Y))
                    {
                        m_MouseDownGrip = grip;
                        break;
                    }
                }
            }

            // A press inside the shape but on no grip becomes a move (In); otherwise the grip
            // stays None and MouseMove does nothing.
            if (this.m_MouseDownGrip == NoteGrip.None && this.ContainByGrip(MouseDownPosition, false)) m_MouseDownGrip = NoteGrip.In;
            m_IsMouseDown = true;
        }

        public virtual void MouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // An empty snapshot means the shape is being created by dragging. The bounds
                // follow the normalized rectangle from the press point to the mouse, and may be
                // zero-sized. For example, press (100,100) with the mouse at (60,130) gives
                // (60,100,40,30).
                if (MouseDownBounds.Size.IsEmpty)
                {
                    Rectangle MouseRectangle = new Rectangle(MouseDownPosition.X, MouseDownPosition.Y, App.MousePositionClient.X - MouseDownPosition.X, App.MousePositionClient.Y - MouseDownPosition.Y);
                    Bounds = new Rectangle(
                        Math.Min(MouseRectangle.X, MouseRectangle.Right),
                        Math.Min(MouseRectangle.Y, MouseRectangle.Bottom),
                        Math.Max(Math.Abs(MouseRectangle.Width), 0),
                        Math.Max(Math.Abs(MouseRectangle.Height), 0)
                        );
                    m_NeedRefresh = true;
                }
            }

            if (m_IsMouseDown)
            {
                if (m_ResizeEnable || NoteGrip.In == m_MouseDownGrip)
                {
                    // The mouse is mapped back by the press-time rotation around the press-time
                    // center, so edge and corner grips work along the shape's own axes.
                    Point rotatedMousePoint = RotatePoint(App.MousePositionClient, MouseDownCenter, -m_MouseDownRotation);
                    Rectangle r = new Rectangle();
                    switch (m_MouseDownGrip)
                    {
                        case NoteGrip.In:
                            // Every move event records the location before it changes.
                            NoteHistory.Add(new NoteStep<Point>(this, NoteStepType.LocationPoint, this.Location));
                            // The offset from the press is added to the snapshot location, then
                            // clamped to 0 and to the AllScreenBound size minus the shape size. A
                            // shape wider than that size is pinned to 0.
                            Point p = new Point(m_MouseDownLocation.X + App.MousePositionClient.X - MouseDownPosition.X,
                            m_MouseDownLocation.Y + App.MousePositionClient.Y - MouseDownPosition.Y);
                            p.X = Math.Max(0, Math.Min(App.AllScreenBound.Width - Width, p.X));
                            p.Y = Math.Max(0, Math.Min(App.AllScreenBound.Height - Height, p.Y));
                            Location = p;
                            m_NeedRefresh = true;
                            break;
                        case NoteGrip.Left:
                            // Without CenterZoom the right edge stays fixed. With it, the right
                            // edge mirrors the left: for snapshot X 100 and Right 300 with the
                            // mouse at 120, the new edges are 120 and 280.
                            if (CenterZoom) Bounds = FromLTRB(
                                rotatedMousePoint.X, m_MouseDownBounds.Y,
                                m_MouseDownBounds.Right + (m_MouseDownBounds.X - rotatedMousePoint.X), m_MouseDownBounds.Bottom);
                            else Bounds = FromLTRB(rotatedMousePoint.X, m_MouseDownBounds.Y, m_MouseDownBounds.Right, m_MouseDownBounds.Bottom);
                            m_NeedRefresh = true;
                            break;
                        case NoteGrip.Top:
                            if (CenterZoom) Bounds = FromLTRB(
                                m_MouseDownBounds.X, rotatedMousePoint.Y,
                                m_MouseDownBounds.Right, m_MouseDownBounds.Bottom + (m_MouseDownBounds.Y - rotatedMousePoint.Y));
                            else Bounds = FromLTRB(m_MouseDownBounds.X, rotatedMousePoint.Y, m_MouseDownBounds.Right, m_MouseDownBounds.Bottom);
                            m_NeedRefresh = true;
                            break;
                        case NoteGrip.Right:
                            // The mirrored left edge moves out by as much as the right edge does,
                            // keeping the snapshot's horizontal center.
                            if (CenterZoom) Bounds = FromLTRB(m_MouseDownBounds.X - (rotatedMousePoint.X - m_MouseDownBounds.Right), m_MouseDownBounds.Y,
                                rotatedMousePoint.X, m_MouseDownBounds.Bottom);
                            else Bounds = FromLTRB(m_MouseDownBounds.X, m_MouseDownBounds.Y, rotatedMousePoint.X, m_MouseDownBounds.Bottom);
                            m_NeedRefresh = true;
                            break;
                        case NoteGrip.Bottom:
                            if (CenterZoom) Bounds = FromLTRB(m_MouseDownBounds.X, m_MouseDownBounds.Y + (m_MouseDownBounds.Bottom - rotatedMousePoint.Y),
                                m_MouseDownBounds.Right, rotatedMousePoint.Y);
                            else Bounds = FromLTRB(m_MouseDownBounds.X, m_MouseDownBounds.Y, m_MouseDownBounds.Right, rotatedMousePoint.Y);
                            m_NeedRefresh = true;
                            break;
                        // The proportion comes from the current Bounds, not the snapshot, and uses
                        // integer arithmetic, so it truncates and is skipped while Bounds.Width is
                        // zero. For example, with Bounds (100,100,200,100) and the mouse at X 120,
                        // Y becomes 20*100/200+100 = 110.
                        case NoteGrip.TopLeft:
                            // The proportion comes from the current Bounds, not the snapshot, and
                            // uses integer arithmetic, so it truncates and is skipped while
                            // Bounds.Width is zero. For example, with Bounds (100,100,200,100)
                            // and the mouse at X 120, Y becomes 20*100/200+100 = 110.
                            if (EqualZoom && Bounds.Width != 0) rotatedMousePoint.Y = (rotatedMousePoint.X - Bounds.X) * Bounds.Height / Bounds.Width + Bounds.Y;
                            if (CenterZoom) r = FromLTRB(rotatedMousePoint.X, rotatedMousePoint.Y,
                                m_MouseDownBounds.Right + (m_MouseDownBounds.X - rotatedMousePoint.X), m_MouseDownBounds.Bottom + (m_MouseDownBounds.Y - rotatedMousePoint.Y));
                            else r = FromLTRB(rotatedMousePoint.X, rotatedMousePoint.Y, m_MouseDownBounds.Right, m_MouseDownBounds.Bottom);
                            Bounds = r;
                            m_NeedRefresh = true;
                            break;
                        case NoteGrip.TopRight:
                            // Proportion measured from the current right edge; for example, Bounds
                            // (100,100,200,100) with X 280 gives Y = 20*100/200+100 = 110.
                            if (EqualZoom && Bounds.Width != 0) rotatedMousePoint.Y = (Bounds.Right - rotatedMousePoint.X) * Bounds.Height / Bounds.Width + Bounds.Top;
                            if (CenterZoom) Bounds = FromLTRB(m_MouseDownBounds.X - (rotatedMousePoint.X - m_MouseDownBounds.Right), rotatedMousePoint.Y,
                                rotatedMousePoint.X, m_MouseDownBounds.Bottom + (m_MouseDownBounds.Y - rotatedMousePoint.Y));
                            else Bounds = FromLTRB(m_MouseDownBounds.X, rotatedMousePoint.Y, rotatedMousePoint.X, m_MouseDownBounds.Bottom);
                            m_NeedRefresh = true;
                            break;
                        case NoteGrip.BottomLeft:
                            if (EqualZoom && Bounds.Width != 0) rotatedMousePoint.Y = (Bounds.Left - rotatedMousePoint.X) * Bounds.Height / Bounds.Width + Bounds.Bottom;
                            if (CenterZoom) Bounds = FromLTRB(rotatedMousePoint.X, m_MouseDownBounds.Y + (m_MouseDownBounds.Bottom - rotatedMousePoint.Y),
                                m_MouseDownBounds.Right + (m_MouseDownBounds.X - rotatedMousePoint.X), rotatedMousePoint.Y);
                            else Bounds = FromLTRB(rotatedMousePoint.X, m_MouseDownBounds.Y, m_MouseDownBounds.Right, rotatedMousePoint.Y);
                            m_NeedRefresh = true;
                            break;
                        case NoteGrip.BottomRight:
                            // With Bounds (100,100,200,100) and the mouse at X 320, Y becomes
                            // 20*100/200+200 = 210, so width and height grow by 20 and 10.
                            if (EqualZoom && Bounds.Width != 0) rotatedMousePoint.Y = (rotatedMousePoint.X - Bounds.Right) * Bounds.Height / Bounds.Width + Bounds.Bottom;
                            if (CenterZoom) Bounds = FromLTRB(m_MouseDownBounds.X + (m_MouseDownBounds.Right - rotatedMousePoint.X), m_MouseDownBounds.Y + (m_MouseDownBounds.Bottom - rotatedMousePoint.Y),
                                rotatedMousePoint.X, rotatedMousePoint.Y);
                            else Bounds = FromLTRB(m_MouseDownBounds.X, m_MouseDownBounds.Y, rotatedMousePoint.X, rotatedMousePoint.Y);
                            m_NeedRefresh = true;
                            break;
                        case NoteGrip.Rotate:
                            // Both angles are measured in the same unrotated frame around the
                            // snapshot center, and their difference is added to the press
                            // rotation. For example, a press right of center (0°) dragged to below
                            // center (90°) adds 90.
                            float dx = rotatedMousePoint.X - MouseDownCenter.X;
                            float dy = rotatedMousePoint.Y - MouseDownCenter.Y;
                            float startDx = m_RotateMouseDownPosition.X - MouseDownCenter.X;
                            float startDy = m_RotateMouseDownPosition.Y - MouseDownCenter.Y;
                            float mouseAngle = (float)(Math.Atan2(dy, dx) * 180.0 / Math.PI);
                            float startMouseAngle = (float)(Math.Atan2(startDy, startDx) * 180.0 / Math.PI);
                            Rotation = m_MouseDownRotation + mouseAngle - startMouseAngle;
                            // The readout shows the normalized whole-degree value, because the
                            // Rotation setter has already rounded it.
                            App.AngleString = Rotation.ToString() + "°";
                            m_NeedRefresh = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Orders the edges, so dragging past the opposite edge flips the rectangle instead of
        /// giving it a negative size. For example, (300,100,120,200) gives (120,100,180,100).
        /// </summary>
        Rectangle FromLTRB(int left, int top, int right, int bottom)
        {
            return Rectangle.FromLTRB(
                Math.Min(left, right),
                Math.Min(top, bottom),
                Math.Max(left, right),
                Math.Max(top, bottom)
                );
        }

        public virtual void MouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Finishes a shape created by dragging: the final rectangle is set with at least
                // 1×1. A click without movement leaves the bounds unchanged.
                if (MouseDownBounds.Size.IsEmpty && MouseDownPosition != App.MousePositionClient)
                {
                    Rectangle MouseRectangle = new Rectangle(MouseDownPosition.X, MouseDownPosition.Y, App.MousePositionClient.X - MouseDownPosition.X, App.MousePositionClient.Y - MouseDownPosition.Y);
                    Bounds = new Rectangle(
                        Math.Min(MouseRectangle.X, MouseRectangle.Right),
                        Math.Min(MouseRectangle.Y, MouseRectangle.Bottom),
                        Math.Max(Math.Abs(MouseRectangle.Width), 1),
                        Math.Max(Math.Abs(MouseRectangle.Height), 1)
                        );
                }
            }
            m_IsMouseDown = false;
        }

        public virtual void MouseDoubleClick(MouseEventArgs e)
        {
        }

        public virtual void Deactivity()
        {
        }

        /// <summary>
        /// Adds this object's Location and then each ancestor's until the sentinel. For example, p
        /// (5,5), own location (10,20) and a parent at (100,50) give (115,75).
        /// </summary>
        public Point PointToScreen(Point p)
        {
            for (NoteObject o = this; o != NoteObject.Empty; o = o.Parent)
            {
                p.Offset(o.Location);
            }
            return p;
        }

        public Point PointToScreen(int x, int y)
        {
            return PointToScreen(new Point(x, y));
        }

        /// <summary>
        /// Inverse of PointToScreen: subtracts the same chain of locations.
        /// </summary>
        public Point PointToClient(Point p)
        {
            for (NoteObject o = this; o != NoteObject.Empty; o = o.Parent)
            {
                p.Offset(-(o.X), -(o.Y));
            }
            return p;
        }

        public Rectangle RectangleToScreen(Rectangle rect)
        {
            for (NoteObject o = this; o != NoteObject.Empty; o = o.Parent)
            {
                rect.Offset(o.Location);
            }
            return rect;
        }

        public Rectangle RectangleToClient(Rectangle rect)
        {
            for (NoteObject o = this; o != NoteObject.Empty; o = o.Parent)
            {
                rect.Offset(-(o.X), -(o.Y));
            }
            return rect;
        }

        /// <summary>
        /// Default drawing ignores rotation and draws a black outline with a white outline 1 pixel
        /// inside it. The refresh flag is cleared first, so overrides that call this base method
        /// mark the object as painted.
        /// </summary>
        public virtual void Paint(Graphics g)
        {
            m_NeedRefresh = false;
            g.DrawRectangle(Pens.Black, Bounds);
            Rectangle r = Bounds;
            r.Inflate(-1, -1);
            g.DrawRectangle(Pens.White, r);
        }
    }
}
