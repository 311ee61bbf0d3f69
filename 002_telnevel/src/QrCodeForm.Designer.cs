namespace telnevel
{
    partial class QrCodeForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.复制到剪切板ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lbTopText = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.复制到剪切板ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(94, 26);
            // 
            // 复制到剪切板ToolStripMenuItem
            // 
            this.复制到剪切板ToolStripMenuItem.Name = "复制到剪切板ToolStripMenuItem";
            this.复制到剪切板ToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
            this.复制到剪切板ToolStripMenuItem.Text = Lang.t("CopyLink");
            this.复制到剪切板ToolStripMenuItem.Click += new System.EventHandler(this.复制到剪切板ToolStripMenuItem_Click);
            // 
            // lbTopText
            // 
            this.lbTopText.AutoSize = true;
            this.lbTopText.Font = System.Drawing.SystemFonts.MessageBoxFont;
            this.lbTopText.ForeColor = System.Drawing.Color.White;
            this.lbTopText.Location = new System.Drawing.Point(3, 167);
            this.lbTopText.Name = "lbTopText";
            this.lbTopText.Size = new System.Drawing.Size(89, 12);
            this.lbTopText.TabIndex = 12;
            this.lbTopText.Text = Lang.t("TextScanToMobile");
            this.lbTopText.MouseClick += new System.Windows.Forms.MouseEventHandler(this.QRCodeForm_MouseClick);
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.pbImage);
            this.panel1.Controls.Add(this.lbTopText);
            this.panel1.Location = new System.Drawing.Point(753, 328);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(158, 187);
            this.panel1.TabIndex = 16;
            this.panel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.QRCodeForm_MouseClick);
            // 
            // pbImage
            // 
            this.pbImage.BackColor = System.Drawing.Color.Transparent;
            this.pbImage.ContextMenuStrip = this.contextMenuStrip1;
            this.pbImage.Location = new System.Drawing.Point(3, 3);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new System.Drawing.Size(150, 150);
            this.pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbImage.TabIndex = 9;
            this.pbImage.TabStop = false;
            this.pbImage.MouseClick += new System.Windows.Forms.MouseEventHandler(this.QRCodeForm_MouseClick);
            // 
            // QrCodeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(12)))), ((int)(((byte)(30)))), ((int)(((byte)(43)))));
            this.BackgroundImage = global::telnevel.Properties.Resources.QrShareBackground;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(1243, 740);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "QrCodeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Lang.t("AboutTitle");
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.QRCodeForm_Load);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.QRCodeForm_MouseClick);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.PictureBox pbImage;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 复制到剪切板ToolStripMenuItem;
        internal System.Windows.Forms.Label lbTopText;
        private System.Windows.Forms.Panel panel1;
    }
}
