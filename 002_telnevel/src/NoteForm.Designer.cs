namespace telnevel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Forms;

    public partial class NoteForm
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
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoteForm));
            this.ActivityTimer = new System.Windows.Forms.Timer(this.components);
            this.InputTextBox = new telnevel.TransparentTextBox();
            this.ToolType = new telnevel.NoteDrawTypeControl();
            this.lbDebug = new System.Windows.Forms.Label();
            this.renoteContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyColorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.colorContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.formatFFFFFFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.formatRGBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.fileToMobileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.savetobasd64ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timerShortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timerContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.longImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.s1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.s3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.s5ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.s10ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.s15ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.s30ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.s60ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.shortcutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDonateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.donateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.supportCenterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.plInfo = new System.Windows.Forms.Panel();
            this.plZoom = new System.Windows.Forms.Panel();
            this.lbColor = new System.Windows.Forms.Label();
            this.lbLoc = new System.Windows.Forms.Label();
            this.lbSize = new System.Windows.Forms.Label();
            this.noteColorChoice = new telnevel.NoteColorChoice();
            this.noteSizeChoice = new telnevel.NoteSizeChoice();
            this.clipsSelector = new telnevel.NoteClipsChoice();
            this.noteContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copynoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.deletenoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.NoteTextFontToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.sendToBackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.renoteContextMenuStrip.SuspendLayout();
            this.colorContextMenuStrip.SuspendLayout();
            this.timerContextMenuStrip.SuspendLayout();
            this.plInfo.SuspendLayout();
            this.noteContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ActivityTimer
            // 
            this.ActivityTimer.Enabled = true;
            this.ActivityTimer.Interval = 50;
            this.ActivityTimer.Tick += new System.EventHandler(this.ActivityTimer_Tick);
            // 
            // InputTextBox
            // 
            this.InputTextBox.BackAlpha = 0;
            this.InputTextBox.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.InputTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.InputTextBox.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.InputTextBox.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.InputTextBox.HideSelection = false;
            this.InputTextBox.Location = new System.Drawing.Point(177, 334);
            this.InputTextBox.Multiline = true;
            this.InputTextBox.Name = "InputTextBox";
            this.InputTextBox.Size = new System.Drawing.Size(130, 83);
            this.InputTextBox.TabIndex = 0;
            // 
            // ToolType
            // 
            this.ToolType.BackColor = System.Drawing.SystemColors.ControlText;
            this.ToolType.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.ToolType.Location = new System.Drawing.Point(21, 97);
            this.ToolType.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ToolType.Name = "ToolType";
            this.ToolType.Padding = new System.Windows.Forms.Padding(2);
            this.ToolType.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.ToolType.SelectedPenWidth = 3F;
            this.ToolType.Size = new System.Drawing.Size(336, 31);
            this.ToolType.TabIndex = 1;
            this.ToolType.Visible = false;
            this.ToolType.ButtonUndoClick += new System.EventHandler(this.ToolType_ButtonUndoClick);
            this.ToolType.ButtonSaveClick += new System.EventHandler(this.ToolType_ButtonSaveClick);
            this.ToolType.ButtonExitClick += new System.EventHandler(this.ToolType_ButtonExitClick);
            this.ToolType.ButtonRectClick += new System.EventHandler(this.ToolType_ButtonRectClick);
            this.ToolType.ButtonEllipseClick += new System.EventHandler(this.ToolType_ButtonEllipseClick);
            this.ToolType.ButtonArrowClick += new System.EventHandler(this.ToolType_ButtonArrowClick);
            this.ToolType.ButtonLineClick += new System.EventHandler(this.ToolType_ButtonLineClick);
            this.ToolType.ButtonQrCodeClick += new System.EventHandler(this.ToolType_ButtonQrCodeClick);
            this.ToolType.ButtonColorClick += new System.EventHandler(this.ToolType_ButtonColorClick);
            this.ToolType.ButtonSizeClick += new System.EventHandler(this.ToolType_ButtonSizeClick);
            this.ToolType.DrawTypeChanged += new System.EventHandler(this.ToolType_DrawTypeChanged);
            this.ToolType.OnClipsEnter += new System.EventHandler(this.ToolType_OnClipsEnter);
            this.ToolType.MouseEnter += new System.EventHandler(this.ToolType_MouseEnter);
            // 
            // lbDebug
            // 
            this.lbDebug.AutoSize = true;
            this.lbDebug.BackColor = System.Drawing.Color.White;
            this.lbDebug.Location = new System.Drawing.Point(64, 30);
            this.lbDebug.Name = "lbDebug";
            this.lbDebug.Size = new System.Drawing.Size(65, 12);
            this.lbDebug.TabIndex = 5;
            this.lbDebug.Text = "debug info";
            this.lbDebug.Visible = false;
            // 
            // renoteContextMenuStrip
            // 
            this.renoteContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.openToolStripMenuItem,
            this.copyColorToolStripMenuItem,
            this.moreToolStripMenuItem,
            this.toolStripSeparator7,
            this.exitToolStripMenuItem});
            this.renoteContextMenuStrip.Name = "noteContextMenuStrip";
            this.renoteContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.renoteContextMenuStrip.ShowImageMargin = false;
            this.renoteContextMenuStrip.Size = new System.Drawing.Size(128, 192);
            this.renoteContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.renoteContextMenuStrip_Opening);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.saveToolStripMenuItem.Text = Lang.t("MenuSave")+"(&S)";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.copyToolStripMenuItem.Text = Lang.t("MenuCopy")+"(&C)";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.openToolStripMenuItem.Text = Lang.t("MenuFloat")+"(&V)";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // copyColorToolStripMenuItem
            // 
            this.copyColorToolStripMenuItem.DropDown = this.colorContextMenuStrip;
            this.copyColorToolStripMenuItem.Name = "copyColorToolStripMenuItem";
            this.copyColorToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.copyColorToolStripMenuItem.Text = Lang.t("MenuCopyColor");
            // 
            // colorContextMenuStrip
            // 
            this.colorContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.formatFFFFFFToolStripMenuItem,
            this.formatRGBToolStripMenuItem});
            this.colorContextMenuStrip.Name = "colorContextMenuStrip";
            this.colorContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.colorContextMenuStrip.ShowImageMargin = false;
            this.colorContextMenuStrip.Size = new System.Drawing.Size(41, 48);
            // 
            // formatFFFFFFToolStripMenuItem
            // 
            this.formatFFFFFFToolStripMenuItem.Name = "formatFFFFFFToolStripMenuItem";
            this.formatFFFFFFToolStripMenuItem.Size = new System.Drawing.Size(40, 22);
            this.formatFFFFFFToolStripMenuItem.Click += new System.EventHandler(this.formatFFFFFFToolStripMenuItem_Click);
            // 
            // formatRGBToolStripMenuItem
            // 
            this.formatRGBToolStripMenuItem.Name = "formatRGBToolStripMenuItem";
            this.formatRGBToolStripMenuItem.Size = new System.Drawing.Size(40, 22);
            this.formatRGBToolStripMenuItem.Click += new System.EventHandler(this.formatRGBToolStripMenuItem_Click);
            // 
            // moreToolStripMenuItem
            // 
            this.moreToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.设置ToolStripMenuItem,
            this.toolStripSeparator2,
            this.fileToMobileToolStripMenuItem,
            this.savetobasd64ToolStripMenuItem,
            this.timerShortToolStripMenuItem,
            this.longImageToolStripMenuItem,
            this.toolStripSeparator5,
            this.shortcutToolStripMenuItem,
            this.showDonateToolStripMenuItem,
            this.donateToolStripMenuItem,
            this.supportCenterToolStripMenuItem,
            this.toolStripSeparator3,
            this.aboutToolStripMenuItem});
            this.moreToolStripMenuItem.Name = "moreToolStripMenuItem";
            this.moreToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.moreToolStripMenuItem.Text = Lang.t("MenuMore");
            // 
            // 设置ToolStripMenuItem
            // 
            this.设置ToolStripMenuItem.Name = "设置ToolStripMenuItem";
            this.设置ToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.设置ToolStripMenuItem.Text = Lang.t("MenuSetting");
            this.设置ToolStripMenuItem.Click += new System.EventHandler(this.设置ToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(169, 6);
            // 
            // fileToMobileToolStripMenuItem
            // 
            this.fileToMobileToolStripMenuItem.Name = "fileToMobileToolStripMenuItem";
            this.fileToMobileToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.fileToMobileToolStripMenuItem.Text = Lang.t("MenuToMobilePhone");
            this.fileToMobileToolStripMenuItem.Click += new System.EventHandler(this.fileToMobileToolStripMenuItem_Click);
            // 
            // savetobasd64ToolStripMenuItem
            // 
            this.savetobasd64ToolStripMenuItem.Name = "savetobasd64ToolStripMenuItem";
            this.savetobasd64ToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.savetobasd64ToolStripMenuItem.Text = Lang.t("MenuCopyAs")+"Base64";
            this.savetobasd64ToolStripMenuItem.Click += new System.EventHandler(this.savetobasd64ToolStripMenuItem_Click);
            // 
            // timerShortToolStripMenuItem
            // 
            this.timerShortToolStripMenuItem.DropDown = this.timerContextMenuStrip;
            this.timerShortToolStripMenuItem.Name = "timerShortToolStripMenuItem";
            this.timerShortToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.timerShortToolStripMenuItem.Text = Lang.t("MenuTimer");
            // 
            // longImageToolStripMenuItem
            // 
            this.longImageToolStripMenuItem.Name = "longImageToolStripMenuItem";
            this.longImageToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.longImageToolStripMenuItem.Text = Lang.t("MenuLongImage");
            this.longImageToolStripMenuItem.Click += new System.EventHandler(this.longImageToolStripMenuItem_Click);
            // 
            // timerContextMenuStrip
            // 
            this.timerContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.s1ToolStripMenuItem,
            this.s3ToolStripMenuItem,
            this.s5ToolStripMenuItem,
            this.s10ToolStripMenuItem,
            this.s15ToolStripMenuItem,
            this.s30ToolStripMenuItem,
            this.s60ToolStripMenuItem});
            this.timerContextMenuStrip.Name = "colorContextMenuStrip";
            this.timerContextMenuStrip.OwnerItem = this.timerShortToolStripMenuItem;
            this.timerContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.timerContextMenuStrip.ShowImageMargin = false;
            this.timerContextMenuStrip.Size = new System.Drawing.Size(148, 158);
            // 
            // s1ToolStripMenuItem
            // 
            this.s1ToolStripMenuItem.Name = "s1ToolStripMenuItem";
            this.s1ToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.s1ToolStripMenuItem.Text = "1" + Lang.t("MenuSecondsUnit");
            this.s1ToolStripMenuItem.Click += new System.EventHandler(this.sToolStripMenuItem_Click);
            // 
            // s3ToolStripMenuItem
            // 
            this.s3ToolStripMenuItem.Name = "s3ToolStripMenuItem";
            this.s3ToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.s3ToolStripMenuItem.Text = "3" + Lang.t("MenuSecondsUnit");
            this.s3ToolStripMenuItem.Click += new System.EventHandler(this.sToolStripMenuItem_Click);
            // 
            // s5ToolStripMenuItem
            // 
            this.s5ToolStripMenuItem.Name = "s5ToolStripMenuItem";
            this.s5ToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.s5ToolStripMenuItem.Text = "5" + Lang.t("MenuSecondsUnit");
            this.s5ToolStripMenuItem.Click += new System.EventHandler(this.sToolStripMenuItem_Click);
            // 
            // s10ToolStripMenuItem
            // 
            this.s10ToolStripMenuItem.Name = "s10ToolStripMenuItem";
            this.s10ToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.s10ToolStripMenuItem.Text = "10" + Lang.t("MenuSecondsUnit");
            this.s10ToolStripMenuItem.Click += new System.EventHandler(this.sToolStripMenuItem_Click);
            // 
            // s15ToolStripMenuItem
            // 
            this.s15ToolStripMenuItem.Name = "s15ToolStripMenuItem";
            this.s15ToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.s15ToolStripMenuItem.Text = "15" + Lang.t("MenuSecondsUnit");
            this.s15ToolStripMenuItem.Click += new System.EventHandler(this.sToolStripMenuItem_Click);
            // 
            // s30ToolStripMenuItem
            // 
            this.s30ToolStripMenuItem.Name = "s30ToolStripMenuItem";
            this.s30ToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.s30ToolStripMenuItem.Text = "30" + Lang.t("MenuSecondsUnit");
            this.s30ToolStripMenuItem.Click += new System.EventHandler(this.sToolStripMenuItem_Click);
            // 
            // s60ToolStripMenuItem
            // 
            this.s60ToolStripMenuItem.Name = "s60ToolStripMenuItem";
            this.s60ToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.s60ToolStripMenuItem.Text = "60" + Lang.t("MenuSecondsUnit");
            this.s60ToolStripMenuItem.Click += new System.EventHandler(this.sToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(169, 6);
            // 
            // shortcutToolStripMenuItem
            // 
            this.shortcutToolStripMenuItem.Name = "shortcutToolStripMenuItem";
            this.shortcutToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.shortcutToolStripMenuItem.Text = Lang.t("MenuShortcut");
            this.shortcutToolStripMenuItem.Click += new System.EventHandler(this.shortcutToolStripMenuItem_Click);
            // 
            // showDonateToolStripMenuItem
            // 
            this.showDonateToolStripMenuItem.Name = "showDonateToolStripMenuItem";
            this.showDonateToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.showDonateToolStripMenuItem.Text = Lang.t("MenuShowDonate");
            this.showDonateToolStripMenuItem.Click += new System.EventHandler(this.showDonateToolStripMenuItem_Click);
            // 
            // donateToolStripMenuItem
            // 
            this.donateToolStripMenuItem.Name = "donateToolStripMenuItem";
            this.donateToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.donateToolStripMenuItem.Text = Lang.t("MenuDonate");
            this.donateToolStripMenuItem.Click += new System.EventHandler(this.donateToolStripMenuItem_Click);
            // 
            // supportCenterToolStripMenuItem
            // 
            this.supportCenterToolStripMenuItem.Name = "supportCenterToolStripMenuItem";
            this.supportCenterToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.supportCenterToolStripMenuItem.Text = Lang.t("MenuFeedback");
            this.supportCenterToolStripMenuItem.Click += new System.EventHandler(this.supportCenterToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(169, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.aboutToolStripMenuItem.Text = Lang.t("MenuAbout");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(124, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.exitToolStripMenuItem.Text = Lang.t("MenuExit");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // plInfo
            // 
            this.plInfo.BackColor = System.Drawing.Color.Black;
            this.plInfo.Controls.Add(this.plZoom);
            this.plInfo.Controls.Add(this.lbColor);
            this.plInfo.Controls.Add(this.lbLoc);
            this.plInfo.Controls.Add(this.lbSize);
            this.plInfo.Location = new System.Drawing.Point(38, 216);
            this.plInfo.Name = "plInfo";
            this.plInfo.Size = new System.Drawing.Size(247, 74);
            this.plInfo.TabIndex = 6;
            this.plInfo.Visible = false;
            // 
            // plZoom
            // 
            this.plZoom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.plZoom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.plZoom.Location = new System.Drawing.Point(174, 1);
            this.plZoom.Name = "plZoom";
            this.plZoom.Size = new System.Drawing.Size(72, 72);
            this.plZoom.TabIndex = 3;
            // 
            // lbColor
            // 
            this.lbColor.AutoSize = true;
            this.lbColor.BackColor = System.Drawing.Color.Transparent;
            this.lbColor.ForeColor = System.Drawing.Color.White;
            this.lbColor.Location = new System.Drawing.Point(7, 54);
            this.lbColor.Name = "lbColor";
            this.lbColor.Size = new System.Drawing.Size(59, 12);
            this.lbColor.TabIndex = 2;
            this.lbColor.Text = Lang.t("TipsColor");
            // 
            // lbLoc
            // 
            this.lbLoc.AutoSize = true;
            this.lbLoc.BackColor = System.Drawing.Color.Transparent;
            this.lbLoc.ForeColor = System.Drawing.Color.White;
            this.lbLoc.Location = new System.Drawing.Point(7, 7);
            this.lbLoc.Name = "lbLoc";
            this.lbLoc.Size = new System.Drawing.Size(77, 12);
            this.lbLoc.TabIndex = 1;
            this.lbLoc.Text = Lang.t("TipsLocation");
            // 
            // lbSize
            // 
            this.lbSize.AutoSize = true;
            this.lbSize.BackColor = System.Drawing.Color.Transparent;
            this.lbSize.ForeColor = System.Drawing.Color.White;
            this.lbSize.Location = new System.Drawing.Point(7, 24);
            this.lbSize.Name = "lbSize";
            this.lbSize.Size = new System.Drawing.Size(65, 12);
            this.lbSize.TabIndex = 0;
            this.lbSize.Text = Lang.t("TipsRegion");
            // 
            // noteColorChoice
            // 
            this.noteColorChoice.Location = new System.Drawing.Point(374, 162);
            this.noteColorChoice.Margin = new System.Windows.Forms.Padding(6, 7, 6, 7);
            this.noteColorChoice.Name = "noteColorChoice";
            this.noteColorChoice.SelectedIndex = 6;
            this.noteColorChoice.Size = new System.Drawing.Size(57, 180);
            this.noteColorChoice.TabIndex = 3;
            this.noteColorChoice.Visible = false;
            this.noteColorChoice.AfterSelected += new telnevel.NoteChoice.ChoiceItemHandler(this.noteColorChoice_AfterSelected);
            // 
            // noteSizeChoice
            // 
            this.noteSizeChoice.Location = new System.Drawing.Point(453, 77);
            this.noteSizeChoice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.noteSizeChoice.Name = "noteSizeChoice";
            this.noteSizeChoice.SelectedIndex = -1;
            this.noteSizeChoice.Size = new System.Drawing.Size(57, 180);
            this.noteSizeChoice.TabIndex = 4;
            this.noteSizeChoice.Visible = false;
            this.noteSizeChoice.AfterSelected += new telnevel.NoteChoice.ChoiceItemHandler(this.noteSizeChoice_AfterSelected);
            // 
            // clipsSelector
            // 
            this.clipsSelector.Location = new System.Drawing.Point(517, 249);
            this.clipsSelector.Name = "clipsSelector";
            this.clipsSelector.SelectedIndex = 2;
            this.clipsSelector.Size = new System.Drawing.Size(43, 63);
            this.clipsSelector.TabIndex = 7;
            this.clipsSelector.Visible = false;
            // 
            // noteContextMenuStrip
            // 
            this.noteContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copynoteToolStripMenuItem,
            this.pasteToolStripMenuItem1,
            this.deletenoteToolStripMenuItem,
            this.toolStripSeparator6,
            this.NoteTextFontToolStripMenuItem,
            this.toolStripSeparator4,
            this.sendToBackToolStripMenuItem});
            this.noteContextMenuStrip.Name = "contextMenuStrip1";
            this.noteContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.noteContextMenuStrip.ShowImageMargin = false;
            this.noteContextMenuStrip.Size = new System.Drawing.Size(154, 126);
            this.noteContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.noteContextMenuStrip_Opening);
            // 
            // copynoteToolStripMenuItem
            // 
            this.copynoteToolStripMenuItem.Name = "copynoteToolStripMenuItem";
            this.copynoteToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.copynoteToolStripMenuItem.Text = Lang.t("NoteMenuCopy");
            this.copynoteToolStripMenuItem.Click += new System.EventHandler(this.copyNoteToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem1
            // 
            this.pasteToolStripMenuItem1.Name = "pasteToolStripMenuItem1";
            this.pasteToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
            this.pasteToolStripMenuItem1.Text = Lang.t("NoteMenuPaste");
            this.pasteToolStripMenuItem1.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // deletenoteToolStripMenuItem
            // 
            this.deletenoteToolStripMenuItem.Name = "deletenoteToolStripMenuItem";
            this.deletenoteToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.deletenoteToolStripMenuItem.Text = Lang.t("NoteMenuDelete");
            this.deletenoteToolStripMenuItem.Click += new System.EventHandler(this.deletenoteToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(150, 6);
            // 
            // NoteTextFontToolStripMenuItem
            // 
            this.NoteTextFontToolStripMenuItem.Name = "NoteTextFontToolStripMenuItem";
            this.NoteTextFontToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.NoteTextFontToolStripMenuItem.Text = Lang.t("NoteMenuFont");
            this.NoteTextFontToolStripMenuItem.Click += new System.EventHandler(this.NoteTextFontToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(150, 6);
            // 
            // sendToBackToolStripMenuItem
            // 
            this.sendToBackToolStripMenuItem.Name = "sendToBackToolStripMenuItem";
            this.sendToBackToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.sendToBackToolStripMenuItem.Text = Lang.t("NoteMenuSendToBack");
            this.sendToBackToolStripMenuItem.Click += new System.EventHandler(this.sendToBackToolStripMenuItem_Click);
            // 
            // NoteForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(572, 487);
            this.ContextMenuStrip = this.renoteContextMenuStrip;
            this.Controls.Add(this.lbDebug);
            this.Controls.Add(this.plInfo);
            this.Controls.Add(this.ToolType);
            this.Controls.Add(this.InputTextBox);
            this.Controls.Add(this.clipsSelector);
            this.Controls.Add(this.noteColorChoice);
            this.Controls.Add(this.noteSizeChoice);
            this.DoubleBuffered = true;
            this.KeyPreview = true;
            this.Name = "NoteForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = Lang.t("Kaka");
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NoteForm_FormClosing);
            this.Load += new System.EventHandler(this.NoteForm_Load);
            this.LocationChanged += new System.EventHandler(this.NoteForm_LocationChanged);
            this.MouseLeave += new System.EventHandler(this.NoteForm_MouseLeave);
            this.renoteContextMenuStrip.ResumeLayout(false);
            this.colorContextMenuStrip.ResumeLayout(false);
            this.timerContextMenuStrip.ResumeLayout(false);
            this.plInfo.ResumeLayout(false);
            this.plInfo.PerformLayout();
            this.noteContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Timer ActivityTimer;
        private NoteClipsChoice clipsSelector;
        private NoteColorChoice noteColorChoice;
        private NoteSizeChoice noteSizeChoice;
        private TransparentTextBox InputTextBox;
        private NoteDrawTypeControl ToolType;
        private Label lbDebug;
        private ContextMenuStrip renoteContextMenuStrip;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem timerShortToolStripMenuItem;
        private ToolStripMenuItem longImageToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem copyColorToolStripMenuItem;
        private ContextMenuStrip colorContextMenuStrip;
        private ToolStripMenuItem formatFFFFFFToolStripMenuItem;
        private ToolStripMenuItem formatRGBToolStripMenuItem;
        private ContextMenuStrip timerContextMenuStrip;
        private ToolStripMenuItem s3ToolStripMenuItem;
        private ToolStripMenuItem s5ToolStripMenuItem;
        private ToolStripMenuItem s10ToolStripMenuItem;
        private ToolStripMenuItem s15ToolStripMenuItem;
        private ToolStripMenuItem s30ToolStripMenuItem;
        private ToolStripMenuItem s60ToolStripMenuItem;
        private Panel plInfo;
        private Panel plZoom;
        private Label lbColor;
        private Label lbLoc;
        private Label lbSize;
        private ContextMenuStrip noteContextMenuStrip;
        private ToolStripMenuItem copynoteToolStripMenuItem;
        private ToolStripMenuItem deletenoteToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem1;
        private ToolStripMenuItem moreToolStripMenuItem;
        private ToolStripMenuItem savetobasd64ToolStripMenuItem;
        private ToolStripMenuItem shortcutToolStripMenuItem;
        private ToolStripMenuItem supportCenterToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem showDonateToolStripMenuItem;
        private ToolStripMenuItem donateToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem s1ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem sendToBackToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem fileToMobileToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem NoteTextFontToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem 设置ToolStripMenuItem;
        private ToolTip toolTip1;
        private ToolStripMenuItem openToolStripMenuItem;
    }
}
