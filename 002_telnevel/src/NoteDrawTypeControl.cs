/*
 * Provides a drawing toolbar control: a WinForms user control that hosts a ToolStrip with color,
 * size, shape, text, brush, undo, exit, save and QR code buttons, and republishes their clicks as
 * its own events through the Events handler list. Tool buttons toggle the current DrawType in
 * ToolStripItemClicked, and the CheckButton property keeps the check mark on the active button.
 * The color and pen width setters update their buttons, notify subscribers and persist the value
 * through IniFile. ApplyDpiScale resizes every item and fits the control to the strip. SetRegion
 * clips the control to the strip, and it runs again on creation and on every size change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace telnevel
{
	/// <summary>
	/// 定义需要绘制的图形类型
	/// </summary>
	public enum DrawType
	{
		None,

		/// <summary>
		/// 矩形
		/// </summary>
		Rectangle,
		/// <summary>
		/// 椭圆
		/// </summary>
		Ellipse,
		/// <summary>
		/// 箭头
		/// </summary>
		Arrow,
		/// <summary>
		/// 文字
		/// </summary>
		Text,
		/// <summary>
		/// 画笔
		/// </summary>
		Brush,
		/// <summary>
		/// 直线
		/// </summary>
		Line
	}


	public class NoteDrawTypeControl : UserControl
	{
		/// <summary>
		/// Current tool, where None means no tool is active; ToolStripItemClicked and ResetDrawType
		/// write this field directly, bypassing the DrawType setter.
		/// </summary>
		private DrawType m_DrawType;
		/// <summary>
		/// The tool button currently shown as checked, or null when no tool is active.
		/// </summary>
		private ToolStripButton _checkButton;
		private IContainer components;
		/// <summary>
		/// Keys into the inherited Events list; each is a distinct object, so an event's add,
		/// remove and raise code must all use the same key.
		/// </summary>
		private static readonly object EventButtonUndoClick = new object();
		private static readonly object EventButtonSaveClick = new object();
		private static readonly object EventButtonExitClick = new object();
		private static readonly object EventButtonAcceptClick = new object();
		private static readonly object EventButtonDrawTypeClick = new object();
		private static readonly object EventButtonRectClick = new object(); 
		private static readonly object EventButtonEllipseClick = new object();
		private static readonly object EventButtonTextClick = new object();
		private static readonly object EventButtonArrowClick = new object();
		private static readonly object EventButtonLineClick = new object();
		private static readonly object EventButtonQrCodeClick = new object();
		private static readonly object EventButtonSuCaiClick = new object();
		private static readonly object EventButtonColorClick = new object();
		private static readonly object EventButtonSizeClick = new object();
		private static readonly object EventButtonColorChanged = new object();
		private static readonly object EventButtonSizeChanged = new object();
		private static readonly object EventDrawTypeChanged = new object();
		private static readonly object EventEnterClips = new object();
		private ToolStrip toolStrip;
		private ToolStripButton btnEllipse;
		private ToolStripButton btnText;
		private ToolStripButton btnArrow;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton btnBrush;
		private ToolStripButton btnUndo;
		private ToolStripButton btnExit;
		private ToolStripButton btnSave;
		private ToolStripButton btnRectangle;
		private ToolStripButton btnSize;
		private ToolStripButton btnColor;
		/// <summary>
		/// 二维码内容，可自行修改，但要确保不能和原始内容的格式一致，否则会有影响
		/// </summary>
		private string m_QRPrivateCode = "/note.screenshot.png";
		private ToolStripSeparator toolStripSeparator2;
		internal ToolStripButton btnQrCode;
		/// <summary>
		/// Matches btnColor's designer BackColor (255, 128, 128), so assigning this same color
		/// through SelectedColor changes nothing and raises no event.
		/// </summary>
		private Color m_SelectedColor = (Color.FromArgb(0xff, 0x80, 0x80));
		/// <summary>
		/// Matches the designer's btnSize.Tag of 3F.
		/// </summary>
		private float m_SelectedSize = 3f;

		public NoteDrawTypeControl()
		{
			InitializeComponent();
			DoubleBuffered = true;
			ResizeRedraw = true;
			// The custom renderer only takes effect because it is assigned after
			// InitializeComponent has created toolStrip.
			toolStrip.Renderer = new ScreenshotToolbarRenderer();
		}

		#region 绘制工具栏的鼠标事件

		/// <summary>
		/// 添加工具栏画笔样式按下事件处理器
		/// </summary>
		public event EventHandler ButtonDrawTypeClick
		{
			add { Events.AddHandler(EventButtonDrawTypeClick, value); }
			remove { Events.RemoveHandler(EventButtonDrawTypeClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"撤销"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonUndoClick
		{
			add { Events.AddHandler(EventButtonUndoClick, value); }
			remove { Events.RemoveHandler(EventButtonUndoClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"保存"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonSaveClick
		{
			add { Events.AddHandler(EventButtonSaveClick, value); }
			remove { Events.RemoveHandler(EventButtonSaveClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"退出"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonExitClick
		{
			add { Events.AddHandler(EventButtonExitClick, value); }
			remove { Events.RemoveHandler(EventButtonExitClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"确定"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonAcceptClick
		{
			add { Events.AddHandler(EventButtonAcceptClick, value); }
			remove { Events.RemoveHandler(EventButtonAcceptClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"矩形"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonRectClick
		{
			add { Events.AddHandler(EventButtonRectClick, value); }
			remove { Events.RemoveHandler(EventButtonRectClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"椭圆"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonEllipseClick
		{
			add { Events.AddHandler(EventButtonEllipseClick, value); }
			remove { Events.RemoveHandler(EventButtonEllipseClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"箭头"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonArrowClick
		{
			add { Events.AddHandler(EventButtonArrowClick, value); }
			remove { Events.RemoveHandler(EventButtonArrowClick, value); }
		}

		/// <summary>
		/// 文本
		/// </summary>
		public event EventHandler ButtonTextClick
		{
			add { Events.AddHandler(EventButtonTextClick, value); }
			remove { Events.RemoveHandler(EventButtonTextClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"直线"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonLineClick
		{
			add { Events.AddHandler(EventButtonLineClick, value); }
			remove { Events.RemoveHandler(EventButtonLineClick, value); }
		}

		public event EventHandler ButtonQrCodeClick
		{
			add { Events.AddHandler(EventButtonQrCodeClick, value); }
			remove { Events.RemoveHandler(EventButtonQrCodeClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"素材"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonSuCaiClick
		{
			add { Events.AddHandler(EventButtonSuCaiClick, value); }
			remove { Events.RemoveHandler(EventButtonSuCaiClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"颜色"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonColorClick
		{
			add { Events.AddHandler(EventButtonColorClick, value); }
			remove { Events.RemoveHandler(EventButtonColorClick, value); }
		}

		/// <summary>
		/// 添加工具栏上"大小"按钮的点击事件处理器
		/// </summary>
		public event EventHandler ButtonSizeClick
		{
			add { Events.AddHandler(EventButtonSizeClick, value); }
			remove { Events.RemoveHandler(EventButtonSizeClick, value); }
		}

		#endregion

		/// <summary>
		/// 添加"所选颜色改变"事件处理器
		/// </summary>
		public event EventHandler SelectedColorChanged
		{
			add { Events.AddHandler(EventButtonColorChanged, value); }
			remove { Events.RemoveHandler(EventButtonColorChanged, value); }
		}

		/// <summary>
		/// 添加"所选大小改变"事件处理器
		/// </summary>
		public event EventHandler SelectedSizeChanged
		{
			add { Events.AddHandler(EventButtonSizeChanged, value); }
			remove { Events.RemoveHandler(EventButtonSizeChanged, value); }
		}

		/// <summary>
		/// 添加工具栏上"绘图类型"按钮的点击事件处理器
		/// </summary>
		public event EventHandler DrawTypeChanged
		{
			add { Events.AddHandler(EventDrawTypeChanged, value); }
			remove { Events.RemoveHandler(EventDrawTypeChanged, value); }
		}

		/// <summary>
		/// Raised by btnClips_MouseEnter when the pointer enters the item wired to that handler.
		/// </summary>
		public event EventHandler OnClipsEnter
		{
			add { Events.AddHandler(EventEnterClips, value); }
			remove { Events.RemoveHandler(EventEnterClips, value); }
		}

		/// <summary>
		/// 获取或设置当前的绘图工具（比如：矩形、椭圆等等）
		/// </summary>
		[Browsable(false)]
		public DrawType DrawType
		{
			get { return m_DrawType; }
			// Besides storing the value, the setter runs ResetItemState, which reads m_DrawType
			// after the assignment and so unchecks the new tool's button.
			private set
			{
				m_DrawType = value;
				ResetItemState();
			}
		}

		private ToolStripButton CheckButton
		{
			get
			{
				return _checkButton;
			}
			// Unchecks the previous button unless it is the one being set, then checks the new
			// one. Setting null only unchecks. Example: with btnEllipse checked, assigning
			// btnArrow unchecks the ellipse and checks the arrow.
			set
			{
				if (_checkButton != null && _checkButton != value)
				{
					_checkButton.Checked = false;
				}
				_checkButton = value;
				if (_checkButton != null)
				{
					_checkButton.Checked = true;
				}
			}
		}

		/// <summary>
		/// 获取或设置默认的控件大小
		/// </summary>
		protected override Size DefaultSize
		{
			// Size used until ApplyDpiScale or a layout assigns Size explicitly.
			get { return new Size(224, 29); }
		}

		/// <summary>
		/// 获取二维码内容，以便在其他地方调用
		/// </summary>
		public string QRPrivateCode
		{
			get { return m_QRPrivateCode; }
		}

		/// <summary>
		/// Unchecks the button that belongs to the current m_DrawType. Line and None have no case,
		/// so they leave every button unchanged. Because it reads the current value, callers must
		/// run it before they change m_DrawType.
		/// </summary>
		public void ResetItemState()
		{
			switch (m_DrawType)
			{
				case DrawType.Rectangle:
					btnRectangle.Checked = false;
					break;
				case DrawType.Ellipse:
					btnEllipse.Checked = false;
					break;
				case DrawType.Arrow:
					btnArrow.Checked = false;
					break;
				case DrawType.Text:
					btnText.Checked = false;
					break;
				case DrawType.Brush:
					btnBrush.Checked = false;
					break;
			}
		}

		/// <summary>
		/// Returns to no tool without raising DrawTypeChanged, and also clears the double-click
		/// flag.
		/// </summary>
		public void ResetDrawType()
		{
			ResetItemState();
			m_DrawType = DrawType.None;
			m_IsBtnDoubleClick = false;
		}

		public void ApplyDpiScale(float scale)
		{
			// Scales below 1 are clamped, so the toolbar never shrinks below its 100% layout.
			// Example at 1.5: strip height 48, buttons 42×42, color button 54 wide, padding 9 left
			// and 15 right.
			scale = Math.Max(1f, scale);

			int stripHeight = ScalePixel(32, scale);
			int buttonHeight = ScalePixel(28, scale);
			int iconButtonWidth = ScalePixel(28, scale);

			toolStrip.Padding = new Padding(ScalePixel(6, scale), 0, ScalePixel(10, scale), 0);

			SetItemSize(btnColor, ScalePixel(36, scale), buttonHeight);
			SetItemSize(btnSize, iconButtonWidth, buttonHeight);
			SetItemSize(btnRectangle, iconButtonWidth, buttonHeight);
			SetItemSize(btnEllipse, iconButtonWidth, buttonHeight);
			SetItemSize(btnText, iconButtonWidth, buttonHeight);
			SetItemSize(btnArrow, iconButtonWidth, buttonHeight);
			SetItemSize(btnBrush, iconButtonWidth, buttonHeight);
			SetItemSize(btnUndo, iconButtonWidth, buttonHeight);
			SetItemSize(btnExit, iconButtonWidth, buttonHeight);
			SetItemSize(btnSave, iconButtonWidth, buttonHeight);
			SetItemSize(btnQrCode, iconButtonWidth, buttonHeight);
			SetItemSize(toolStripSeparator1, ScalePixel(6, scale), stripHeight);
			SetItemSize(toolStripSeparator2, ScalePixel(6, scale), stripHeight);

			// The width is the horizontal padding plus the width and horizontal margin of each
			// available item. Hidden items are skipped, so hiding a button narrows the control.
			int width = toolStrip.Padding.Horizontal;
			foreach (ToolStripItem item in toolStrip.Items)
			{
				if (!item.Available)
				{
					continue;
				}
				width += item.Width + item.Margin.Horizontal;
			}

			toolStrip.Size = new Size(width, stripHeight);
			// The control takes exactly the strip's size, and the region is then recomputed to
			// match it.
			Size = toolStrip.Size;
			SetRegion();
			Invalidate();
		}

		#region 事件触发器

		/// <summary>
		/// 触发工具栏上画笔样式按下事件
		/// </summary>
		/// <param name="e">工具栏中的控件事件参数</param>
		protected virtual void OnButtonDrawStyleClick(EventArgs e)
		{
			// The Events lookup yields null when nothing is subscribed, so the handler is only
			// invoked when at least one subscriber exists.
			var handler = Events[EventButtonDrawTypeClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// 触发工具栏上"撤销"按钮的点击事件
		/// </summary>
		/// <param name="e">工具栏中的控件事件参数</param>
		protected virtual void OnButtonUndoClick(EventArgs e)
		{
			var handler = Events[EventButtonUndoClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// 触发工具栏上"保存"按钮的点击事件
		/// </summary>
		/// <param name="e">工具栏中的控件事件参数</param>
		protected virtual void OnButtonSaveClick(EventArgs e)
		{
			var handler = Events[EventButtonSaveClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// 触发工具栏上"退出"按钮的点击事件
		/// </summary>
		/// <param name="e">工具栏中的控件事件参数</param>
		protected virtual void OnButtonExitClick(EventArgs e)
		{
			var handler = Events[EventButtonExitClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// 触发工具栏上"确定"按钮的点击事件
		/// </summary>
		/// <param name="e">工具栏中的控件事件参数</param>
		protected virtual void OnButtonAcceptClick(EventArgs e)
		{
			var handler = Events[EventButtonAcceptClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		#region 重写基类方法
		/// <summary>
		/// 在控件创建时首先调用的方法，保证用户自定义的方法代码在先前执行，以覆盖默认代码
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			SetRegion();
		}

		/// <summary>
		/// 在控件大小改变时调用的方法，用来修改控件大小
		/// </summary>
		/// <param name="e">事件参数</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			SetRegion();
		}

		/// <summary>
		/// 在鼠标进入控件时调用的方法，用来修改鼠标指针样式
		/// </summary>
		/// <param name="e">事件参数</param>
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			Cursor = App.CursorDefault;
		}

		/// <summary>
		/// 在鼠标离开控件时调用的方法，用来重绘控件
		/// </summary>
		/// <param name="e">事件参数</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			Invalidate();
		}
		#endregion

		#region 私有方法

		/// <summary>
		/// 通过区域对象设置控件区域
		/// </summary>
		private void SetRegion()
		{
			// Uses the strip's client rectangle as the visible area, trimmed by 2 px on the right
			// and 1 px at the bottom. Example: a 400×32 strip gives a 398×31 region. The strip
			// sits at (0,0), so these coordinates are also control-relative.
			Region = new Region(new Rectangle(toolStrip.ClientRectangle.X, toolStrip.ClientRectangle.Y,
				toolStrip.ClientRectangle.Width-2, toolStrip.ClientRectangle.Height - 1));
		}

		private static int ScalePixel(int value, float scale)
		{
			// Rounds the scaled value and never returns less than 1. Example: 28 × 1.25 = 35; 6 ×
			// 1.25 = 7.5, which Math.Round's default to-even rule rounds to 8.
			return Math.Max(1, Convert.ToInt32(Math.Round(value * scale)));
		}

		private static void SetItemSize(ToolStripItem item, int width, int height)
		{
			// AutoSize is turned off first; otherwise the strip's layout would replace the
			// assigned size with the item's preferred size.
			item.AutoSize = false;
			item.Size = new Size(width, height);
		}
		#endregion

		#region 事件处理
		/// <summary>
		/// 初始化事件
		/// </summary>
		private void InitEvents()
		{
			toolStrip.ItemClicked += ToolStripItemClicked;
		}

		private void ToolStripItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Dispatches on the item's Name, so renaming a button in the designer requires
			// updating the matching case string here.
			string key = e.ClickedItem.Name;

			switch (key)
			{
				case "btnRectangle":
					// Each tool case is a toggle: clicking another tool selects it and checks its
					// button, while clicking the active tool returns to None with no button
					// checked. In both branches, DrawTypeChanged is raised before
					// ButtonDrawTypeClick.
					if (m_DrawType != DrawType.Rectangle)
					{
						// Dereferences FindForm's result, so this branch needs the control to be
						// hosted on a form.
						FindForm().TopMost = false;
						m_DrawType = DrawType.Rectangle;
						CheckButton = btnRectangle;
					}
					else
					{
						m_DrawType = DrawType.None;
						CheckButton = null;
					}
					OnDrawTypeChange();
					OnButtonDrawStyleClick(e);
					break;
				case "btnEllipse":
					// Runs before m_DrawType is reassigned, so it unchecks the previously active
					// tool's button rather than the new one.
					ResetItemState();
					if (m_DrawType != DrawType.Ellipse)
					{
						m_DrawType = DrawType.Ellipse;
						CheckButton = btnEllipse;
					}
					else
					{
						m_DrawType = DrawType.None;
						CheckButton = null;
					}
					OnDrawTypeChange();
					OnButtonDrawStyleClick(e);
					break;
				case "btnText":
					ResetItemState();
					if (m_DrawType != DrawType.Text)
					{
						m_DrawType = DrawType.Text;
						CheckButton = btnText;
					}
					else
					{
						m_DrawType = DrawType.None;
						CheckButton = null;
					}
					OnDrawTypeChange();
					OnButtonDrawStyleClick(e);
					break;
				case "btnArrow":
					ResetItemState();
					if (m_DrawType != DrawType.Arrow)
					{
						m_DrawType = DrawType.Arrow;
						CheckButton = btnArrow;
					}
					else
					{
						m_DrawType = DrawType.None;
						CheckButton = null;
					}
					OnDrawTypeChange();
					OnButtonDrawStyleClick(e);
					break;
				case "btnBrush":
					ResetItemState();
					if (m_DrawType != DrawType.Brush)
					{
						m_DrawType = DrawType.Brush;
						CheckButton = btnBrush;
					}
					else
					{
						m_DrawType = DrawType.None;
						CheckButton = null;
					}
					OnDrawTypeChange();
					OnButtonDrawStyleClick(e);
					break;
				case "btnRedo":
					OnButtonUndoClick(e);
					break;
				// Save and exit are raised only from here; their Click handlers are empty.
				case "btnSave":
					OnButtonSaveClick(e);
					break;
				case "btnExit":
					OnButtonExitClick(e);
					break;
				case "btnAccept":
					OnButtonAcceptClick(e);
					break;
			}
		}

		/// <summary>
		/// Receives btnRectangle's Click and does nothing, so a rectangle click leaves the
		/// double-click flag as it was.
		/// </summary>
		private void toolStripButtonRectangular_Click(object sender, EventArgs e)
		{
		}

		private void toolStripButtonEllipse_Click(object sender, EventArgs e)
		{
			// Each of these single-click handlers clears the double-click flag before notifying
			// subscribers, so IsBtnDoubleClick only stays true until the next single click on one
			// of these buttons.
			m_IsBtnDoubleClick = false;
			var handler = Events[EventButtonEllipseClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void toolStripButtonText_Click(object sender, EventArgs e)
		{
			m_IsBtnDoubleClick = false;
			var handler = Events[EventButtonTextClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void toolStripButtonArrow_Click(object sender, EventArgs e)
		{
			m_IsBtnDoubleClick = false;
			var handler = Events[EventButtonArrowClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Receives btnBrush's Click (see the designer wiring) and raises ButtonLineClick.
		/// </summary>
		private void toolStripButtonLine_Click(object sender, EventArgs e)
		{
			m_IsBtnDoubleClick = false;
			var handler = Events[EventButtonLineClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void toolStripButtonQrCode_Click(object sender, EventArgs e)
		{
			m_IsBtnDoubleClick = false;
			var handler = Events[EventButtonQrCodeClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void toolStripButtonSuCai_Click(object sender, EventArgs e)
		{
			m_IsBtnDoubleClick = false;
			var handler = Events[EventButtonSuCaiClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			m_IsBtnDoubleClick = false;
			var handler = Events[EventButtonColorClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void btnSize_Click(object sender, EventArgs e)
		{
			m_IsBtnDoubleClick = false;
			var handler = Events[EventButtonSizeClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion

		#region Public Property


		/// <summary>
		/// 获取或设置当前所选颜色
		/// </summary>
		public Color SelectedColor
		{
			get
			{
				return m_SelectedColor;
			}
			set
			{
				// Acts only on a real change. The field is stored before subscribers run, so they
				// read the new color, and the value is then written to the "UserSetting" section
				// before the control repaints.
				if (m_SelectedColor != value)
				{
					btnColor.BackColor = value;
					m_SelectedColor = value;
					var handler = Events[EventButtonColorChanged] as EventHandler;
					if (handler != null) handler(this, new EventArgs());
					IniFile.WriteValue("UserSetting", "SelectedColor", value);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取或设置当前所选绘图笔触大小
		/// </summary>
		public float SelectedPenWidth
		{
			get
			{
				return m_SelectedSize;
			}
			set
			{
				// The Tag mirrors the width, and the width is persisted as text with
				// value.ToString(), which formats with the current culture's decimal separator.
				if (m_SelectedSize != value)
				{
					btnSize.Tag = value;
					m_SelectedSize = value;
					var handler = Events[EventButtonSizeChanged] as EventHandler;
					if (handler != null) handler(this, new EventArgs());
					IniFile.WriteValue("UserSetting", "SelectedPenWidth", value.ToString());
					btnSize.Invalidate();
				}
			}
		}
		#endregion

		#region 触发后的事件
		/// <summary>
		/// Public so callers can announce a tool change they made themselves; subscribers receive
		/// empty EventArgs.
		/// </summary>
		public void OnDrawTypeChange()
		{
			var handler = Events[EventDrawTypeChanged] as EventHandler;
			if (handler != null) handler(this, new EventArgs());
		}


		/// <summary>
		/// 获取颜色相关区域
		/// </summary>
		public Rectangle ColorBounds
		{
			get
			{
				// Offsets the button's strip bounds by the control's Location, giving a rectangle
				// in the parent's coordinates. Example: Location (100, 50) and button X 6 give X
				// 106. This holds because the strip sits at (0,0) inside the control.
				return new Rectangle(Location.X + btnColor.Bounds.X, Location.Y + btnColor.Bounds.Y,
					btnColor.Width, btnColor.Height);
			}
		}

		/// <summary>
		/// 获取大小相关区域
		/// </summary>
		public Rectangle SizeBounds
		{
			get
			{
				// Same offset as ColorBounds, applied to the size button.
				return new Rectangle(Location.X + btnSize.Bounds.X, Location.Y + btnSize.Bounds.Y,
					btnSize.Width, btnSize.Height);
			}
		}
		#endregion

		private void toolStrip_MouseEnter(object sender, EventArgs e)
		{
			Cursor = App.CursorDefault;
		}

		private void toolStripButtonRectangular_DoubleClick(object sender, EventArgs e)
		{
		}
		private void btn_DoubleClick(object sender, EventArgs e)
		{
			// Wired to the DoubleClick of the rectangle, ellipse, text, arrow and brush buttons,
			// all of which have DoubleClickEnabled set.
			IsBtnDoubleClick = true;
		}
		/// <summary>
		/// Read through IsBtnDoubleClick. The flag is set only by btn_DoubleClick and cleared by
		/// ResetDrawType and the single-click handlers.
		/// </summary>
		private bool m_IsBtnDoubleClick = false;
		/// <summary>
		/// 双击按钮
		/// </summary>
		public bool IsBtnDoubleClick
		{
			get { return m_IsBtnDoubleClick; }
			private set { m_IsBtnDoubleClick = value; }
		}

		private void btnClips_MouseEnter(object sender, EventArgs e)
		{
			var handler = Events[EventEnterClips] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void btnExit_Click(object sender, EventArgs e)
		{
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			var handler = Events[EventButtonUndoClick] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Releases the designer's components container, if one exists, before the base control
		/// disposes the toolbar and its items.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The AddRange order fixes the left-to-right button order, and
		/// ApplyDpiScale iterates the same list when summing widths. ToolStripItemClicked is
		/// subscribed here.
		/// </summary>
		private void InitializeComponent()
		{
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.btnColor = new System.Windows.Forms.ToolStripButton();
			this.btnSize = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.btnRectangle = new System.Windows.Forms.ToolStripButton();
			this.btnEllipse = new System.Windows.Forms.ToolStripButton();
			this.btnText = new System.Windows.Forms.ToolStripButton();
			this.btnArrow = new System.Windows.Forms.ToolStripButton();
			this.btnBrush = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.btnUndo = new System.Windows.Forms.ToolStripButton();
			this.btnExit = new System.Windows.Forms.ToolStripButton();
			this.btnSave = new System.Windows.Forms.ToolStripButton();
			this.btnQrCode = new System.Windows.Forms.ToolStripButton();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.AutoSize = false;
			this.toolStrip.BackColor = System.Drawing.Color.DimGray;
			this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip.Font = System.Drawing.SystemFonts.MessageBoxFont;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnColor,
            this.btnSize,
            this.toolStripSeparator2,
            this.btnRectangle,
            this.btnEllipse,
            this.btnText,
            this.btnArrow,
            this.btnBrush,
            this.toolStripSeparator1,
            this.btnUndo,
            this.btnExit,
            this.btnSave,
            this.btnQrCode});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Padding = new System.Windows.Forms.Padding(6, 0, 10, 0);
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip.Size = new System.Drawing.Size(400, 32);
			this.toolStrip.TabIndex = 0;
			this.toolStrip.Text = "toolStrip1";
			this.toolStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStripItemClicked);
			this.toolStrip.MouseEnter += new System.EventHandler(this.toolStrip_MouseEnter);
			// 
			// btnColor
			// 
			this.btnColor.AutoSize = false;
			this.btnColor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this.btnColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnColor.Font = System.Drawing.SystemFonts.MessageBoxFont;
			this.btnColor.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnColor.Name = "btnColor";
			this.btnColor.Size = new System.Drawing.Size(36, 28);
			this.btnColor.Text = global::telnevel.Lang.t("ToolsColor");
			this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
			// 
			// btnSize
			// 
			this.btnSize.AutoSize = false;
			this.btnSize.BackColor = System.Drawing.SystemColors.MenuBar;
			this.btnSize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSize.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSize.Name = "btnSize";
			this.btnSize.Size = new System.Drawing.Size(28, 28);
			this.btnSize.Tag = 3F;
			this.btnSize.Text = global::telnevel.Lang.t("ToolsSize");
			this.btnSize.Click += new System.EventHandler(this.btnSize_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 32);
			// 
			// btnRectangle
			// 
			this.btnRectangle.AutoSize = false;
			this.btnRectangle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnRectangle.DoubleClickEnabled = true;
			this.btnRectangle.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnRectangle.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRectangle.Name = "btnRectangle";
			this.btnRectangle.Size = new System.Drawing.Size(28, 28);
			this.btnRectangle.Text = global::telnevel.Lang.t("ToolsRectangle");
			this.btnRectangle.Click += new System.EventHandler(this.toolStripButtonRectangular_Click);
			this.btnRectangle.DoubleClick += new System.EventHandler(this.btn_DoubleClick);
			// 
			// btnEllipse
			// 
			this.btnEllipse.AutoSize = false;
			this.btnEllipse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnEllipse.DoubleClickEnabled = true;
			this.btnEllipse.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnEllipse.Name = "btnEllipse";
			this.btnEllipse.Size = new System.Drawing.Size(28, 28);
			this.btnEllipse.Text = global::telnevel.Lang.t("ToolsEllipse");
			this.btnEllipse.Click += new System.EventHandler(this.toolStripButtonEllipse_Click);
			this.btnEllipse.DoubleClick += new System.EventHandler(this.btn_DoubleClick);
			// 
			// btnText
			// 
			this.btnText.AutoSize = false;
			this.btnText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnText.DoubleClickEnabled = true;
			this.btnText.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnText.Name = "btnText";
			this.btnText.Size = new System.Drawing.Size(28, 28);
			this.btnText.Text = global::telnevel.Lang.t("ToolsText");
			this.btnText.Click += new System.EventHandler(this.toolStripButtonText_Click);
			this.btnText.DoubleClick += new System.EventHandler(this.btn_DoubleClick);
			// 
			// btnArrow
			// 
			this.btnArrow.AutoSize = false;
			this.btnArrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnArrow.DoubleClickEnabled = true;
			this.btnArrow.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnArrow.Name = "btnArrow";
			this.btnArrow.Size = new System.Drawing.Size(28, 28);
			this.btnArrow.Text = global::telnevel.Lang.t("ToolsArrow");
			this.btnArrow.Click += new System.EventHandler(this.toolStripButtonArrow_Click);
			this.btnArrow.DoubleClick += new System.EventHandler(this.btn_DoubleClick);
			// 
			// btnBrush
			// 
			this.btnBrush.AutoSize = false;
			this.btnBrush.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnBrush.DoubleClickEnabled = true;
			this.btnBrush.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBrush.Name = "btnBrush";
			this.btnBrush.Size = new System.Drawing.Size(28, 28);
			this.btnBrush.Text = global::telnevel.Lang.t("ToolsBrush");
			this.btnBrush.Click += new System.EventHandler(this.toolStripButtonLine_Click);
			this.btnBrush.DoubleClick += new System.EventHandler(this.btn_DoubleClick);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 32);
			// 
			// btnUndo
			// 
			this.btnUndo.AutoSize = false;
			this.btnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnUndo.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnUndo.Name = "btnUndo";
			this.btnUndo.Size = new System.Drawing.Size(28, 28);
			this.btnUndo.Text = global::telnevel.Lang.t("ToolsUndo");
			this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
			// 
			// btnExit
			// 
			this.btnExit.AutoSize = false;
			this.btnExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(28, 28);
			this.btnExit.Text = global::telnevel.Lang.t("ToolsExit");
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// btnSave
			// 
			this.btnSave.AutoSize = false;
			this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(28, 28);
			this.btnSave.Text = global::telnevel.Lang.t("ToolsSave");
			// 
			// btnQrCode
			// 
			this.btnQrCode.AutoSize = false;
			this.btnQrCode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnQrCode.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnQrCode.Name = "btnQrCode";
			this.btnQrCode.Size = new System.Drawing.Size(28, 28);
			this.btnQrCode.Text = global::telnevel.Lang.t("ToolsQrCode");
			this.btnQrCode.Click += new System.EventHandler(this.toolStripButtonQrCode_Click);
			// 
			// NoteDrawTypeControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlText;
			this.Controls.Add(this.toolStrip);
			this.Name = "NoteDrawTypeControl";
			this.Padding = new System.Windows.Forms.Padding(2);
			this.Size = new System.Drawing.Size(402, 32);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
