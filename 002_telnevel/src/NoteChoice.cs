/*
 * Draws a list of items as an endless vertical wheel with nine visible rows, and animates it so
 * the selected item settles in the middle row. Selection changes come from the mouse wheel, from
 * clicks or from the SelectedIndex setter. The setter computes a target offset, records the start
 * offset and time, and starts PaintTimer, whose ticks move m_Offset toward the target over about
 * 100 ms. OnPaint and PointToIndex both place row i at NoteRound of its unwrapped position, so
 * drawing and hit-testing agree while rows wrap around. Subclasses supply the items and override
 * PaintItem, and clicks report the chosen item through AfterSelected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace telnevel
{
    public class NoteChoice : UserControl
    {
        /// <summary>
        /// Signature for AfterSelected handlers, which receive the clicked item.
        /// </summary>
        public delegate void ChoiceItemHandler(object sender, NoteChoiceItem item);
        /// <summary>
        /// Current vertical scroll of row 0 in pixels. It may run outside one cycle, because
        /// NoteRound wraps the positions when drawing.
        /// </summary>
        private int m_Offset = 0;
        /// <summary>
        /// Target offset that puts the selected row in the middle row.
        /// </summary>
        private int m_DestOffset = 0;
        /// <summary>
        /// Offset at the start of the current animation; the timer interpolates from here.
        /// </summary>
        private int m_BeginOffset = 0;
        protected List<NoteChoiceItem> m_Items = new List<NoteChoiceItem>(128);
        /// <summary>
        /// Number of visible rows; ItemHeight splits m_Height among them.
        /// </summary>
        protected int m_ShowItemCount = 9;
        /// <summary>
        /// -1 means nothing has been selected yet.
        /// </summary>
        protected int m_SelectedIndex = -1;
        private DateTime m_BeginTime = DateTime.Now;
        /// <summary>
        /// Total height used to compute ItemHeight. It is replaced on Load and by SetItemMetrics.
        /// </summary>
        private int m_Height = 0xdc;
        /// <summary>
        /// Row under the mouse, or -1; it becomes the hover flag passed to PaintItem.
        /// </summary>
        private int m_HoveredIndex = -1;

        public NoteChoice()
        {
            this.InitializeComponent();
            base.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            ResizeRedraw = true;
            DoubleBuffered = true;
            this.MouseWheel += new MouseEventHandler(this.NoteChoice_MouseWheel);
        }

        private void NoteChoice_MouseWheel(object sender, MouseEventArgs e)
        {
            // Wheel up (positive Delta) moves to the previous item and wheel down to the next; the
            // setter wraps past either end.
            this.SelectedIndex -= Math.Sign(e.Delta);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.UpdateHoveredIndex(e.Location);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.m_HoveredIndex != -1)
            {
                this.m_HoveredIndex = -1;
                this.Invalidate();
            }
        }

        public int ItemHeight
        {
            get
            {
                // Integer division, so the rows may not fill the whole height, e.g. 220 / 9 = 24.
                return (this.m_Height / this.m_ShowItemCount);
            }
        }

        public int SelectedIndex
        {
            get
            {
                return this.m_SelectedIndex;
            }
            set
            {
                // With no items the assignment is ignored.
                if (this.m_Items.Count <= 0)
                {
                    return;
                }
                // Adds ten full cycles before the modulo so negatives down to -10×Count wrap. With
                // 13 items, -1 becomes 129 % 13 = 12.
                value = ((value + (this.m_Items.Count * 10)) % this.m_Items.Count);
                if (this.m_SelectedIndex != value)
                {
                    this.m_SelectedIndex = value;
                    // The middle row is ShowItemCount / 2 = 4, so index 4 gives offset 0 and index
                    // 0 gives 4 × ItemHeight.
                    this.m_DestOffset = (-this.m_SelectedIndex + (this.m_ShowItemCount / 2)) * this.ItemHeight;
                    // When the target is at least Count−1 rows away, the current offset is shifted
                    // by one full cycle so the wheel takes the short way. With 13 rows of 24 px,
                    // going from 12 (offset −192) to 0 (target 96) gives a gap of 288, so the
                    // offset becomes 120 and only one row scrolls.
                    if ((this.m_DestOffset - this.m_Offset) >= (this.ItemHeight * (this.m_Items.Count - 1)))
                    {
                        this.m_Offset += this.ItemHeight * this.m_Items.Count;
                    }
                    else if ((this.m_DestOffset - this.m_Offset) <= -(this.ItemHeight * (this.m_Items.Count - 1)))
                    {
                        this.m_Offset -= this.ItemHeight * this.m_Items.Count;
                    }
                    // Starting from the current offset lets a new selection take over a running
                    // animation without a jump.
                    this.m_BeginOffset = this.m_Offset;
                    this.m_BeginTime = DateTime.Now;
                    this.PaintTimer.Start();
                }
            }
        }

        public NoteChoiceItem this[int index]
        {
            get
            {
                if (this.m_Items.Count <= 0)
                {
                    return new NoteChoiceItem();
                }
                // Adding Count once wraps indices from −Count upward. An empty list yields a fresh
                // default item.
                return this.m_Items[(index + this.m_Items.Count) % this.m_Items.Count];
            }
        }

        /// <summary>
        /// Left empty so no default background fill is drawn; only what OnPaint draws appears.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        public int NoteRound(int x, int item, int count)
        {
            // Maps an unwrapped y into [−item, item×count − item), so a row just above the top
            // stays partly visible while rows farther up reappear at the bottom. With item 24 and
            // count 13, −20 stays −20 and −30 becomes 282. The added item×count×100 keeps the
            // operand positive for offsets down to about a hundred cycles.
            return ((((x + (item * count * 100)) + item) % (item * count)) - item);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            for (int i = 0; i < this.m_Items.Count; i++)
            {
                // Each row is drawn at its wrapped position, and only the row equal to
                // m_HoveredIndex gets the hover flag.
                this.PaintItem(e.Graphics, this[i], new Rectangle(0, this.NoteRound((i * this.ItemHeight) + this.m_Offset, this.ItemHeight, this.m_Items.Count), base.Width, this.ItemHeight), i, i == this.m_HoveredIndex);
            }
            using (Pen borderPen = new Pen(Color.FromArgb(0x5b, 0x61, 0x54), ScalePixel(e.Graphics, 1)))
            {
                // Insets the outline by half the pen width so a wider pen stays inside the client
                // area.
                int borderOffset = Math.Max(0, ScalePixel(e.Graphics, 1) / 2);
                e.Graphics.DrawRectangle(borderPen, borderOffset, borderOffset, Math.Max(0, this.Width - 1 - (borderOffset * 2)), Math.Max(0, this.Height - 1 - (borderOffset * 2)));
            }
        }

        protected static int ScalePixel(Graphics graphics, int value)
        {
            return ScreenExtensions.ScalePixel(value, graphics);
        }

        protected void SetItemMetrics(int itemHeight, int width)
        {
            // Clamped to 1 so the row height and the control size are never zero.
            itemHeight = Math.Max(1, itemHeight);
            width = Math.Max(1, width);
            // Acts only when the row height changes or the control must grow; the width never
            // shrinks here.
            if (this.ItemHeight != itemHeight || this.Width < width)
            {
                this.m_Height = itemHeight * this.m_ShowItemCount;
                base.Width = Math.Max(base.Width, width);
                base.Height = this.m_Height;
                // Snaps to the selected row without animating. Begin, current and target offsets
                // become equal, so the timer has nothing to move.
                if (this.m_SelectedIndex >= 0)
                {
                    this.m_DestOffset = (-this.m_SelectedIndex + (this.m_ShowItemCount / 2)) * itemHeight;
                    this.m_Offset = this.m_DestOffset;
                    this.m_BeginOffset = this.m_Offset;
                }
            }
        }

        public int PointToIndex(Point p)
        {
            if (this.m_Items.Count <= 0)
            {
                return -1;
            }
            if (!this.ClientRectangle.Contains(p))
            {
                return -1;
            }
            int itemHeight = this.ItemHeight;
            // Checks the rows in list order, using the same wrapped positions as OnPaint. The
            // first row whose band holds p.Y wins.
            for (int i = 0; i < this.m_Items.Count; i++)
            {
                int itemY = this.NoteRound((i * itemHeight) + this.m_Offset, itemHeight, this.m_Items.Count);
                if (p.Y >= itemY && p.Y < itemY + itemHeight)
                {
                    return i;
                }
            }
            return -1;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index = this.PointToIndex(e.Location);
            if (index < 0)
            {
                return;
            }
            // AfterSelected fires on every click that hits a row, even when the index does not
            // change.
            this.SelectedIndex = index;
            if (this.m_AfterSelected != null)
            {
                this.m_AfterSelected(this, this[this.SelectedIndex]);
            }
        }

        protected virtual void PaintItem(Graphics g, NoteChoiceItem item, Rectangle bounds, int index, bool isMouseOn)
        {
            using (Brush brush = new SolidBrush(item.Color))
            {
                g.FillRectangle(brush, bounds);
            }
            // Default look: the item's color with its index drawn as text.
            g.DrawString(index.ToString(), this.Font, SystemBrushes.ControlText, bounds);
        }

        private void PaintTimer_Tick(object sender, EventArgs e)
        {
            // Linear motion over 100 ms: elapsed ms × distance / 100, capped at the distance.
            // Going from 120 to 96, the offset is 120 − 12 = 108 after 50 ms. After 100 ms it
            // reaches 96, and the next tick stops the timer.
            if (this.m_Offset != this.m_DestOffset)
            {
                if (this.m_BeginOffset < this.m_DestOffset)
                {
                    this.m_Offset = this.m_BeginOffset + Math.Min(Convert.ToInt32(DateTime.Now.Subtract(this.m_BeginTime).TotalMilliseconds) * (this.m_DestOffset - this.m_BeginOffset) / 100, this.m_DestOffset - this.m_BeginOffset);
                }
                else if (this.m_BeginOffset > this.m_DestOffset)
                {
                    this.m_Offset = this.m_BeginOffset - Math.Min(Convert.ToInt32(DateTime.Now.Subtract(this.m_BeginTime).TotalMilliseconds) * (this.m_BeginOffset - this.m_DestOffset) / 100, this.m_BeginOffset - this.m_DestOffset);
                }
                this.PaintTimer.Start();
            }
            else
            {
                this.PaintTimer.Stop();
            }
            // Hover is refreshed from the live cursor, because rows move under a still mouse. No
            // extra invalidate is needed, since the next lines repaint.
            this.UpdateHoveredIndex(this.PointToClient(Control.MousePosition), false);
            this.Invalidate();
            // Update paints at once instead of waiting for a queued paint message.
            this.Update();
        }

        private void UpdateHoveredIndex(Point location)
        {
            this.UpdateHoveredIndex(location, true);
        }

        private void UpdateHoveredIndex(Point location, bool invalidate)
        {
            int hoveredIndex = this.PointToIndex(location);
            // Repaints only when the hovered row actually changes.
            if (this.m_HoveredIndex == hoveredIndex)
            {
                return;
            }
            this.m_HoveredIndex = hoveredIndex;
            if (invalidate)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Backing event. The public accessor below forwards to it, and OnMouseClick raises it.
        /// </summary>
        private event ChoiceItemHandler m_AfterSelected;
        public event ChoiceItemHandler AfterSelected
        {
            add
            {
                m_AfterSelected += value;
            }
            remove
            {
                m_AfterSelected -= value;
            }
        }

        /// <summary>
        /// Takes the designed height as the total, then trims Height to whole rows. For example,
        /// 220 gives ItemHeight 24 and Height 216.
        /// </summary>
        private void NoteChoice_Load(object sender, EventArgs e)
        {
            this.m_Height = Height;
            Height = ItemHeight * m_ShowItemCount;
        }

        public virtual void Show()
        {
            Height = ItemHeight * m_ShowItemCount;
            BringToFront();
            Visible = true;
            Focus();
            // Decrementing and then assigning one higher makes the setter always see a change, so
            // it recomputes offsets and restarts the animation. With no selection yet, −1 becomes
            // −2, and assigning −1 wraps to the last item.
            this.m_SelectedIndex--;
            this.SelectedIndex = this.m_SelectedIndex + 1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        /// <summary>
        /// Drives the scroll animation. It is enabled with a 1 ms interval in InitializeComponent
        /// and stops itself on a tick where the offset already equals the target.
        /// </summary>
        private System.Windows.Forms.Timer PaintTimer;


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PaintTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
           
            this.PaintTimer.Enabled = true;
            this.PaintTimer.Interval = 1;
            this.PaintTimer.Tick += new System.EventHandler(this.PaintTimer_Tick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "NoteChoice";
            this.Size = new System.Drawing.Size(33, 234);
            this.Load += new System.EventHandler(this.NoteChoice_Load);
            this.ResumeLayout(false);

        }
        
    }
}
