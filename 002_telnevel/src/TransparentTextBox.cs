/*
 * Lets a TextBox show its background at a chosen opacity while keeping its text and caret visible.
 * On a paint with pending changes, the native control renders itself onto an opaque background
 * into a source bitmap. Pixels of exactly that color are remapped to BackAlpha, a caret is drawn
 * by hand, and a copy is shown in a docked child PictureBox covering the text box. Input, focus,
 * text, font and layout changes only mark the image stale through InvalidateImage or drop the
 * bitmaps through ResetBitmaps; the work happens later in UpdatePreview on WM_PAINT. The child
 * posts mouse messages back, so clicks and selection still reach the native control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.ComponentModel.Design;

namespace telnevel
{
    /// <summary>
    /// 可以在字体后面实现画布内容效果的透明文本框。
    /// </summary>
    public class TransparentTextBox : TextBox
    {
        #region Fields (9) 

        /// <summary>
        /// Child that displays the finished image over the whole client area.
        /// </summary>
        private PreviewBox m_PreviewBox;
        /// <summary>
        /// Stored without alpha; opacity is held separately in m_BackAlpha.
        /// </summary>
        private Color m_BackColor = Color.White;
        /// <summary>
        /// Native rendering of the control at client size; rebuilt together with m_AlphaBitmap
        /// whenever the client size changes.
        /// </summary>
        private Bitmap m_SourceBitmap;
        private Bitmap m_AlphaBitmap;
        /// <summary>
        /// Dirty flag: set by InvalidateImage and cleared only at the end of a successful
        /// UpdatePreview, so a render that throws is retried on the next paint.
        /// </summary>
        private bool m_NeedUpdate = true;
        /// <summary>
        /// Blink phase toggled by the timer; the caret is drawn only while it is true.
        /// </summary>
        private bool m_CaretVisible = true;
        /// <summary>
        /// Created on the first focus and reused afterwards.
        /// </summary>
        private Timer m_CaretTimer;
        private int m_BackAlpha;
        /// <summary>
        /// Re-entry guard for UpdatePreview.
        /// </summary>
        private bool m_Rendering;

        #endregion Fields 

        #region Constructors (1) 
        /// <summary>
        /// 初始化控件。
        /// </summary>
        public TransparentTextBox()
        {
            base.BackColor = m_BackColor;
            // The native TextBox paints itself at first; UpdatePreview switches UserPaint off and
            // on around each capture.
            this.SetStyle(ControlStyles.UserPaint, false);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            m_PreviewBox = new PreviewBox(this);
            m_PreviewBox.Dock = DockStyle.Fill;
            m_PreviewBox.SizeMode = PictureBoxSizeMode.Normal;
            // Docked to fill, the preview covers the native text, so only the processed image is
            // seen.
            this.Controls.Add(m_PreviewBox);
        }

        #endregion Constructors 

        #region Properties (4) 
        /// <summary>
        /// 文本框背景的不透明度，取值范围为0到255。
        /// </summary>
        [Category("Appearance"),
        Description("文本框背景的不透明度，取值范围为0到255。"),
        DefaultValue(0)]
        public int BackAlpha
        {
            get
            {
                return m_BackAlpha;
            }
            set
            {
                // Clamped to 0..255: 300 becomes 255 and -5 becomes 0; an unchanged value causes
                // no re-render.
                int alpha = Math.Max(0, Math.Min(255, value));
                if (m_BackAlpha == alpha)
                {
                    //乎略
                    return;
                }
                m_BackAlpha = alpha;
                InvalidateImage();
            }
        }

        /// <summary>
        /// 获取或设置控件的背景色。
        /// </summary>
        /// <remarks>不支持颜色Alpha值。</remarks>
        public new Color BackColor
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                if (m_BackColor == value)
                {
                    //乎略
                    return;
                }
                // Alpha is dropped: a half-transparent red is stored as opaque red, which the
                // remap table needs in order to match rendered background pixels at alpha 255.
                m_BackColor = Color.FromArgb(value.R, value.G, value.B);
                base.BackColor = m_BackColor;
                InvalidateImage();
            }
        }

        /// <summary>
        /// 获取或设置控件围绕边缘的边框类型。
        /// 成功设置该属性将会重置缓冲位图。<seealso cref="ResetBitmaps"/>
        /// </summary>
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set 
            {
                if (base.BorderStyle == value)
                {
                    //乎略
                    return;
                }
                // Both bitmaps are released here and rebuilt by EnsureBitmaps at the next render.
                base.BorderStyle = value;
                //更改了边框类型，则重置缓冲位图
                ResetBitmaps();
            }
        }

        /// <summary>
        /// 获取或设置一个值，从而指示这个控件中的文本框是否是多行文本框。
        /// 成功设置该属性将会重置缓冲位图。<seealso cref="ResetBitmaps"/>
        /// </summary>
        public override bool Multiline
        {
            get
            {
                return base.Multiline;
            }
            set
            {
                if (base.Multiline == value)
                {
                    //乎略
                    return;
                }
                base.Multiline = value;
                //更改了多行模式，则重置缓冲位图
                ResetBitmaps();
            }
        }

        #endregion Properties 

        #region Methods (19) 

        // Protected Methods (12) 
        /// <summary>
        /// 通过重置缓冲位图的方式引发Resize事件。<seealso cref="ResetBitmaps"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Releasing the bitmaps frees the old-size memory at once; EnsureBitmaps recreates
            // them at the new client size on the next render.
            ResetBitmaps();
        }

        /// <summary>
        /// 通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            InvalidateImage();
        }
        /// <summary>
        /// 通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            InvalidateImage();
        }
        /// <summary>
        /// 通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            InvalidateImage();
        }
        /// <summary>
        /// 通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Key and mouse events mark the image stale after the base handler has run, so the
            // next capture shows the edited text and moved selection.
            InvalidateImage();
        }
        /// <summary>
        /// 通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            InvalidateImage();
        }
        /// <summary>
        /// 通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            InvalidateImage();
        }
        /// <summary>
        /// 通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            InvalidateImage();
        }
        /// <summary>
        /// 开启光标闪烁计时器，并将光标设为显示，并通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // The caret reappears at once on focus and the blink restarts from the shown phase.
            m_CaretVisible = true;
            //开启光标闪烁计时器
            if (this.m_CaretTimer == null)
            {
                m_CaretTimer = new Timer();
                m_CaretTimer.Tick += CaretTimer_Tick;
            }
            // The interval follows the system caret blink time but never drops below 100 ms. The
            // infinite value (blinking off, 0xFFFFFFFF) is capped at int.MaxValue, so the caret
            // stays shown.
            m_CaretTimer.Interval = (int)Math.Min(int.MaxValue, Math.Max(100u, NativeMethods.GetCaretBlinkTime()));
            m_CaretTimer.Start();
            InvalidateImage();
        }
        /// <summary>
        /// 关闭光标闪烁计时器，并通过缓冲更新位图。<seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            //关闭光标闪烁计时器
            if (this.m_CaretTimer != null)
            {
                // The caret phase is left as it is; UpdatePreview skips the caret while the
                // control is unfocused.
                this.m_CaretTimer.Stop();
            }
            InvalidateImage();
        }
        /// <summary>
        /// 接收处理Windows消息，并仅对相关消息进行处理。
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so on WM_PAINT the native control has already painted
            // before the preview is rebuilt.
            base.WndProc(ref m);
            const int WM_PAINT = 0x000F;
            const int WM_VSCROLL = 0x0115;
            const int WM_HSCROLL = 0x0114;
            const int WM_MOUSEMOVE = 0x0200;
            const int WM_LBUTTONDOWN = 0x0201;
            const int WM_LBUTTONUP = 0x0202;
            const int WM_LBUTTONDBLCLK = 0x0203;
            const int WM_RBUTTONDOWN = 0x0204;

            switch (m.Msg)
            {
                case WM_PAINT:
                    // Returns at once unless something marked the image stale, so repeated paints
                    // cost little.
                    UpdatePreview();
                    break;
                case WM_HSCROLL:
                case WM_VSCROLL:
                case WM_LBUTTONUP:
                case WM_LBUTTONDOWN:
                case WM_LBUTTONDBLCLK:
                case WM_RBUTTONDOWN:
                    //通过缓冲更新位图
                    InvalidateImage();
                    break;
                // WParam holds the key-state flags, so a held Shift or Ctrl key also counts, not
                // only a mouse button.
                case WM_MOUSEMOVE:
                    //仅在按下鼠标键移动时更新位图
                    if (m.WParam != IntPtr.Zero)
                    {
                        InvalidateImage();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 释放相关资源。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //释放资源
                if (m_CaretTimer != null)
                {
                    m_CaretTimer.Dispose();
                    m_CaretTimer = null;
                }
                // Releases both capture bitmaps; the image shown in the preview is a separate
                // clone and is freed next.
                ResetBitmaps();

                //释放内存
                if (m_PreviewBox != null)
                {
                    Image activeImage = m_PreviewBox.Image;
                    // Detached before disposal, so the PictureBox never holds a disposed image.
                    m_PreviewBox.Image = null;
                    if (activeImage != null)
                    {
                        activeImage.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }

        // Private Methods (7) 
        /// <summary>
        /// 使缓冲位图无效，下次将会重新提取缓冲位图。
        /// 调用Invalidate方法使自身无效并重绘。
        /// <seealso cref="Invalidate"/>
        /// </summary>
        private void InvalidateImage()
        {
            m_NeedUpdate = true;
            // Only schedules the work: the render happens in UpdatePreview when the resulting
            // WM_PAINT arrives.
            this.Invalidate();
        }
        /// <summary>
        /// 释放缓冲位图。成功释放后将会通过<seealso cref="InvalidateImage"/>强制重绘。
        /// （如果已释放则忽略之）
        /// </summary>
        private void ResetBitmaps()
        {
            //原始图像
            if (m_SourceBitmap != null)
            {
                m_SourceBitmap.Dispose();
                m_SourceBitmap = null;
            }
            //透明图像
            if (m_AlphaBitmap != null)
            {
                m_AlphaBitmap.Dispose();
                m_AlphaBitmap = null;
            }
            // Invalidates even when both bitmaps were already null.
            InvalidateImage();
        }
        /// <summary>
        /// 创建缓冲图片（如果大小已更改则释放后重新创建）。
        /// </summary>
        private void EnsureBitmaps()
        {
            //当处于特殊大小的窗体时引发错误
            if (this.ClientSize.Width <= 0 || this.ClientSize.Height <= 0)
            {
                // Leaves the bitmaps unset for a zero or negative client size; UpdatePreview
                // checks the same condition before calling here.
                return;
            }
            // Only the source is checked, since both bitmaps are always created and released
            // together; e.g. growing from 200×30 to 200×60 replaces both.
            if (m_SourceBitmap == null || m_SourceBitmap.Width != this.ClientSize.Width || m_SourceBitmap.Height != this.ClientSize.Height)
            {
                ResetBitmaps();
                //原始图像
                m_SourceBitmap = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
                //透明图像
                m_AlphaBitmap = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
            }
        }
        /// <summary>
        /// 生成缓冲图像，并将缓冲图像指定给预览框
        /// </summary>
        private void UpdatePreview()
        {
            //防止重入，必须要求句柄已生成，宽度和高度要大于0
            if (m_Rendering || !m_NeedUpdate || !this.IsHandleCreated || this.ClientSize.Width <= 0 || this.ClientSize.Height <= 0)
            {
                // Skips when already rendering, when nothing is stale, before the window handle
                // exists, or with an empty client area.
                return;
            }
            //开始禁止重入
            m_Rendering = true;


            try
            {
                //创建缓冲位图
                EnsureBitmaps();
                //设置为自行绘制原自身画面，并设置自身背景为不透明背景，以防止copybits
                this.SetStyle(ControlStyles.UserPaint, false);
                base.BackColor = m_BackColor;

                //绘制自身原始画面
                NativeMethods.RenderControl(this, m_SourceBitmap);

                using (Graphics g = Graphics.FromImage(m_AlphaBitmap))
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    //清除背景
                    g.Clear(Color.Transparent);
                    //替换，使阿尔法混色
                    attributes.SetRemapTable(new ColorMap[] { 
                        new ColorMap {
                            // Only pixels exactly equal to the opaque back color get BackAlpha;
                            // anti-aliased glyph edges blended with the background keep full
                            // opacity. With a white back and BackAlpha 0, white pixels vanish and
                            // black text stays.
                            OldColor = Color.FromArgb(255,m_BackColor),
                            NewColor=Color.FromArgb(m_BackAlpha,m_BackColor)
                        } 
                    });
                    g.DrawImage(m_SourceBitmap, new Rectangle(Point.Empty, this.ClientSize), 0, 0, this.ClientSize.Width, this.ClientSize.Height, GraphicsUnit.Pixel, attributes);
                    //绘制光标
                    if (this.Focused && this.SelectionLength == 0 && m_CaretVisible)
                    {
                        //设置光标位置
                        Point caretPoint = GetCaretPoint();
                        //获取缩放因子，来缩放大小
                        float sizeFactor = ScreenExtensions.GetScalingFactor(this, caretPoint);
                        // Reached only when focused, with no selection and in the shown blink
                        // phase; the caret is a 2 px line widened by the screen scaling factor at
                        // the caret point, one font height tall.
                        int penWidth = ScreenExtensions.ScalePixel(2, sizeFactor);
                        using (Pen pen = new Pen(this.ForeColor, penWidth))
                        {
                            g.DrawLine(pen,caretPoint.X, caretPoint.Y, caretPoint.X, caretPoint.Y + Font.Height);
                        }
                    }
                }
                //将缓存位图绘制到预览框
                Image oldImage = m_PreviewBox.Image;
                // The preview gets its own clone, so m_AlphaBitmap stays free for the next render;
                // the previous preview image is disposed after the swap, and the control then
                // returns to user painting with the alpha back color.
                m_PreviewBox.Image = (Image)m_AlphaBitmap.Clone();
                if (oldImage != null)
                {
                    oldImage.Dispose();
                }
                //设置绘制模式为自行绘制
                this.SetStyle(ControlStyles.UserPaint, true);
                //设置为支持Alpha混合颜色
                this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                //还原背景为阿尔法混色
                base.BackColor = Color.FromArgb(m_BackAlpha, m_BackColor);
                //尽快关闭更新缓冲图图标志位，准备接收下一次更新
                m_NeedUpdate = false;
            }
            finally
            {
                //结束禁止重入
                m_Rendering = false;
            }
        }
        /// <summary>
        /// 获取光标位置。
        /// </summary>
        /// <returns></returns>
        private Point GetCaretPoint()
        {
            int selStart = this.SelectionStart;
            // Inside the text, the caret sits at the top-left of the character at the selection
            // start.
            if (selStart < this.TextLength)
            {
                return this.PointFromChar(selStart);
            }
            // Empty text puts the caret at the origin.
            if (selStart == 0)
            {
                return Point.Empty;
            }
            // At the end of the text there is no character to query, so the caret goes after the
            // last one: for "ab" with selection start 2, the point of "b" plus its measured width;
            // after a trailing newline it moves to X 1 on the next line.
            Point loc = this.PointFromChar(selStart - 1);
            string str = this.Text.Substring(selStart - 1, 1);
            if (str == "\n")
            {
                loc.X = 1;
                loc.Y += this.Font.Height;
                return loc;
            }
            loc.X += TextRenderer.MeasureText(str, this.Font, Size.Empty, TextFormatFlags.NoPadding).Width;
            return loc;
        }

        private Point PointFromChar(int index)
        {
            int res = NativeMethods.SendMessage(this.Handle, 0xd6, new IntPtr(index), IntPtr.Zero);
            // The low word is x and the high word is y, each cast to short so negative coordinates
            // keep their sign; 0x00140032 gives (50, 20).
            return new Point((short)(res & 0xffff), (short)((res >> 16) & 0xffff));
        }
        /// <summary>
        /// 光标闪烁指示并使缓冲图无效。
        /// <seealso cref="InvalidateImage"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CaretTimer_Tick(object sender, EventArgs e)
        {
            // Each tick flips the phase and re-renders, so the caret blinks by rebuilding the
            // whole image.
            m_CaretVisible = !m_CaretVisible;
            InvalidateImage();
        }
        #endregion Methods 

        #region Nested Classes (1) 
        /// <summary>
        /// 预览框类，将收到的消息转发到原始控件。
        /// </summary>
        class PreviewBox : PictureBox
        {
            #region Fields (1) 

            private TransparentTextBox m_Owner;

            #endregion Fields 

            #region Constructors (1) 
            /// <summary>
            /// 为指定的<see cref="TransparentTextBox"/>类实例创建一个预览框实例。
            /// </summary>
            /// <param name="owner"><see cref="TransparentTextBox"/>类实例</param>
            public PreviewBox(TransparentTextBox owner)
            {
                this.m_Owner = owner;
                // Not a tab stop and not selectable, so focus stays with the text box.
                this.TabStop = false;
                this.SetStyle(ControlStyles.Selectable, false);
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            }

            #endregion Constructors 

            #region Methods (1) 

            // Protected Methods (1) 
            /// <summary>
            /// 硬编码收到的消息，将相关消息转发给Owner处理。
            /// </summary>
            /// <param name="m"></param>
            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    // Posted asynchronously to the owner with unchanged coordinates, which match
                    // because the preview fills the owner's client area from its origin; the
                    // preview still handles the message itself below.
                    case 0x0200://WM_MOUSEMOVE
                    case 0x0201://WM_LBUTTONDOWN
                    case 0x0202://WM_LBUTTONUP
                    case 0x0203://WM_LBUTTONDBLCLK
                    case 0x0204://WM_RBUTTONDOWN
                    case 0x02a3://WM_MOUSELEAVE
                        //转发给Owner，由Owner类发送给相关不透明控件处理。
                        NativeMethods.PostMessage(m_Owner.Handle, (uint)m.Msg, m.WParam, m.LParam);
                        break;
                    default:
                        break;
                }
                base.WndProc(ref m);
            }

            #endregion Methods 
        }
        #endregion Nested Classes 
    }
}
