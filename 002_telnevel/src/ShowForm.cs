/*
 * Shows a captured image in a borderless, topmost window that the user can drag, copy, save, or
 * close by double-click or context menu. ShowImage sizes the window to the image plus a thin
 * frame, opens it modally and returns whatever result the mouse or menu handlers stored in dr
 * before closing. While the window is open, a 30 ms timer redraws the frame as two translucent
 * dashed rectangles whose offset shifts each tick, giving a moving marquee. The three mouse
 * handlers share the drag state, which MouseDown must set before MouseMove moves the window.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace telnevel
{
	/// <summary>
	/// 显示最终效果图的窗口
	/// </summary>
	public class ShowForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Current dash offset of the animated frame, kept between 0 and one dash period.
        /// </summary>
        private float dash_offset = 0;

        /// <summary>
        /// Result returned by ShowImage; left at its previous value, None if never set, when the
        /// window closes by other means.
        /// </summary>
        System.Windows.Forms.DialogResult dr;

        private Point m_MouseDownPoint;

        private Point m_MouseDownPosition;

        private Point m_MouseDownLocation;

        private bool m_MouseDown;
        /// <summary>
        /// Recomputed per screen in ShowImage, so it grows with display scaling.
        /// </summary>
        private int  m_BorderWidth = 1;		// 额外区域，包括阴影


		private System.Windows.Forms.Timer timer;
        private IContainer components;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem RestoreToolStripMenuItem;
        private ToolStripMenuItem CopyToolStripMenuItem;
        private ToolStripMenuItem SaveToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem ExitToolStripMenuItem;


        public ShowForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Turns off font scaling so the window size set in ShowImage stays in exact image
            // pixels.
            this.AutoScaleMode = AutoScaleMode.None;
		}

		public DialogResult ShowImage(Image img, Point loc)
		{
            Screen screen = Screen.FromPoint(loc);
            // With a ScalePixel result of 2 and a 200x100 image, the window becomes 204x104 and
            // sits 2 pixels up and left of loc, so the image keeps its place on screen.
            m_BorderWidth = ScreenExtensions.ScalePixel(1, screen);
            Location = new Point(loc.X - m_BorderWidth, loc.Y - m_BorderWidth);
            this.BackgroundImage = img;
            this.BackgroundImageLayout = ImageLayout.Center;
            this.Size = new Size(img.Size.Width + m_BorderWidth * 2, img.Size.Height + m_BorderWidth * 2);
            this.ShowDialog();

            return dr;
		}

		/// <summary>
		/// 定时刷新window的边缘，目的是为了通过虚线的行进实现类似互动效果
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timer_Tick(object sender, System.EventArgs e)
		{
            // border
            using (Pen whitePen = new Pen(Color.FromArgb(32, Color.White), m_BorderWidth))
            using (Pen blackPen = new Pen(Color.FromArgb(32, Color.Black), m_BorderWidth))
            using (Graphics g = this.CreateGraphics())
            {
                // The white dashes are 6 strides on, 4 off and the black ones 4 on, 6 off, shifted
                // by 4 strides so black fills the white gaps; both repeat every 10 strides.
                float dashStride = Math.Max(1, m_BorderWidth);
                whitePen.DashPattern = new float[] { 6f * dashStride, 4f * dashStride };
                whitePen.DashOffset = dash_offset;
                // A pen of width w is centred on its line, so drawing at w/2 keeps the stroke
                // inside the window; integer division gives 0 when the width is 1.
                int half_width = m_BorderWidth / 2;
                g.DrawRectangle(whitePen, half_width, half_width, Math.Max(0, Width - m_BorderWidth), Math.Max(0, Height - m_BorderWidth));

                blackPen.DashPattern = new float[] { 4f * dashStride, 6f * dashStride };
                blackPen.DashOffset = dash_offset + 4f * dashStride;
                g.DrawRectangle(blackPen, half_width, half_width, Math.Max(0, Width - m_BorderWidth), Math.Max(0, Height - m_BorderWidth));
            }

            // update dash offset
            float dashPeriod = 10 * Math.Max(1, m_BorderWidth);
            // Advancing 9.5 strides and wrapping at 10 moves the dashes back half a stride per
            // tick; with a stride of 1 the offset goes 0, 9.5, 9, 8.5 and so on.
            dash_offset += 9.5f * Math.Max(1, m_BorderWidth);
            dash_offset = dash_offset > dashPeriod ? dash_offset - dashPeriod : dash_offset;
		}

    private void ShowForm_Load(object sender, EventArgs e)
    {

    }

    private void ShowForm_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      // Left double-click returns OK and right returns Abort; other buttons leave the window open.
      if (e.Button == MouseButtons.Left)
      {
        dr = DialogResult.OK;
        Close();
      }
      else if (e.Button == MouseButtons.Right)
      {
        dr = DialogResult.Abort;
        Close();
      }
    }

    private void ShowForm_MouseDown(object sender, MouseEventArgs e)
    {
      // 记录鼠标按下的位置
      m_MouseDownPoint = e.Location;
      // Screen coordinates are recorded instead of e.Location because e.Location shifts as the
      // window moves under the cursor.
      m_MouseDownLocation = Location;
      m_MouseDownPosition = Control.MousePosition;
      m_MouseDown = true;
    }

    private void ShowForm_MouseMove(object sender, MouseEventArgs e)
    {
      if (m_MouseDown)
      {
        // The window moves by the cursor's screen offset since MouseDown, so for example a 15
        // pixel move right shifts it 15 pixels from where the drag began.
        Location = new Point(m_MouseDownLocation.X + Control.MousePosition.X - m_MouseDownPosition.X, m_MouseDownLocation.Y + Control.MousePosition.Y - m_MouseDownPosition.Y);
      }
    }

    private void ShowForm_MouseUp(object sender, MouseEventArgs e)
    {
      if (m_MouseDown)
      {
        // Applies the final position before clearing the drag flag.
        Location = new Point(m_MouseDownLocation.X + Control.MousePosition.X - m_MouseDownPosition.X, m_MouseDownLocation.Y + Control.MousePosition.Y - m_MouseDownPosition.Y);
      }
      m_MouseDown = false;
    }

    private void ShowForm_MouseEnter(object sender, EventArgs e)
    {
      this.Cursor = App.CursorSizeAll;
    }


    private void RestoreToolStripMenuItem_Click(object sender, EventArgs e)
    {
      dr = DialogResult.OK;
      Close();
    }

    private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Clipboard.SetImage(this.BackgroundImage);
    }

    private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SaveFileDialog sfd = new SaveFileDialog();
      sfd.Filter = Lang.t("ImageFileFilter");
      sfd.FileName = Lang.t("FileNamePrefix") + "_" + DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss.fff") + ".png";
      if (sfd.ShowDialog() == DialogResult.OK)
      {
        string filePath = sfd.FileName;
        // Takes the text after the last dot; without a dot the whole path is used and the format
        // stays Bmp.
        int i = filePath.LastIndexOf('.');
        string ext = filePath.Substring(i + 1, filePath.Length - i - 1);
        // Lowercased so "shot.JPG" maps to Jpeg; any extension other than jpg, jpeg, png or gif
        // saves as Bmp.
        ext = ext.ToLower();
        System.Drawing.Imaging.ImageFormat fmt = System.Drawing.Imaging.ImageFormat.Bmp;
        switch (ext)
        {
          case "jpg":
          case "jpeg":
            fmt = System.Drawing.Imaging.ImageFormat.Jpeg;
            break;
          case "png":
            fmt = System.Drawing.Imaging.ImageFormat.Png;
            break;
          case "gif":
            fmt = System.Drawing.Imaging.ImageFormat.Gif;
            break;
        }
        BackgroundImage.Save(sfd.FileName, fmt);
      }
    }

    private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      dr = DialogResult.Abort;
      Close();
    }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.RestoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 30;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.RestoreToolStripMenuItem,
            this.CopyToolStripMenuItem,
            this.SaveToolStripMenuItem,
            this.toolStripSeparator1,
            this.ExitToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.ShowImageMargin = false;
            this.contextMenuStrip.Size = new System.Drawing.Size(128, 120);
            // 
            // RestoreToolStripMenuItem
            // 
            this.RestoreToolStripMenuItem.Name = "RestoreToolStripMenuItem";
            this.RestoreToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.RestoreToolStripMenuItem.Text = Lang.t("FloatEdit");
            this.RestoreToolStripMenuItem.Click += new System.EventHandler(this.RestoreToolStripMenuItem_Click);
            // 
            // CopyToolStripMenuItem
            // 
            this.CopyToolStripMenuItem.Name = "CopyToolStripMenuItem";
            this.CopyToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.CopyToolStripMenuItem.Text = Lang.t("FloatCopy");
            this.CopyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
            // 
            // SaveToolStripMenuItem
            // 
            this.SaveToolStripMenuItem.Name = "SaveToolStripMenuItem";
            this.SaveToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.SaveToolStripMenuItem.Text = Lang.t("FloatSave");
            this.SaveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(124, 6);
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
            this.ExitToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.ExitToolStripMenuItem.Text = Lang.t("MenuExit");
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
            // 
            // ShowForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(410, 240);
            this.ContextMenuStrip = this.contextMenuStrip;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimumSize = new System.Drawing.Size(1, 1);
            this.Name = "ShowForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = Lang.t("Kaka");
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ShowForm_Load);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ShowForm_MouseDoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShowForm_MouseDown);
            this.MouseEnter += new System.EventHandler(this.ShowForm_MouseEnter);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ShowForm_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ShowForm_MouseUp);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
