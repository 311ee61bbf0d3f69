/*
 * Runs a borderless, topmost overlay sized to the bounding box of all screens, showing a frozen
 * screenshot under a dark veil where the user drags a selection, annotates it with rectangles,
 * ellipses, arrows, lines, brush strokes and text, and then copies, saves or shares the result.
 * Mouse and key events go to NoteManager.ActivityNote in that note's own coordinates, with
 * NoteHistory transactions opened in OnMouseDown and closed in OnMouseUp. OnPaint builds each
 * frame in _mBufferUi from App.AllScreenBitmap plus NoteManager.Paint. GetLastImage renders just
 * the selection, and the save, clipboard and local HTTP paths all consume it. The HTTP server runs
 * on its own thread and reaches the form through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QRCoder;

namespace telnevel
{
    public partial class NoteForm : Form
    {
        /// <summary>
        /// When true, OnPaint enters its mask step; it is raised together with m_MainMask while the
        /// QR dialog is up and cleared when it closes.
        /// </summary>
        private bool m_Mask;
        /// <summary>
        /// Inside the mask step, true skips the extra 192-alpha black fill, so the plain frame is
        /// shown.
        /// </summary>
        private bool m_MainMask;
        /// <summary>
        /// One QR window is reused for the whole session; any left or middle mouse press on the
        /// overlay and any HTTP request hide it.
        /// </summary>
        private readonly QrCodeForm m_QrCodeForm = new QrCodeForm();

        private DateTime _begin = DateTime.Now;
        /// <summary>
        /// Off-screen frame one pixel larger than the form on each axis. OnSizeChanged recreates
        /// it, OnPaint draws into it and then copies it to the screen.
        /// </summary>
        private Bitmap _mBufferUi;
        /// <summary>
        /// Set when the floating viewer closes with a result other than OK. OnMouseUp then ignores
        /// releases, and OnMouseDoubleClick closes the form.
        /// </summary>
        private bool _mExit;
        private Rectangle _mNowFixRectangle = Rectangle.Empty;
        /// <summary>
        /// Advances modulo 16 each time PaintNoteBorder draws the selection border.
        /// </summary>
        private int dash_offset;

        /// <summary>
        /// Null whenever no server is running; StartHttpServer and StopHttpServer test it to stay
        /// idempotent.
        /// </summary>
        private NoteHttpServer httpServer;
        private Thread httpThread;
        /// <summary>
        /// Configured in the constructor to align right and center vertically, so the rotation
        /// angle text hugs the right edge of App.AngleRect.
        /// </summary>
        private StringFormat m_AngleTextFormat = new StringFormat();
        /// <summary>
        /// Screen pixel under the pointer at the last press. The color-copy menu items show and
        /// copy this value.
        /// </summary>
        private Color MouseDownColor = Color.Black;
        /// <summary>
        /// Client position of the last press. Paste centers copied notes on it.
        /// </summary>
        private Point MouseDownPosition = Point.Empty;

        /// <summary>
        /// Note found under the pointer during the last hover test. SetCursors compares it with the
        /// selection to choose the move cursor.
        /// </summary>
        private NoteObject m_LastHoverNote = NoteObject.Empty;
        /// <summary>
        /// Records whether a full repaint has been done since the overlay left the empty-selection
        /// state, so OnMouseMove forces only one.
        /// </summary>
        private bool m_SelectionInit;
        private Bitmap ZoomBitmap = new Bitmap(80, 80);

        /// <summary>
        /// InitializeComponent runs first so the controls exist. The window is then made
        /// borderless, topmost and kept off the taskbar, the paint buffer is created, and Init
        /// loads the screenshot and settings. The change handlers are attached after Init, so the
        /// color and width Init loads into ToolType do not edit any note.
        /// </summary>
        public NoteForm()
        {
            InitializeComponent();
            // Replaces the designer font with the system message-box font. The angle label and
            // debug string in OnPaint draw with this Font.
            Font = SystemFonts.MessageBoxFont;
            // Other code reaches the overlay through App.MainForm; SetCursors passes it in for the
            // brush cursor scale.
            App.MainForm = this;
            // With UserPaint and AllPaintingInWmPaint, all drawing goes through OnPaint. Together
            // with the empty OnPaintBackground, this keeps the window from being erased before the
            // buffer is drawn.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            ToolType.Visible = false;
            InputTextBox.Visible = false;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            // This first buffer matches only the designer size. Init changes Size, which raises
            // OnSizeChanged, and that method disposes this buffer and makes one for the full
            // screen area.
            _mBufferUi = new Bitmap(Width + 1, Height + 1);
            Init();
            ToolType.SelectedSizeChanged += ToolType_SelectedSizeChanged;
            ToolType.SelectedColorChanged += ToolType_SelectedColorChanged;
            // A static event: the form repaints the old and new note areas whenever the active
            // note changes.
            NoteManager.ActivityNoteChanged += NoteManager_ActivityNoteChanged;
            noteColorChoice.LostFocus += noteColorChoice_LostFocus;
            noteSizeChoice.LostFocus += noteSizeChoice_LostFocus;
            ToolType.GotFocus += ToolType_GotFocus;
            m_AngleTextFormat.Alignment = StringAlignment.Far;
            m_AngleTextFormat.LineAlignment = StringAlignment.Center;
        }
        /// <summary>
        /// The pop-up size list closes as soon as it loses focus, so clicking anywhere else
        /// dismisses it.
        /// </summary>
        private void noteSizeChoice_LostFocus(object sender, System.EventArgs e)
        {
            noteSizeChoice.Visible = false;
        }
        void ToolType_GotFocus(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Same focus rule as the size list: the color list hides once focus moves away.
        /// </summary>
        private void noteColorChoice_LostFocus(object sender, System.EventArgs e)
        {
            noteColorChoice.Visible = false;
        }

        /// <summary>
        /// When a real annotation becomes active, its pen width and color are copied into the
        /// toolbar so later edits start from its style; the selection has no style to show. Both
        /// old and new areas are invalidated so the grips disappear from one note and appear on the
        /// other.
        /// </summary>
        private void NoteManager_ActivityNoteChanged(NoteObject newNote, NoteObject oldNote)
        {
            if (newNote != NoteManager.Selection)
            {
                ToolType.SelectedPenWidth = newNote.PenWidth;
                ToolType.SelectedColor = newNote.Color;
            }
            InvalidateNoteBounds(newNote);
            InvalidateNoteBounds(oldNote);
        }
        private void InvalidateNoteBounds(NoteObject note)
        {
            // 因为常规手柄绘制是在客户区外侧, 所以重绘会适当扩大.
            // UI固定约 10 物理像素, 跟随标注改变后会同步反算回逻辑坐标.
            int gripPadding = ScaleUiPixel(10, note.Center);
            // Worked case: if ScaleUiPixel gives 15 on a 150% screen, a note at (100,100,50,40)
            // repaints (85,85,80,70), so grips drawn outside the bounds are covered.
            this.Invalidate(new Rectangle(note.Bounds.X - gripPadding, note.Bounds.Y - gripPadding, note.Bounds.Width + gripPadding * 2, note.Bounds.Height + gripPadding * 2));
        }
        /// <summary>
        /// The factor comes from the monitor under the given client point, so on mixed-DPI layouts
        /// each note's handles match the monitor it sits on.
        /// </summary>
        private float GetUiScalingFactor(Point clientPoint)
        {
            return ScreenExtensions.GetScalingFactor(this, clientPoint);
        }
        /// <summary>
        /// Converts a size in UI pixels into physical pixels for the monitor under clientPoint.
        /// </summary>
        private int ScaleUiPixel(int value, Point clientPoint)
        {
            return ScreenExtensions.ScalePixel(value, GetUiScalingFactor(clientPoint));
        }
        /// <summary>
        /// Recolors the active annotation only when no drawing tool is armed. With a tool armed,
        /// the color applies only to the next note OnMouseDown creates. An open text box is
        /// recolored too, so the text being typed matches.
        /// </summary>
        private void ToolType_SelectedColorChanged(object sender, EventArgs e)
        {
            if (NoteManager.ActivityNote != NoteManager.Selection && ToolType.DrawType == DrawType.None)
            {
                NoteManager.ActivityNote.Color = ToolType.SelectedColor;
                if (NoteManager.ActivityNote is NoteText && InputTextBox.Visible)
                {
                    InputTextBox.ForeColor = ToolType.SelectedColor;
                }
                Invalidate();
            }

        }

        /// <summary>
        /// Same rule for pen width. For text, the box takes the note's Font after the new width is
        /// stored, so the box matches the note's text size.
        /// </summary>
        private void ToolType_SelectedSizeChanged(object sender, EventArgs e)
        {
            if (NoteManager.ActivityNote != NoteManager.Selection && ToolType.DrawType == DrawType.None)
            {
                NoteManager.ActivityNote.PenWidth = ToolType.SelectedPenWidth;
                if (NoteManager.ActivityNote is NoteText && InputTextBox.Visible)
                {
                    InputTextBox.Font = (NoteManager.ActivityNote as NoteText).Font;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Takes a fresh whole-screen capture, restores the remembered selection, loads the toolbar
        /// color and width, and stretches the form over all screens. Errors in that block are only
        /// written to the console, and the panel and label updates below still run. The timer menu
        /// calls Init again to capture after its delay.
        /// </summary>
        public void Init()
        {
            try
            {
                App.GetAllScreenBitmap(true);

                if (AppSetting.RemenberRegionEnable)
                {
                    // Missing keys default to zero, which gives an empty rectangle.
                    // GetVisibleSelectionBounds turns that into Rectangle.Empty, meaning no
                    // selection.
                    var r = new Rectangle(IniFile.ReadIntValue("Selection", "X", 0),
                        IniFile.ReadIntValue("Selection", "Y", 0), IniFile.ReadIntValue("Selection", "Width", 0),
                        IniFile.ReadIntValue("Selection", "Height", 0));
                    // The saved rectangle may refer to a monitor layout that no longer exists, so
                    // it is pulled back onto a visible screen before use.
                    NoteManager.Selection.Bounds = GetVisibleSelectionBounds(r);
                }

                // The third argument is the fallback, so the designer's color and width stay when
                // the ini file has no value.
                ToolType.SelectedColor = IniFile.ReadColorValue("UserSetting", "SelectedColor", ToolType.SelectedColor);
                ToolType.SelectedPenWidth = IniFile.ReadFloatValue("UserSetting", "SelectedPenWidth",
                    ToolType.SelectedPenWidth);
                lbDebug.Text = App.AllScreenBound.ToString();
                // From here on, client coordinates are relative to the top-left of
                // App.AllScreenBound, and every screen rectangle below is shifted into that space.
                Size = App.AllScreenBound.Size;
                Location = App.AllScreenBound.Location;
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            // With no remembered region, the info panel stays hidden and the toolbar waits for the
            // first selection.
            if (NoteManager.Selection.Bounds.Size.IsEmpty)
            {
                plInfo.Visible = false;
            }
            else
            {
                plInfo.Visible = true;
                ShowToolType();
            }
            // Label reads the localized region prefix followed by width and height, for example
            // "640 x 480"; an empty selection shows "0 x 0".
            this.lbSize.Text = String.Format("{0}{1} x {2}", Lang.t("TipsRegion"), NoteManager.Selection.Bounds.Width, NoteManager.Selection.Bounds.Height);
            PositionInfoPanel();
            lbSize.Update();
        }

        /// <summary>
        /// Fits a saved rectangle into form-relative space. It first shrinks the rectangle to the
        /// bounding box of all screens and slides it inside. Because that box can include gaps
        /// between monitors, it then checks that the rectangle touches a real monitor, and if not,
        /// clamps it onto the nearest one. Example: box 3840x1080 and saved (4000,100,800,600)
        /// gives width 800 and x = max(0, min(4000, 3040)) = 3040, so (3040,100,800,600) lands on
        /// the right monitor.
        /// </summary>
        private Rectangle GetVisibleSelectionBounds(Rectangle bounds)
        {
            var screenBounds = new Rectangle(Point.Empty, App.AllScreenBound.Size);
            // Non-positive sizes, or an empty screen box, return Rectangle.Empty, which the rest
            // of the form treats as no selection.
            if (bounds.Width <= 0 || bounds.Height <= 0 || screenBounds.Width <= 0 || screenBounds.Height <= 0)
            {
                return Rectangle.Empty;
            }
            int width = Math.Min(bounds.Width, screenBounds.Width);
            int height = Math.Min(bounds.Height, screenBounds.Height);
            int x = Math.Max(screenBounds.Left, Math.Min(bounds.X, screenBounds.Right - width));
            int y = Math.Max(screenBounds.Top, Math.Min(bounds.Y, screenBounds.Bottom - height));
            var restored = new Rectangle(x, y, width, height);
            // Screen.Bounds are virtual-desktop coordinates; offsetting by the box origin puts
            // them in the same space as restored before the intersection test.
            foreach (Screen screen in Screen.AllScreens)
            {
                Rectangle child = screen.Bounds;
                child.Offset(-App.AllScreenBound.X, -App.AllScreenBound.Y);
                if (child.IntersectsWith(restored))
                {
                    return restored;
                }
            }
            // No monitor was touched, so the rectangle lies in a gap. Example: a 1920x1080 screen
            // with a 1280x720 screen to its right gives a 3200x1080 box. The rectangle
            // (2500,800,300,200) misses both screens, and clamping to the right screen moves y to
            // max(0, min(800, 720-200)) = 520.
            Rectangle absolute = restored;
            absolute.Offset(App.AllScreenBound.Location);
            var nearest = Screen.FromRectangle(absolute).Bounds;
            nearest.Offset(-App.AllScreenBound.X, -App.AllScreenBound.Y);
            width = Math.Min(restored.Width, nearest.Width);
            height = Math.Min(restored.Height, nearest.Height);
            x = Math.Max(nearest.Left, Math.Min(restored.X, nearest.Right - width));
            y = Math.Max(nearest.Top, Math.Min(restored.Y, nearest.Bottom - height));
            return new Rectangle(x, y, width, height);
        }
        /// <summary>
        /// Places the toolbar below the selection, aligned to its right edge. If there is no room
        /// below, it goes above. If neither fits, it sits just inside the selection's bottom edge,
        /// moved left by the margin. A final clamp keeps it on the monitor that holds the
        /// selection's top-left corner.
        /// </summary>
        private void ShowToolType()
        {
            var nowRect = NoteManager.Selection.Bounds;
            var currentScreen = Screen.FromPoint(PointToScreen(nowRect.Location));
            var visibleBounds = currentScreen.Bounds;
            // Monitor bounds are in screen coordinates; subtracting the form location brings them
            // into the client space the selection uses.
            visibleBounds.Offset(-Location.X, -Location.Y);
            float dpiScale = ScreenExtensions.GetScalingFactor(currentScreen);
            // Scaling is applied before Width and Height are read below, so placement uses the
            // toolbar's size on this monitor.
            ToolType.ApplyDpiScale(dpiScale);
            // The gap is 20 logical pixels: 20 at 100%, 30 at 150%.
            int toolMargin = Convert.ToInt32(20f * dpiScale);
            int nowX = nowRect.Right - ToolType.Width;
            int nowY;
            // Example at 100% on a 1080-high screen: a selection with bottom 1000 and a 31-high
            // toolbar needs 1000+31+20 = 1051 ≤ 1080, so the toolbar goes at y 1020.
            if (nowRect.Bottom + ToolType.Height + toolMargin <= visibleBounds.Bottom)
            {
                nowY = nowRect.Bottom + toolMargin;
            }
            else if (nowRect.Y - ToolType.Height - toolMargin >= visibleBounds.Top)
            {
                nowY = nowRect.Y - ToolType.Height - toolMargin;
            }
            else
            {
                // Used when the selection nearly fills the screen height; the bar then covers the
                // selection's lower right corner instead of leaving the screen.
                nowY = nowRect.Bottom - ToolType.Height;
                nowX -= toolMargin;
            }
            // The clamp also applies in the first two cases, for example when the selection's
            // right edge is closer to the screen's left edge than the toolbar width.
            nowX = Math.Max(visibleBounds.Left, Math.Min(nowX, visibleBounds.Right - ToolType.Width));
            nowY = Math.Max(visibleBounds.Top, Math.Min(nowY, visibleBounds.Bottom - ToolType.Height));
            ToolType.Location = new Point(nowX, nowY);
            ToolType.Visible = true;
        }
        /// <summary>
        /// Places the info panel just above the selection's top-left corner, moves it below the
        /// selection when it would leave the top of the monitor, then clamps it to that monitor. An
        /// empty selection leaves the panel where it is.
        /// </summary>
        private void PositionInfoPanel()
        {
            var selection = NoteManager.Selection.Bounds;
            if (selection.IsEmpty)
            {
                return;
            }
            var currentScreen = Screen.FromPoint(PointToScreen(selection.Location));
            var visibleBounds = currentScreen.Bounds;
            visibleBounds.Offset(-Location.X, -Location.Y);
            // Gap of 8 logical pixels, for example 12 at 150%.
            int infoMargin = Convert.ToInt32(8f * ScreenExtensions.GetScalingFactor(currentScreen));
            int infoX = selection.Left;
            int infoY = selection.Top - plInfo.Height - infoMargin;
            if (infoY < visibleBounds.Top)
            {
                infoY = selection.Bottom + infoMargin;
            }
            infoX = Math.Max(visibleBounds.Left, Math.Min(infoX, visibleBounds.Right - plInfo.Width));
            infoY = Math.Max(visibleBounds.Top, Math.Min(infoY, visibleBounds.Bottom - plInfo.Height));
            plInfo.Location = new Point(infoX, infoY);
        }

        /// <summary>
        /// Returns a new bitmap of the selection with the annotations drawn in; the caller owns and
        /// disposes it. HTTP handlers call it from the server thread, so it re-enters itself
        /// through Invoke to run on the UI thread that owns NoteManager. Example: selection
        /// (100,50,400,300) gives a 400x300 bitmap, and form point (100,50) maps to (0,0).
        /// </summary>
        private Bitmap GetLastImage()
        {
            if (InvokeRequired)
            {
                return (Bitmap)Invoke(new Func<Bitmap>(GetLastImage));
            }
            // A zero width or height makes the Bitmap constructor throw, which is why several
            // callers check Selection.IsEmpty first.
            var bmp = new Bitmap(NoteManager.Selection.Width, NoteManager.Selection.Height);
            using (var g = Graphics.FromImage(bmp))
            {
                // Shifts form coordinates so NoteManager.Paint, which draws in form space, lands
                // inside the smaller bitmap.
                g.TranslateTransform(-NoteManager.Selection.X, -NoteManager.Selection.Y);
                NoteManager.Paint(g);
            }
            // Stamped as ASCII EXIF properties through NewStringProperty. Mono's libgdiplus stamps
            // none on a bitmap made in memory, and the image goes out without them there.
            try
            {
                // The colon-separated date pattern is the layout EXIF uses for this date tag.
                bmp.SetPropertyItem(NewStringProperty((int)ExifIds.DateTimeOriginal, DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss")));
                bmp.SetPropertyItem(NewStringProperty((int)ExifIds.Software, "www.telnevel.example"));
            }
            catch (NotSupportedException)
            {
            }
            return bmp;
        }

        /// <summary>
        /// Presets the color list to the toolbar color, shows it, then positions it over the color
        /// button. The cursor is reset because it may still be a drawing-tool cursor.
        /// </summary>
        private void ShowToolStyleColor()
        {
            noteColorChoice.SetSelectColor(ToolType.SelectedColor);
            noteColorChoice.Show();
            noteColorChoice.Location = GetChoiceLocation(noteColorChoice, ToolType.ColorBounds, false);
            Cursor = App.CursorDefault;
        }
        /// <summary>
        /// Same as the color list but for pen widths, aligned to the right edge of the size button.
        /// </summary>
        private void ShowToolStyleSize()
        {
            noteSizeChoice.SetSelectPenWidth(ToolType.SelectedPenWidth);
            noteSizeChoice.Show();
            noteSizeChoice.Location = GetChoiceLocation(noteSizeChoice, ToolType.SizeBounds, true);
            Cursor = App.CursorDefault;
        }
        /// <summary>
        /// Computes where a choice list opens: left- or right-aligned to the button, and four item
        /// heights above its top so the list rises over the button. It is then clamped to the
        /// button's monitor. Example: button (300,500,24,24), ItemHeight 30, list 57x180,
        /// right-aligned: x = 324-57 = 267, y = 500-120 = 380.
        /// </summary>
        private Point GetChoiceLocation(NoteChoice choice, Rectangle anchor, bool alignRight)
        {
            var currentScreen = Screen.FromPoint(PointToScreen(anchor.Location));
            var visibleBounds = currentScreen.Bounds;
            visibleBounds.Offset(-Location.X, -Location.Y);
            int x = alignRight ? anchor.Right - choice.Width : anchor.Left;
            int y = anchor.Top - choice.ItemHeight * 4;
            x = Math.Max(visibleBounds.Left, Math.Min(x, visibleBounds.Right - choice.Width));
            y = Math.Max(visibleBounds.Top, Math.Min(y, visibleBounds.Bottom - choice.Height));
            return new Point(x, y);
        }

        private void ActivityTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Draws editing decorations for one note, and none while a drawing tool is armed or when
        /// the note's size is empty. Text notes get a rotated black-and-white dashed frame. The
        /// selection gets a translucent shadow and white edges, solid while a button is held and
        /// otherwise broken where grips sit. Grips are drawn as a thick white stroke under a thin
        /// black one. Passing tips as true suppresses the selection-only parts.
        /// </summary>
        private void PaintNoteBorder(Graphics g, NoteObject note, bool tips)
        {
            if (ToolType.DrawType != DrawType.None)
            {
                return;
            }

            if (!note.Bounds.Size.IsEmpty)
            {
                if (note.ShowActivityBorder)
                {
                    // All sizes are in UI pixels scaled for the note's monitor, so borders look
                    // the same thickness on every display.
                    float uiScale = GetUiScalingFactor(note.Center);
                    int penWidth = ScreenExtensions.ScalePixel(1, uiScale);
                    int gripLength = ScreenExtensions.ScalePixel(5, uiScale);
                    int dashLength = ScreenExtensions.ScalePixel(5, uiScale);

                    if (note is NoteText)
                    {
                        // Saving and restoring the graphics state keeps the text rotation from
                        // applying to the drawing that follows.
                        var stateNoteTextBorder = g.Save();
                        Matrix newMatrix = new Matrix();
                        newMatrix.RotateAt(note.Rotation, note.Center);
                        // Assigning Transform replaces any transform g already had, so the frame
                        // is drawn in plain form space rotated about the note center.
                        g.Transform = newMatrix;

                        Rectangle rc = note.RectangleToScreen(new Rectangle(0, 0, note.Width, note.Height));


                        using (Pen penWhite = new Pen(Color.White, penWidth))
                        {
                            penWhite.DashStyle = DashStyle.Custom;
                            // Both pens share the same dash pattern but are offset by one dash
                            // length, so black dashes fill the white gaps and the frame is visible
                            // on any background.
                            penWhite.DashPattern = new float[] { dashLength, dashLength };
                            penWhite.DashOffset = 0;
                            // Example: rc (10,10,100,50) with a 1-pixel pen draws (9,9,101,51),
                            // one pixel outside on the left and top and ending on rc's right and
                            // bottom edges.
                            g.DrawRectangle(penWhite, rc.X - penWidth, rc.Y - penWidth, rc.Width + penWidth, rc.Height + penWidth);
                        }

                        using (Pen penBlack = new Pen(Color.Black, penWidth))
                        {
                            penBlack.DashStyle = DashStyle.Custom;
                            penBlack.DashPattern = new float[] { dashLength, dashLength };
                            penBlack.DashOffset = -dashLength;

                            g.DrawRectangle(penBlack, rc.X - penWidth, rc.Y - penWidth, rc.Width + penWidth, rc.Height + penWidth);

                        }

                        g.Restore(stateNoteTextBorder);
                    }

                    if (note is NoteSelection && !tips)
                    {
                        Rectangle rc = note.RectangleToScreen(new Rectangle(0, 0, note.Width, note.Height));

                        using (Pen penShadow = new Pen(Color.FromArgb(128, Color.Black), penWidth))
                        {
                            // While a button is held (dragging), a plain full shadow rectangle is
                            // drawn. Otherwise the edges are split into segments that stop
                            // gripLength short of each corner and midpoint. Example: width 200 and
                            // grip 5 give top segments from x+5 to x+95 and from x+105 to x+195.
                            if (MouseButtons != MouseButtons.None)
                            {
                                g.DrawRectangle(penShadow, rc.X - penWidth, rc.Y - penWidth, rc.Width + penWidth * 2, rc.Height + penWidth * 2);
                            }
                            else
                            {
                                // right
                                g.DrawLine(penShadow, rc.Right + penWidth, rc.Y + gripLength, rc.Right + penWidth, rc.Y + rc.Height / 2 - gripLength);
                                g.DrawLine(penShadow, rc.Right + penWidth, rc.Y + rc.Height / 2 + gripLength, rc.Right + penWidth, rc.Bottom - gripLength);
                                // top and bottom
                                g.DrawLine(penShadow, rc.X + gripLength, rc.Y - penWidth, rc.X + rc.Width / 2 - gripLength, rc.Y - penWidth);
                                g.DrawLine(penShadow, rc.X + rc.Width / 2 + gripLength, rc.Y - penWidth, rc.Right - gripLength, rc.Y - penWidth);
                                g.DrawLine(penShadow, rc.X + gripLength, rc.Bottom + penWidth, rc.X + rc.Width / 2 - gripLength, rc.Bottom + penWidth);
                                g.DrawLine(penShadow, rc.X + rc.Width / 2 + gripLength, rc.Bottom + penWidth, rc.Right - gripLength, rc.Bottom + penWidth);
                                // left
                                g.DrawLine(penShadow, rc.X - penWidth, rc.Y + gripLength, rc.X - penWidth, rc.Y + rc.Height / 2 - gripLength);
                                g.DrawLine(penShadow, rc.X - penWidth, rc.Y + rc.Height / 2 + gripLength, rc.X - penWidth, rc.Bottom - gripLength);
                            }
                        }
                        // Cycles through 0..15 once per selection border drawn.
                        dash_offset = (dash_offset + 1) % 16;
                    }

                    // Wide white under narrow black gives outlined handles that show on both light
                    // and dark screenshots.
                    using (Pen penGripWhite = new Pen(Color.White, ScreenExtensions.ScalePixel(3, uiScale)))
                    {
                        using (Pen penGripBlack = new Pen(Color.Black, penWidth))
                        {
                            // Selection grips are drawn only when idle and not in tips mode, and
                            // only the eight edge and corner handles; Begin, End, In and Rotate
                            // paths are skipped.
                            if (note == NoteManager.Selection && !tips && MouseButtons == MouseButtons.None)
                            {
                                g.SmoothingMode = SmoothingMode.HighSpeed;
                                foreach (var gripPath in note.CalcGripPath(false))
                                {
                                    switch (gripPath.Key)
                                    {
                                        case NoteGrip.Top:
                                        case NoteGrip.Bottom:
                                        case NoteGrip.Left:
                                        case NoteGrip.TopLeft:
                                        case NoteGrip.BottomLeft:
                                        case NoteGrip.Right:
                                        case NoteGrip.TopRight:
                                        case NoteGrip.BottomRight:
                                            g.DrawPath(penGripWhite, gripPath.Value);
                                            g.DrawPath(penGripBlack, gripPath.Value);
                                            break;
                                        case NoteGrip.Begin:
                                        case NoteGrip.End:
                                        case NoteGrip.In:
                                        case NoteGrip.Rotate:
                                            break;
                                    }
                                }
                            }
                            else if (note != NoteManager.Selection)
                            {
                                if (InputTextBox.Visible && note is NoteText)
                                {
                                    // 文字的时候, 这里屏幕闪烁
                                }
                                else
                                {
                                    foreach (var gripPath in note.CalcGripPath())
                                    {
                                        if (gripPath.Key != NoteGrip.Rotate && MouseButtons == MouseButtons.None)
                                        {
                                            if (!((note is NoteArrow || note is NoteLine) &&
                                                gripPath.Key == NoteGrip.In))
                                            {
                                                try
                                                {
                                                    // If DrawPath throws for a path, that frame skips
                                                    // the handle and a full repaint is requested
                                                    // instead.
                                                    g.DrawPath(penGripWhite, gripPath.Value);
                                                    g.DrawPath(penGripBlack, gripPath.Value);
                                                }
                                                catch
                                                {
                                                    Invalidate();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Drawn after the shadow and grips so the white edges sit on top, one pen
                    // width inside the shadow lines.
                    if (note is NoteSelection && !tips)
                    {
                        Rectangle noteRect = note.RectangleToScreen(new Rectangle(0, 0, note.Width, note.Height));
                        using (Pen penWhite = new Pen(Color.White, penWidth))
                        {
                            if (MouseButtons != MouseButtons.None)
                            {
                                g.DrawRectangle(penWhite, noteRect.X, noteRect.Y, noteRect.Width, noteRect.Height);
                            }
                            else
                            {
                                // right
                                g.DrawLine(penWhite, noteRect.Right, noteRect.Y + gripLength, noteRect.Right, noteRect.Y + noteRect.Height / 2 - gripLength);
                                g.DrawLine(penWhite, noteRect.Right, noteRect.Y + noteRect.Height / 2 + gripLength, noteRect.Right, noteRect.Bottom - gripLength);
                                // top and bottom
                                g.DrawLine(penWhite, noteRect.X + gripLength, noteRect.Y, noteRect.X + noteRect.Width / 2 - gripLength, noteRect.Y);
                                g.DrawLine(penWhite, noteRect.X + noteRect.Width / 2 + gripLength, noteRect.Y, noteRect.Right - gripLength, noteRect.Y);
                                g.DrawLine(penWhite, noteRect.X + gripLength, noteRect.Bottom, noteRect.X + noteRect.Width / 2 - gripLength, noteRect.Bottom);
                                g.DrawLine(penWhite, noteRect.X + noteRect.Width / 2 + gripLength, noteRect.Bottom, noteRect.Right - gripLength, noteRect.Bottom);
                                // left
                                g.DrawLine(penWhite, noteRect.X, noteRect.Y + gripLength, noteRect.X, noteRect.Y + noteRect.Height / 2 - gripLength);
                                g.DrawLine(penWhite, noteRect.X, noteRect.Y + noteRect.Height / 2 + gripLength, noteRect.X, noteRect.Bottom - gripLength);
                            }
                        }
                    }
                }
            }
        }
    }

    #region Form Events

    partial class NoteForm
    {
        /// <summary>
        /// Application.Exit raises FormClosing for open forms, so the region is still remembered
        /// and the server stopped.
        /// </summary>
        private void ToolType_ButtonExitClick(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void ToolType_ButtonRectClick(object sender, EventArgs e)
        {
        }

        private void ToolType_ButtonArrowClick(object sender, EventArgs e)
        {
        }

        private void ToolType_ButtonEllipseClick(object sender, EventArgs e)
        {
        }

        private void ToolType_ButtonLineClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Subscribes to selection size changes, starts the share server, and applies the
        /// screen-area size again. The tick count records when the overlay became ready.
        /// </summary>
        private void NoteForm_Load(object sender, EventArgs e)
        {
            NoteManager.Selection.SizeChanged += Selection_SizeChanged;
            StartHttpServer();

            Size = App.AllScreenBound.Size;
            Location = App.AllScreenBound.Location;
            // Puts form and screen bounds into the title. The window has no border to show it, and
            // OnMouseMove clears the title on the first move.
            Text = Bounds.ToString() + "\r\n" + App.AllScreenBound.ToString();
            App.ReadyTickCount = Environment.TickCount;
        }

        /// <summary>
        /// Starts at most one server. If construction throws, for example because the port is
        /// unavailable, the fields are reset, the QR button is disabled and blanked, and false is
        /// returned.
        /// </summary>
        private bool StartHttpServer()
        {
            if (httpServer != null)
            {
                return true;
            }

            try
            {
                httpServer = new NoteHttpServer(App.ListenPort);
                // The handler is attached before the thread starts, so no request can arrive
                // without one.
                httpServer.HandleRequest += httpServer_HandleRequest;
                // A background thread does not keep the process alive once the UI exits.
                httpThread = new Thread(httpServer.listen) { IsBackground = true };
                httpThread.Start();
            }
            catch
            {
                httpServer = null;
                httpThread = null;
                ToolType.btnQrCode.Enabled = false;
                ToolType.btnQrCode.Text = "";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Safe to call twice. The listening thread is not joined; only the references are dropped
        /// after close.
        /// </summary>
        private void StopHttpServer()
        {
            if (httpServer == null)
            {
                return;
            }

            httpServer.close();
            httpServer = null;
            httpThread = null;
        }


        /// <summary>
        /// Runs on the server thread for each request. Any request first hides the QR window
        /// through Invoke. Paths that match App's PNG URL get the current composition, the file URL
        /// streams App.filename, and the HTML URL returns a page that wraps either the image or a
        /// download link. Any other path gets no response from this method.
        /// </summary>
        private void httpServer_HandleRequest(NoteHttpServer server, HttpProcessor processor)
        {
            if (m_QrCodeForm.Visible)
            {
                Invoke(new MethodInvoker(() => m_QrCodeForm.Hide()));
            }
            // The length check skips very short paths such as "/" before the URL comparison.
            if (processor.http_url.Length >= 8 && IsRequestFor(App.get_png_url(), processor.http_url))
            {

                byte[] png_buffer;
                using (EncoderParameters ep = new EncoderParameters(1))
                {
                    using (EncoderParameter ep1 = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L))
                    {
                        // GetLastImage switches to the UI thread by itself; the bitmap is disposed
                        // right after encoding.
                        using (Bitmap image = GetLastImage())
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                ep.Param[0] = ep1;
                                image.Save(ms, GetCodecInfo("image/png"), ep);
                                png_buffer = ms.ToArray();
                            }
                        }
                    }
                }
                processor.outputHeaders.Add("Content-Type", "image/png");
                // Headers are added before WriteHeaders sends the status line; the body follows,
                // sized exactly by Content-Length.
                processor.outputHeaders.Add("Content-Length", (long)png_buffer.Length);
                processor.WriteHeaders((int)HttpStatusCode.OK);
                processor.outputStream.Write(png_buffer, 0, png_buffer.Length);

            }
            else if (processor.http_url.Length >= 8 && IsRequestFor(App.get_file_url(), processor.http_url))
            {
                processor.outputHeaders.Add("Content-Type", MimeType.MIMEAssistant.GetMIMEType(App.filename));
                // The file is sent in 8 KB chunks instead of being loaded whole, and
                // Content-Length comes from the file's length.
                using (FileStream fs = File.OpenRead(App.filename))
                {
                    processor.outputHeaders.Add("Content-Length", fs.Length);
                    processor.WriteHeaders((int)HttpStatusCode.OK);
                    var buf = new byte[1024 * 8];
                    int sz;
                    while ((sz = fs.Read(buf, 0, buf.Length)) > 0)
                    {
                        processor.outputStream.Write(buf, 0, sz);
                    }
                }
            }
            else if (processor.http_url.Length >= 8 && IsRequestFor(App.get_html_url(), processor.http_url))
            {
                string meta = "<meta name=\"viewport\" content=\"width=device-width,target-densitydpi=high-dpi,initial-scale=0.5, minimum-scale=0.5, maximum-scale=4.0, user-scalable=yes\"/>";
                byte[] html;
                // App.is_file is set by the last show_qr_code call and decides whether the page
                // offers the transferred file or shows the screenshot.
                if (App.is_file)
                {
                    html = Encoding.UTF8.GetBytes("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><meta name=\"viewport\" content=\"width=device-width,target-densitydpi=high-dpi,initial-scale=1.0, minimum-scale=1.0, maximum-scale=4.0, user-scalable=yes\"/><title>" + Lang.t("Kaka") + "</title></head><body style=\"margin:0 0 0 0; background-color:#222; text-align: center;\"><div id='top_div'></div><br/><br/><a id=\"note_file\" style=\"font-size:48px; background-color: rgb(59, 179, 224);background-image: -webkit-gradient(linear, 0% 100%, 0% 0%, from(rgb(44, 160, 202)), to(rgb(62, 184, 229)));border-bottom-left-radius: 5px;border-bottom-right-radius: 5px;border-top-left-radius: 5px;border-top-right-radius: 5px;color: rgb(255, 255, 255);cursor: auto;display: inline;font-family: 'Open Sans', sans-serif;font-size: 12px;font-weight: normal;height: auto;padding-bottom: 10px;padding-left: 20px;padding-right: 50px;padding-top: 10px;position: relative;text-align: center;text-decoration: none;\" href=\"" + App.get_file_url() + "\">" + Lang.t("DownloadFile") + " " + Path.GetFileName(App.filename) + "</a></body></html>");
                    processor.outputHeaders.Add("Content-Type", "text/html");
                    processor.outputHeaders.Add("Content-Length", (long)html.Length);
                    processor.WriteHeaders((int)HttpStatusCode.OK);
                    processor.outputStream.Write(html, 0, html.Length);
                }
                else
                {
                    html = Encoding.UTF8.GetBytes("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + meta + "<title>" + Lang.t("Kaka") + "</title></head><body style=\"margin:0 0 0 0; background-color:#222; text-align: center;\"><div id='top_div'></div><img id=\"note_image\" src=\"" + App.get_png_url() + "\"></img></body></html>");
                    processor.outputHeaders.Add("Content-Type", "text/html");
                    processor.outputHeaders.Add("Content-Length", (long)html.Length);
                    processor.WriteHeaders((int)HttpStatusCode.OK);
                    processor.outputStream.Write(html, 0, html.Length);
                }
            }
        }

        private static bool IsRequestFor(string url, string requestUrl)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(requestUrl) || requestUrl[0] != '/')
            {
                return false;
            }
            if (!url.EndsWith(requestUrl, StringComparison.Ordinal))
            {
                return false;
            }
            string prefix = url.Substring(0, url.Length - requestUrl.Length);
            int start = prefix.IndexOf("://", StringComparison.Ordinal);
            start = start < 0 ? 0 : start + 3;
            return prefix.IndexOf('/', start) < 0;
        }

        /// <summary>
        /// Hides the info panel when the selection collapses; OnMouseUp shows it again once a
        /// selection exists. The size label and panel position follow every change.
        /// </summary>
        private void Selection_SizeChanged(object sender, EventArgs e)
        {
            if (NoteManager.Selection.Bounds.Size.IsEmpty)
            {
                plInfo.Visible = false;
            }
            lbSize.Text = String.Format("{0}{1} x {2}", Lang.t("TipsRegion"), NoteManager.Selection.Bounds.Width, NoteManager.Selection.Bounds.Height);
            PositionInfoPanel();
            lbSize.Update();
        }

        /// <summary>
        /// HttpListener variant of the same routes: a path ending in the PNG name returns the
        /// composition, one ending in the page name returns an HTML page that loads the PNG
        /// relatively, and anything else gets a redirect. It returns the status code it set.
        /// </summary>
        public int SendResponse(HttpListenerContext ctx)
        {
            if (m_QrCodeForm.Visible)
            {
                Invoke(new MethodInvoker(() => m_QrCodeForm.Hide()));
            }
            byte[] buffer;
            HttpListenerRequest req = ctx.Request;
            // Matching uses only the end of AbsolutePath, so the same file name under any
            // directory is served.
            if (req.Url.AbsolutePath.EndsWith("/telnevel.png"))
            {
                EncoderParameters ep = new EncoderParameters(1);
                EncoderParameter ep1 = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                ep.Param[0] = ep1;
                MemoryStream ms = new MemoryStream();
                ctx.Response.StatusCode = (int)HttpStatusCode.OK;
                using (Bitmap image = GetLastImage()) image.Save(ms, GetCodecInfo("image/png"), ep);
                ep.Dispose();
                buffer = ms.ToArray();
                ms.Close();
                ctx.Response.Headers.Add("Content-Type: image/png");
            }
            else if (req.Url.AbsolutePath.EndsWith("/telnevel.com"))
            {
                string meta = "<meta name=\"viewport\" content=\"width=device-width,target-densitydpi=high-dpi,initial-scale=0.5, minimum-scale=0.5, maximum-scale=4.0, user-scalable=yes\"/>";
                ctx.Response.StatusCode = (int)HttpStatusCode.OK;
                ctx.Response.Headers.Add("Content-Type: text/html");
                buffer = Encoding.UTF8.GetBytes("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + meta + "<title>" + Lang.t("Kaka") + "</title></head><body style=\"margin:0 0 0 0; background-color:#222; text-align: center;\"><div id='top_div'></div><img id=\"note_image\" src=\"./telnevel.png\"></img><div id='bottom_div'></div></body></html>");
            }
            else
            {
                // A redirect carries an empty body, so ContentLength64 is set to zero below.
                ctx.Response.StatusCode = (int)HttpStatusCode.Redirect;
                ctx.Response.Headers.Add("Content-Type: text/html");
                ctx.Response.Headers.Add("Location: https://www.telnevel.example/");
                buffer = Encoding.UTF8.GetBytes("");
            }

            ctx.Response.ContentLength64 = buffer.Length;
            ctx.Response.OutputStream.Write(buffer, 0, buffer.Length);

            return ctx.Response.StatusCode;
        }

        /// <summary>
        /// Linear search of the installed encoders by MIME type; returns null when none matches.
        /// </summary>
        private ImageCodecInfo GetCodecInfo(string mimeType)
        {
            // Get image codecs for all image formats
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

            // Find the correct image codec
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.MimeType == mimeType)
                    return codec;
            }
            return null;
        }
        /// <summary>
        /// Same lookup as GetCodecInfo, in static form.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        #endregion

        private void ToolType_ButtonQrCodeClick(Object sender, EventArgs e)
        {
            show_qr_code(false);
        }
        /// <summary>
        /// Toggles the QR share. App.is_file is stored first so the served page matches even when
        /// this call only hides an open QR window. Otherwise it hides the panel and toolbar, sets
        /// the mask flags, encodes the page URL at error-correction level M, and shows the code
        /// modally.
        /// </summary>
        public void show_qr_code(bool is_file)
        {
            App.is_file = is_file;
            if (m_QrCodeForm.Visible)
            {
                m_QrCodeForm.Hide();
                return;
            }
            plInfo.Visible = false;
            ToolType.Visible = false;
            m_Mask = true;
            m_MainMask = true;
            Invalidate();
            var qrcode_generator = new QRCodeGenerator();
            Image qr_code = new Bitmap(200, 200);
            // QRCoder draws 6 pixels per module with a quiet zone of 4 modules (24 pixels).
            // Cropping 20 pixels from each side leaves a 4-pixel margin, and the rest is scaled to
            // 200x200.
            using (var qr_img = new QRCode(qrcode_generator.CreateQrCode(App.get_html_url(), QRCodeGenerator.ECCLevel.M, false)).GetGraphic(6, System.Drawing.Color.Black, System.Drawing.Color.White, true))
            {
                using (Graphics g = Graphics.FromImage(qr_code))
                {
                    g.DrawImage(qr_img, new Rectangle(0, 0, 200, 200), new Rectangle(20, 20, qr_img.Width - 40, qr_img.Height - 40), GraphicsUnit.Pixel);
                }
            }
            // The code always encodes the HTML page URL; only the caption and the link text differ
            // between file and image sharing.
            if (is_file)
            {
                ShowQrCodeForm(Lang.t("MobileAndComputerInLAN"), qr_code, App.get_file_url());
            }
            else
            {
                ShowQrCodeForm(Lang.t("QrScanToMobile"), qr_code, App.get_png_url());
            }
        }

        /// <summary>
        /// ShowDialog blocks until the QR window is hidden or closed; only then are the masks
        /// cleared and the panel and toolbar restored. The about entry passes a null image and an
        /// empty title.
        /// </summary>
        private void ShowQrCodeForm(string title, Image qrImage, string url)
        {
            m_QrCodeForm.UpdateCode(qrImage, url);
            m_QrCodeForm.UpdateSupportCode(telnevel.Properties.Resources.SupportQrZh, string.Empty, null, string.Empty);
            m_QrCodeForm.lbTopText.Text = title;
            m_QrCodeForm.ShowDialog();
            // ShowDialog disabled this form; a dialog ended by Hide raises no FormClosed, which is
            // where Mono enables it again, so it is enabled and given back the keyboard here.
            Enabled = true;
            Focus();
            m_Mask = false;
            m_MainMask = false;
            Invalidate();
            plInfo.Visible = true;
            ToolType.Visible = true;
            TelemetryClient.Track("qr_share_opened");
        }

        private void ToolType_ButtonColorClick(object sender, EventArgs e)
        {
            ShowToolStyleColor();
        }
        private void ToolType_ButtonSizeClick(object sender, EventArgs e)
        {
            ShowToolStyleSize();
        }
        /// <summary>
        /// Assigning SelectedColor raises SelectedColorChanged, which also recolors the active
        /// annotation when no tool is armed.
        /// </summary>
        private void noteColorChoice_AfterSelected(Object sender, NoteChoiceItem item)
        {
            (sender as NoteChoice).Visible = false;
            ToolType.SelectedColor = item.Color;
        }
        private void ToolType_MouseEnter(object sender, EventArgs e)
        {
            Cursor = App.CursorDefault;
        }
        /// <summary>
        /// Assigning SelectedPenWidth raises SelectedSizeChanged, which resizes the active
        /// annotation's stroke when no tool is armed.
        /// </summary>
        private void noteSizeChoice_AfterSelected(Object sender, NoteChoiceItem item)
        {
            (sender as NoteChoice).Visible = false;
            ToolType.SelectedPenWidth = item.PenWidth;
        }
        /// <summary>
        /// Save decides between auto-save and the file dialog.
        /// </summary>
        private void ToolType_ButtonSaveClick(object sender, EventArgs e)
        {
            Save(GetLastImage());
        }
        /// <summary>
        /// Rolls back the last history transaction. If that empties the selection, the toolbar is
        /// hidden and disarmed so the next drag starts a new selection. The cursor is recomputed as
        /// if the pointer were over nothing.
        /// </summary>
        private void ToolType_ButtonUndoClick(object sender, EventArgs e)
        {
            NoteHistory.Undo();
            if (NoteManager.Selection.IsEmpty)
            {
                ToolType.Visible = false;
                ToolType.ResetDrawType();
            }
            SetCursors(NoteGrip.None);
            Invalidate();
        }
        #region Contect Menu
        /// <summary>
        /// Copies the composition and ends the whole application; with no selection, a message is
        /// shown instead.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NoteManager.Selection.IsEmpty)
            {
                MessageBox.Show(Lang.t("SelectImageFirst"), Lang.t("ScreenshotTitle"), MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }
            else
            {
                Clipboard.SetImage(GetLastImage());
                TelemetryClient.Track("image_copied");
                Application.Exit();
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passing null for an empty selection makes Save return without doing anything.
            Save(NoteManager.Selection.IsEmpty ? null : GetLastImage());
        }

        /// <summary>
        /// Rebuilds both color entries from the pixel under the right-click. Example: (255,128,0)
        /// shows as "FF8000" and as "255,128,0".
        /// </summary>
        private void renoteContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            formatFFFFFFToolStripMenuItem.Text = Lang.t("MenuCopyColorAs") + "#: " + String.Format("{0:X2}{1:X2}{2:X2}", MouseDownColor.R, MouseDownColor.G, MouseDownColor.B);
            formatRGBToolStripMenuItem.Text = Lang.t("MenuCopyColorAs") + "RGB: " + MouseDownColor.R.ToString() + "," + MouseDownColor.G.ToString() + "," + MouseDownColor.B.ToString();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        #endregion

        /// <summary>
        /// Writes the selection under the same keys Init reads, stops the share server, and frees
        /// the magnifier bitmap.
        /// </summary>
        private void NoteForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (AppSetting.RemenberRegionEnable && !NoteManager.Selection.IsEmpty)
            {
                // Written under the same keys and setting that Init reads.
                IniFile.WriteValue("Selection", "X", NoteManager.Selection.X.ToString());
                IniFile.WriteValue("Selection", "Y", NoteManager.Selection.Y.ToString());
                IniFile.WriteValue("Selection", "Width", NoteManager.Selection.Width.ToString());
                IniFile.WriteValue("Selection", "Height", NoteManager.Selection.Height.ToString());
            }

            StopHttpServer();
            if (m_ColorBitmap != null)
            {
                m_ColorBitmap.Dispose();
                m_ColorBitmap = null;
            }
        }

        #region Note Events

        private void NoteForm_MouseLeave(object sender, EventArgs e)
        {
            Cursor = App.CursorDefault;
        }

        /// <summary>
        /// Switching tools commits text being typed into its NoteText and closes the box. When the
        /// tool is cleared, the toolbar takes the active note's style.
        /// </summary>
        private void ToolType_DrawTypeChanged(object sender, EventArgs e)
        {
            if (InputTextBox.Visible && NoteManager.ActivityNote is NoteText)
            {
                (NoteManager.ActivityNote as NoteText).Text = InputTextBox.Text;
                InputTextBox.Visible = false;
                (NoteManager.ActivityNote as NoteText).IsInitMoving = true;
                Invalidate();
            }
            if (ToolType.DrawType == DrawType.None)
            {
                ToolType.SelectedColor = NoteManager.ActivityNote.Color;
                ToolType.SelectedPenWidth = NoteManager.ActivityNote.PenWidth;
            }
        }
        #endregion

        /// <summary>
        /// Delayed capture. The seconds are parsed from the item text with the localized unit
        /// removed, so "5" plus the unit gives 5. The overlay hides, the thread sleeps for the
        /// value returned by the TimerForm's ShowDialog, and Init takes a new screenshot before the
        /// overlay shows again.
        /// </summary>
        private void sToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int seconds = Convert.ToInt32(((ToolStripMenuItem)sender).Text.Replace(Lang.t("MenuSecondsUnit"), ""));
            this.Hide();
            Thread.Sleep(new TimerForm(this, seconds).ShowDialog());
            Init();
            this.Show();
        }

        private void formatFFFFFFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copies the hex digits without a leading '#', then closes the overlay.
            Clipboard.SetText(String.Format("{0:X2}{1:X2}{2:X2}", MouseDownColor.R, MouseDownColor.G, MouseDownColor.B), TextDataFormat.Text);
            Close();
        }

        private void formatRGBToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copies "R,G,B" in decimal, then closes the overlay.
            Clipboard.SetText(String.Format("{0},{1},{2}", MouseDownColor.R, MouseDownColor.G, MouseDownColor.B), TextDataFormat.Text);
            Close();
        }



        #region Private Methods
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // 由缓冲区绘制背景, 取消默认由e.Graphics绘制背景
            return;
        }

        /// <summary>
        /// The old buffer is disposed before the new one is made, so resizing does not keep two
        /// full-screen bitmaps alive.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (_mBufferUi != null)
            {
                _mBufferUi.Dispose();
                _mBufferUi = null;
            }

            _mBufferUi = new Bitmap(Width + 1, Height + 1);
        }

        /// <summary>
        /// The buffer is rebuilt only when the active note reports NeedRefresh; otherwise the last
        /// frame is copied out again. Rebuilding copies the paint clip, draws the screenshot and a
        /// half-black veil, then either the notes with the active border (edit mode) or a
        /// marching-ants selection. While rotating, it also draws the angle label. Masking, the
        /// final copy and the debug text follow.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (NoteManager.ActivityNote.NeedRefresh)
            {
                using (Graphics g = Graphics.FromImage(_mBufferUi))
                {
                    // Copying the paint clip limits the rebuild to invalidated areas, so small
                    // Invalidate calls stay cheap.
                    g.Clip = e.Graphics.Clip;
                    g.DrawImageUnscaled(App.AllScreenBitmap, 0, 0);
                    if (NoteManager.ActivityNote == NoteManager.Selection)
                    {
                        using (Brush brushSelection = new SolidBrush(Color.FromArgb(128, Color.Black)))
                        {
                            g.FillRectangle(brushSelection, 0, 0, _mBufferUi.Width, _mBufferUi.Height);
                        }
                    }
                    else
                    {
                        using (Brush brushGlobal = new SolidBrush(Color.FromArgb(128, Color.Black)))
                        {
                            g.FillRectangle(brushGlobal, 0, 0, _mBufferUi.Width, _mBufferUi.Height);
                        }
                    }

                    if (App.EditMode)
                    {
                        NoteManager.Paint(g);
                        PaintNoteBorder(g, NoteManager.ActivityNote, false);
                    }
                    else
                    {
                        float uiScale = GetUiScalingFactor(NoteManager.Selection.Center);
                        int penWidth = ScreenExtensions.ScalePixel(1, uiScale);
                        int dashLength = ScreenExtensions.ScalePixel(5, uiScale);
                        // The offset moves with the clock, so each repaint shifts the dashes.
                        // Example: Millisecond 500 with a 1-pixel pen gives -10.
                        float dashOffset = -(DateTime.Now.Millisecond / 50f) * penWidth;

                        using (var penWhite = new Pen(Color.White, penWidth))
                        {
                            penWhite.DashStyle = DashStyle.Custom;
                            penWhite.DashPattern = new float[] { dashLength, dashLength };
                            penWhite.DashOffset = dashOffset;
                            // Width-1 and Height-1 keep the 1-pixel outline inside the selection:
                            // (0,0,100,100) draws on pixels 0 through 99.
                            g.DrawRectangle(penWhite, NoteManager.Selection.X, NoteManager.Selection.Y, NoteManager.Selection.Width - 1, NoteManager.Selection.Height - 1);
                        }

                        using (var penBlack = new Pen(Color.Black, penWidth))
                        {
                            penBlack.DashStyle = DashStyle.Custom;
                            penBlack.DashPattern = new float[] { dashLength, dashLength };
                            penBlack.DashOffset = dashOffset - dashLength;
                            g.DrawRectangle(penBlack, NoteManager.Selection.X, NoteManager.Selection.Y, NoteManager.Selection.Width - 1, NoteManager.Selection.Height - 1);
                        }
                    }
                    if (Cursor == App.RotationCursor && MouseButtons == MouseButtons.Left)
                    {
                        Rectangle rect = App.AngleRect;
                        // The angle label's area is added to App.m_LastAngleRegion, so the area it
                        // covers is recorded for later clearing.
                        App.m_LastAngleRegion.Union(rect);
                        g.FillRectangle(Brushes.Black, rect);
                        g.DrawString(App.AngleString, this.Font, Brushes.White, rect, m_AngleTextFormat);
                    }
                }
            }

            if (m_Mask)
            {
                using (Graphics g = Graphics.FromImage(_mBufferUi))
                {
                    g.Clip = e.Graphics.Clip;
                    if (!m_MainMask)
                    {
                        // Darker 192-alpha veil, used only when m_Mask is set and m_MainMask is
                        // not.
                        g.FillRectangle(new SolidBrush(Color.FromArgb(192, Color.Black)), 0, 0, Width, Height);
                    }
                }
            }

            e.Graphics.DrawImage(_mBufferUi, 0, 0);
            // The debug text is drawn last over the frame. OnMouseMove invalidates its 400x30 band
            // whenever the text is non-empty.
            e.Graphics.DrawString(App.DebugString, Font, Brushes.Yellow, 20, 20);
        }

        /// <summary>
        /// Samples the color and position for the menus. A right press only chooses which context
        /// menu opens: the screenshot menu over the selection, the note menu over an annotation.
        /// Any other press hides the QR window, opens a history transaction, commits open text,
        /// hit-tests or creates the active note, and forwards the press in that note's coordinates.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            MouseDownColor = App.GetScreenColor(App.MousePositionClient);
            MouseDownPosition = App.MousePositionClient;
            if (e.Button == MouseButtons.Right)
            {
                if (NoteManager.ActivityNote == NoteManager.Selection)
                {
                    this.ContextMenuStrip = renoteContextMenuStrip;
                }
                else
                {
                    this.ContextMenuStrip = noteContextMenuStrip;
                }
            }
            else
            {
                if (m_QrCodeForm.Visible)
                {
                    m_QrCodeForm.Hide();
                }
                // Paired with EndTransation in OnMouseUp, so one whole drag undoes as a single
                // step.
                NoteHistory.BeginTransation();

                noteColorChoice.Visible = false;

                if (InputTextBox.Visible && NoteManager.ActivityNote is NoteText)
                {
                    (NoteManager.ActivityNote as NoteText).Text = InputTextBox.Text;
                    Cursor = App.CursorDefault;
                    InputTextBox.Visible = false;
                    (NoteManager.ActivityNote as NoteText).IsInitMoving = true;
                    ToolType.ResetDrawType();
                }

                base.OnMouseDown(e);
                Point mousePoint = PointToScreen(e.Location);
                if (ToolType.DrawType == DrawType.None)
                {
                    // The active annotation keeps the press only when the point is inside it.
                    // Pressing on the selection or outside the annotation lets NoteManager pick
                    // the note under the pointer.
                    if (NoteManager.ActivityNote == NoteManager.Selection ||
                        !NoteManager.ActivityNote.Contains(NoteManager.ActivityNote.PointToClient(mousePoint)))
                    {
                        NoteObject note = NoteManager.GetNoteObject(e.Location);
                        if (note != NoteManager.ActivityNote)
                        {
                            // The old note is deactivated before the switch, so it drops its
                            // active state first.
                            NoteManager.ActivityNote.Deactivity();
                            NoteManager.ActivityNote = note;
                        }
                    }
                }

                if (ToolType.DrawType != DrawType.None)
                {
                    NoteObject newNote = null;
                    switch (ToolType.DrawType)
                    {
                        case DrawType.Rectangle:
                            newNote = new NoteRectangle();
                            break;
                        case DrawType.Ellipse:
                            newNote = new NoteEllipse();
                            break;
                        case DrawType.Text:
                            newNote = new NoteText();
                            break;
                        case DrawType.Arrow:
                            // An exact comparison: Ctrl alone makes a plain line, while Ctrl with
                            // Shift or Alt still makes an arrow.
                            if (ModifierKeys == Keys.Control)
                            {
                                newNote = new NoteLine();
                            }
                            else
                            {
                                newNote = new NoteArrow();
                            }
                            break;
                        case DrawType.Brush:
                            newNote = new NoteBrush();
                            break;
                    }
                    newNote.Color = ToolType.SelectedColor;
                    newNote.PenWidth = ToolType.SelectedPenWidth;
                    // Assigning the new note makes it active before it receives the press below,
                    // so the drag draws it.
                    NoteManager.ActivityNote = newNote;

                }
                // CanDraw follows whether the brush tool is armed, so pressing on an existing
                // brush note with no tool does not start a new stroke.
                if (NoteManager.ActivityNote is NoteBrush)
                {
                    (NoteManager.ActivityNote as NoteBrush).CanDraw = ToolType.DrawType == DrawType.Brush;
                }

                // Notes handle mouse input in their own coordinates, so the point goes to screen
                // space and then into the note's space.
                Point p = NoteManager.ActivityNote.PointToClient(mousePoint);
                NoteManager.ActivityNote.MouseDown(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
                // The text tool is single-use: it is disarmed right after one text note is placed.
                if (ToolType.DrawType == DrawType.Text)
                {
                    ToolType.ResetDrawType();
                }
                // A drag inside the selection hides the info panel, and a press on any selection
                // grip hides the toolbar; OnMouseUp brings both back.
                if (NoteManager.ActivityNote == NoteManager.Selection && NoteManager.Selection.MouseDownGrip == NoteGrip.In)
                {
                    plInfo.Visible = false;
                }
                if (NoteManager.ActivityNote == NoteManager.Selection && NoteManager.Selection.MouseDownGrip != NoteGrip.None)
                {
                    ToolType.Visible = false;
                }
                Invalidate();
            }
        }

        public void PaintInfo(Graphics g)
        {
            if (!plInfo.Visible) return;
        }

        /// <summary>
        /// Refreshes the location and color labels from the frozen capture. GetPixel throws outside
        /// the bitmap; that is swallowed, so the color label keeps its last value. Update repaints
        /// the labels at once, so they keep up while the mouse moves.
        /// </summary>
        public void UpdateInfo()
        {
            lbLoc.Text = String.Format("{0}{1},{2}", Lang.t("TipsLocation"), App.MousePositionClient.X, App.MousePositionClient.Y);
            try
            {
                Color color = App.AllScreenBitmap.GetPixel(App.MousePositionClient.X, App.MousePositionClient.Y);
                if (AppSetting.ShowColorNameEnable)
                {
                    // The color-name setting switches between a named color and an RGB triple.
                    lbColor.Text = String.Format("{0}{1}", Lang.t("TipsColor"), NoteColor.ToName(color));
                }
                else
                {
                    lbColor.Text = String.Format("{0}RGB({1},{2},{3})", Lang.t("TipsColor"), color.R, color.G, color.B);
                }
                lbColor.Update();
            }
            catch
            {
            }
            lbLoc.Update();
        }
        private Bitmap m_ColorBitmap;

        /// <summary>
        /// Keeps one magnifier bitmap the size of plZoom's client area and replaces it only when
        /// that size changes. A zero-size panel leaves the field as it was.
        /// </summary>
        private void EnsureColorBitmap()
        {
            Size size = plZoom.ClientSize;
            if (size.Width <= 0 || size.Height <= 0)
            {
                return;
            }
            if (m_ColorBitmap != null && m_ColorBitmap.Size == size)
            {
                return;
            }
            if (m_ColorBitmap != null)
            {
                m_ColorBitmap.Dispose();
            }
            m_ColorBitmap = new Bitmap(size.Width, size.Height);
        }


        /// <summary>
        /// Each move redraws the magnifier, forwards the move to the active note, and repaints the
        /// note's old and new areas. Without a button held, it finds the grip under the pointer and
        /// sets the cursor. While nothing is selected, it highlights the window rectangle under the
        /// pointer.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            UpdateInfo();
            EnsureColorBitmap();
            if (m_ColorBitmap != null)
            {
                using (Graphics g = plZoom.CreateGraphics())
                {
                    using (Graphics g2 = Graphics.FromImage(m_ColorBitmap))
                    {
                        g2.InterpolationMode = InterpolationMode.NearestNeighbor;
                        // Half pixel offset keeps nearest-neighbor blocks aligned to the cells
                        // instead of shifted by half a source pixel.
                        g2.PixelOffsetMode = PixelOffsetMode.Half;
                        // An 11x11 block centered on the pointer is stretched over the whole
                        // bitmap, so each screen pixel becomes a solid cell.
                        g2.DrawImage(App.AllScreenBitmap, new Rectangle(Point.Empty, m_ColorBitmap.Size), new Rectangle(App.MousePositionClient.X - 5, App.MousePositionClient.Y - 5, 11, 11), GraphicsUnit.Pixel);
                        Color centerColor = Color.White;
                        try
                        {
                            centerColor = App.AllScreenBitmap.GetPixel(App.MousePositionClient.X, App.MousePositionClient.Y);
                        }
                        catch
                        {
                        }
                        // 缩放后 1 UI 象素的矩阵大小
                        float cellWidth = m_ColorBitmap.Width / 11f;
                        float cellHeight = m_ColorBitmap.Height / 11f;
                        // Outlines the middle cell. Example: a 72x72 panel gives cells of 72/11 ≈
                        // 6.55, so the marker is (32,32,7,7).
                        Rectangle selectPixel = new Rectangle(
                            Convert.ToInt32(Math.Floor(5f * cellWidth)),
                            Convert.ToInt32(Math.Floor(5f * cellHeight)),
                            Math.Max(1, Convert.ToInt32(Math.Ceiling(cellWidth))),
                            Math.Max(1, Convert.ToInt32(Math.Ceiling(cellHeight))));
                        int borderWidth = ScaleUiPixel(1, NoteManager.Selection.Center);
                        // Weighted brightness 0.3R+0.59G+0.11B picks the marker color. Pure yellow
                        // gives about 227, above 128, so the marker is black; dark pixels get
                        // white.
                        using (Pen markerPen = new Pen(centerColor.R * 0.3 + centerColor.G * 0.59 + centerColor.B * 0.11 > 128d ? Color.Black : Color.White, borderWidth))
                        {
                            g2.DrawRectangle(markerPen, selectPixel);
                        }
                        g.DrawImageUnscaled(m_ColorBitmap, 0, 0);
                    }
                }
            }

            if (NoteManager.ActivityNote == NoteManager.Selection)
            {
                if (e.Button == MouseButtons.Left)
                {
                    ToolType.Visible = false;
                }
            }

            if (NoteManager.ActivityNote != NoteObject.Empty)
            {
                Rectangle startRegion = NoteManager.ActivityNote.Bounds;
                // The repaint margin is the stroke width plus 8 UI pixels. Arrows and lines get
                // ten times that, and the selection gets 30 more for its grips and border.
                // Example: pen 3 gives 11, or 110 for an arrow.
                int gripPadding = ScaleUiPixel(8, NoteManager.ActivityNote.Center);

                int penWidthOffset = Convert.ToInt32(NoteManager.ActivityNote.RenderPenWidth + gripPadding);
                if (NoteManager.ActivityNote is NoteArrow || NoteManager.ActivityNote is NoteLine)
                {
                    penWidthOffset *= 10;
                }
                if (NoteManager.ActivityNote == NoteManager.Selection)
                {
                    penWidthOffset += ScaleUiPixel(30, NoteManager.ActivityNote.Center);
                }
                startRegion = Rectangle.FromLTRB(startRegion.X - penWidthOffset, startRegion.Y - penWidthOffset, startRegion.Right + penWidthOffset + 1, startRegion.Bottom + penWidthOffset + 1);


                // Rotation and center are read before MouseMove changes them, so the old area is
                // invalidated with the old transform.
                float oldRotation = NoteManager.ActivityNote.Rotation;
                Point oldCenter = NoteManager.ActivityNote.Center;

                Point p = NoteManager.ActivityNote.PointToClient(PointToScreen(e.Location));
                NoteManager.ActivityNote.MouseMove(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));

                if (NoteManager.ActivityNote.NeedRefresh)
                {
                    Rectangle endReion = NoteManager.ActivityNote.Bounds;
                    endReion = Rectangle.FromLTRB(endReion.X - penWidthOffset, endReion.Y - penWidthOffset, endReion.Right + penWidthOffset + 1, endReion.Bottom + penWidthOffset + 1);
                    // For rotated notes, each padded rectangle is rotated about its matching
                    // center before invalidation; unrotated notes invalidate the two rectangles
                    // directly.
                    if (NoteManager.ActivityNote.AbsRotation > 0.001)
                    {
                        Matrix oldMatrix = new Matrix();
                        oldMatrix.RotateAt(oldRotation, oldCenter);
                        Region oldRegion = new Region(startRegion);
                        oldRegion.Transform(oldMatrix);
                        Invalidate(oldRegion);
                        oldMatrix.Dispose();
                        oldRegion.Dispose();

                        Matrix newMatrix = new Matrix();
                        newMatrix.RotateAt(NoteManager.ActivityNote.Rotation, NoteManager.ActivityNote.Center);
                        Region newRegion = new Region(endReion);
                        newRegion.Transform(newMatrix);
                        Invalidate(newRegion);
                        newMatrix.Dispose();
                        newRegion.Dispose();
                    }
                    else
                    {
                        Invalidate(startRegion);
                        Invalidate(endReion);
                    }
                    // Update paints at once instead of waiting for the queue, so dragged shapes
                    // follow the pointer.
                    Update();
                }
                Text = "";
                // Hover only. The first grip path that contains the pointer wins; if none does and
                // the pointer is inside the note, the grip is In.
                if (e.Button != MouseButtons.Left)
                {
                    NoteGrip grip = NoteGrip.None;
                    foreach (var gripPath in NoteManager.ActivityNote.CalcGripPath())
                    {
                        if (gripPath.Value.IsVisible(App.MousePositionClient))
                        {
                            grip = gripPath.Key;
                            break;
                        }
                    }
                    if (grip == NoteGrip.None)
                    {
                        if (NoteManager.ActivityNote.Contains(App.MousePositionClient))
                        {
                            grip = NoteGrip.In;
                        }
                    }
                    if (ToolType.DrawType == DrawType.None)
                    {
                        Point mousePoint = PointToScreen(e.Location);
                        // When the pointer is off the active annotation, any other note under it
                        // reports In, giving a move cursor over notes that a click would activate.
                        if (NoteManager.ActivityNote == NoteManager.Selection ||
                            !NoteManager.ActivityNote.Contains(NoteManager.ActivityNote.PointToClient(mousePoint)))
                        {
                            NoteObject note = NoteManager.GetNoteObject(e.Location);
                            if (note != NoteManager.Selection)
                            {
                                if (grip == NoteGrip.None || grip == NoteGrip.In)
                                {
                                    grip = NoteGrip.In;
                                }

                            }
                            m_LastHoverNote = note;
                        }


                        SetCursors(grip);
                    }
                    else
                    {
                        SetCursors(grip);
                    }
                }
            }

            // GetFitRectangle proposes a rectangle for the point under the pointer. Only 3-pixel
            // bands around the old and new outlines are repainted, and m_SelectionInit is reset so
            // one full repaint follows once a selection exists.
            if (NoteManager.ActivityNote == NoteManager.Selection && NoteManager.Selection.IsEmpty)
            {
                Rectangle fitRect = NoteWindow.GetFitRectangle(App.MousePositionClient);
                if (fitRect != m_LastMaybeRect)
                {
                    Region region = new Region();
                    RegionUnionRectBorder(region, fitRect, 3);
                    RegionUnionRectBorder(region, m_LastMaybeRect, 3);
                    m_LastMaybeRect = fitRect;
                    Invalidate(region);
                    Update();
                }
                m_SelectionInit = false;
            }
            else if (!m_SelectionInit)
            {
                Invalidate();
                m_SelectionInit = true;
            }
            if (App.DebugString.Length > 0)
            {
                Invalidate(new Rectangle(20, 20, 400, 30));
            }
        }

        Rectangle m_LastMaybeRect = Rectangle.Empty;

        /// <summary>
        /// Adds four bands, each 2×border thick, centered on the rectangle's edges, to region and
        /// returns the same region. Example: rect (10,10,100,50) with border 3 makes a left band
        /// from (7,7) to (13,63).
        /// </summary>
        public Region RegionUnionRectBorder(Region region, Rectangle rect, int border)
        {
            // 左
            region.Union(Rectangle.FromLTRB(rect.X - border, rect.Y - border, rect.X + border, rect.Bottom + border));
            // 上
            region.Union(Rectangle.FromLTRB(rect.X - border, rect.Y - border, rect.Right + border, rect.Y + border));
            // 右
            region.Union(Rectangle.FromLTRB(rect.Right - border, rect.Y - border, rect.Right + border, rect.Bottom + border));
            // 下
            region.Union(Rectangle.FromLTRB(rect.X - border, rect.Bottom - border, rect.Right + border, rect.Bottom + border));
            return region;
        }

        /// <summary>
        /// An armed tool decides the cursor. The brush cursor is sized to the pen width times the
        /// annotation scale, at least 1 pixel. With no tool, the grip decides: resize grips get a
        /// rotation-aware cursor from App.GripCursor, the selection interior gets the app's move
        /// cursor, and empty space gets the cut cursor until a selection exists.
        /// </summary>
        public void SetCursors(NoteGrip grip)
        {
            switch (ToolType.DrawType)
            {
                case DrawType.Arrow:
                    Cursor = App.CursorFocus;
                    break;
                case DrawType.Ellipse:
                    Cursor = App.CursorFocus;
                    break;
                case DrawType.Brush:
                    float annotationScale = ScreenExtensions.GetAnnotationScalingFactor(App.MainForm, App.MousePositionClient);
                    // Example: pen 3 at scale 1.25 gives 3.75, rounded to 4.
                    int brushSize = Math.Max(1, Convert.ToInt32(Math.Round(ToolType.SelectedPenWidth * annotationScale)));
                    Cursor = App.BrushCursor(brushSize);
                    break;
                case DrawType.Rectangle:
                    Cursor = App.CursorFocus;
                    break;
                case DrawType.Text:
                    Cursor = App.CursorText;
                    break;
                case DrawType.None:
                default:
                    switch (grip)
                    {
                        case NoteGrip.Begin:
                        case NoteGrip.End:

                            Cursor = App.CursorSizeAll;
                            break;
                        case NoteGrip.In:
                            if (NoteManager.Selection == NoteManager.ActivityNote && m_LastHoverNote == NoteManager.Selection)
                            {
                                if (ToolType.DrawType == DrawType.None)
                                {
                                    Cursor = App.CursorSizeAll;
                                }
                            }
                            else
                            {
                                Cursor = Cursors.SizeAll;
                            }
                            break;
                        case NoteGrip.Left:
                        case NoteGrip.Right:
                            Cursor = Cursors.SizeWE;
                            // The stock cursor set just above is immediately replaced by one that
                            // follows the note's rotation.
                            Cursor = App.GripCursor(grip, NoteManager.ActivityNote.Rotation);
                            break;
                        case NoteGrip.Top:
                        case NoteGrip.Bottom:
                            Cursor = Cursors.SizeNS;
                            Cursor = App.GripCursor(grip, NoteManager.ActivityNote.Rotation);
                            break;
                        case NoteGrip.TopLeft:
                        case NoteGrip.BottomRight:
                            Cursor = Cursors.SizeNWSE;
                            Cursor = App.GripCursor(grip, NoteManager.ActivityNote.Rotation);
                            break;
                        case NoteGrip.BottomLeft:
                        case NoteGrip.TopRight:
                            Cursor = Cursors.SizeNESW;
                            Cursor = App.GripCursor(grip, NoteManager.ActivityNote.Rotation);
                            break;
                        case NoteGrip.Rotate:
                            Cursor = App.RotationCursor;
                            break;
                        default:
                            if (NoteManager.Selection.IsEmpty)
                            {
                                Cursor = App.CursorCut;
                            }
                            else
                            {
                                Cursor = App.CursorDefault;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Releases are ignored once the session is ending. Otherwise the release goes to the
        /// active note, the toolbar and panel return when a selection exists, and zero-size results
        /// are resolved. Text notes open their input box, and the tool is disarmed unless its
        /// button was double-clicked.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_mExit)
            {
                return;
            }

            base.OnMouseUp(e);
            if (NoteManager.ActivityNote != NoteObject.Empty)
            {
                Point p = NoteManager.ActivityNote.PointToClient(PointToScreen(e.Location));
                NoteManager.ActivityNote.MouseUp(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));

                if (NoteManager.ActivityNote.NeedRefresh)
                {
                    Invalidate();
                }
                if (!NoteManager.Selection.IsEmpty)
                {
                    ShowToolType();
                    plInfo.Visible = true;
                }
                if (NoteManager.ActivityNote.Bounds.Size.IsEmpty)
                {
                    if (NoteManager.ActivityNote == NoteManager.Selection)
                    {
                        // A click without a drag takes the window rectangle previewed in
                        // OnMouseMove as the selection.
                        NoteManager.ActivityNote.Bounds = NoteWindow.GetFitRectangle(App.MousePositionClient);
                    }
                    else
                    {
                        // A click with a shape tool that produced no area is discarded, and the
                        // selection becomes active again.
                        NoteManager.ActivityNote.Dispose();
                        NoteManager.ActivityNote = NoteManager.Selection;
                    }
                }

                if (!NoteManager.ActivityNote.Bounds.Size.IsEmpty)
                {
                    ShowTextbox(NoteManager.ActivityNote);
                }
                if (NoteManager.ActivityNote is NoteText)
                {
                    (NoteManager.ActivityNote as NoteText).IsInitMoving = false;
                }
                // A tool chosen by double-clicking its button stays armed for repeated shapes;
                // otherwise it drops after one.
                if (ToolType.IsBtnDoubleClick == false)
                {
                    ToolType.ResetDrawType();
                }
            }

            // Closes the transaction opened in OnMouseDown, even when no note was active.
            NoteHistory.EndTransation();
            ShowToolType();
        }

        /// <summary>
        /// Double-clicking the selection where no annotation lies hides the overlay and opens the
        /// floating viewer at the selection's screen position. A non-OK result ends the session.
        /// Elsewhere, the double-click goes to the active note; a note left with zero size is
        /// removed, and the text box is refreshed.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (NoteManager.ActivityNote != NoteObject.Empty)
            {
                if (!NoteManager.Selection.IsEmpty && NoteManager.Selection == NoteManager.GetNoteObject(e.Location))
                {
                    var show = new ShowForm();
                    Hide();
                    DateTime shownAt = DateTime.Now;
                    var result = show.ShowImage(GetLastImage(), PointToScreen(NoteManager.Selection.Location));
                    // Seconds are rounded by Convert.ToInt32 and reported only as a bucket.
                    int seconds = Convert.ToInt32(DateTime.Now.Subtract(shownAt).TotalSeconds);
                    TelemetryClient.Track("floating_opened", new Dictionary<string, string> { { "duration_bucket", TelemetryClient.BucketDuration(seconds) } });
                    if (result != DialogResult.OK)
                    {
                        _mExit = true;
                    }
                    else
                    {
                        Show();
                    }
                    show.Dispose();
                }
                else
                {
                    Point p = NoteManager.ActivityNote.PointToClient(PointToScreen(e.Location));
                    NoteManager.ActivityNote.MouseDoubleClick(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
                    if (NoteManager.ActivityNote.NeedRefresh)
                    {
                        Invalidate();
                    }
                    if (NoteManager.ActivityNote.Bounds.Size.IsEmpty)
                    {
                        NoteManager.Remove(NoteManager.ActivityNote);
                        NoteManager.ActivityNote = NoteManager.Selection;
                    }
                    ShowTextbox(NoteManager.ActivityNote);
                }
            }
            if (_mExit)
            {
                Close();
            }
        }

        /// <summary>
        /// For a text note with input text, lays the box over the note's input rectangle with its
        /// text, font and color, and focuses it. Otherwise the box is hidden and focus returns to
        /// the form, so OnKeyUp gets keys again.
        /// </summary>
        public void ShowTextbox(NoteObject note)
        {
            if (note is NoteText)
            {
                var noteText = note as NoteText;
                if (noteText.HasInputText)
                {
                    InputTextBox.Bounds = noteText.InputTextRectangle;
                    InputTextBox.Text = noteText.Text;
                    InputTextBox.Font = noteText.Font;
                    InputTextBox.ForeColor = noteText.Color;
                    // Background is the inverse of the text color so typing stays readable; red
                    // (255,0,0) gives (0,255,255).
                    InputTextBox.BackColor = Color.FromArgb(255 - noteText.Color.R, 255 - noteText.Color.G,
                        255 - noteText.Color.B);
                    InputTextBox.Visible = true;
                    InputTextBox.Enabled = true;
                    InputTextBox.Focus();
                    return;
                }
            }

            InputTextBox.Visible = false;
            InputTextBox.Hide();
            InputTextBox.Enabled = false;
            Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        #endregion

        #region save
        /// <summary>
        /// Encodes the bitmap as PNG and returns Base64 text. The HTML auto-save and the Base64
        /// copy menu put it after a data-URI prefix.
        /// </summary>
        public string Img2Base64(Bitmap bitmap)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            return Convert.ToBase64String(stream.ToArray());
        }
        /// <summary>
        /// Same encoding, but through the PNG codec with a quality parameter.
        /// </summary>
        public string Img2Base64(Bitmap bitmap, long quality)
        {
            EncoderParameters ep = new EncoderParameters(1);
            EncoderParameter ep1 = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            ep.Param[0] = ep1;
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, GetCodecInfo("image/png"), ep);
            byte[] buffer = ms.ToArray();
            ms.Close();
            return Convert.ToBase64String(buffer);
        }
        /// <summary>
        /// Builds an RTF picture group: the PNG bytes as uppercase hex, wrapped every 80
        /// characters, with picw and pich set to the pixel size. Example: 200 hex characters become
        /// lines of 80, 80 and 40.
        /// </summary>
        public string Img2Bin(Bitmap img)
        {
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                string pngbinary = BitConverter.ToString(stream.ToArray(), 0).Replace(@"-", string.Empty);
                //格式化pngbinary
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < pngbinary.Length; i += 80)
                {
                    if (i + 80 < pngbinary.Length) { sb.Append(pngbinary.Substring(i, 80)); sb.Append("\r\n"); }
                    else sb.Append(pngbinary.Substring(i, pngbinary.Length - i));
                }
                pngbinary = sb.ToString();
                //带格式化图片信息的pngbinary
                return @"{\pict\pngblip\picw" + img.Width.ToString() + @"\pich" + img.Height.ToString() + @"\hex " + pngbinary + "}";
            }
        }
        private static string EncodeRtfText(string text)
        {
            StringBuilder builder = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    builder.Append(@"\" + c);
                }
                else if (c <= 0x7f) // ascii
                {
                    builder.Append(c);
                }
                else // unicode
                {
                    builder.Append("\\u");
                    builder.Append((short)c);
                    builder.Append('?');
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Null is ignored. The region is remembered first. With auto-save, the file name's ending
        /// picks the mode: ".html" appends an image tag, ".doc" appends an RTF picture, and "/"
        /// writes a timestamped PNG. The overlay then hides and exits after a 1.5-second tip.
        /// Without auto-save, a file dialog chooses the path and format.
        /// </summary>
        public void Save(Bitmap bmp)
        {
            if (bmp == null)
                return;
            #region remenber Selection region
            if (AppSetting.RemenberRegionEnable && !NoteManager.Selection.IsEmpty)
            {
                IniFile.WriteValue("Selection", "X", NoteManager.Selection.Bounds.X.ToString());
                IniFile.WriteValue("Selection", "Y", NoteManager.Selection.Bounds.Y.ToString());
                IniFile.WriteValue("Selection", "Width", NoteManager.Selection.Bounds.Width.ToString());
                IniFile.WriteValue("Selection", "Height", NoteManager.Selection.Bounds.Height.ToString());
            }
            #endregion

            SaveFileDialog sfd;

            if (AppSetting.AutoSaveEnable)
            {
                if (AppSetting.AutoSaveFilename.EndsWith(".folder"))
                {
                    // Example: "shots.folder" becomes "shots/", which reaches the folder branch
                    // below; the setting value itself is changed in memory.
                    AppSetting.AutoSaveFilename = AppSetting.AutoSaveFilename.Substring(0, AppSetting.AutoSaveFilename.Length - ".folder".Length) + "/";
                }
                if (AppSetting.AutoSaveFilename.EndsWith(".html"))
                {
                    string content = "";
                    if (File.Exists(AppSetting.AutoSaveFilename))
                    {
                        content = File.ReadAllText(AppSetting.AutoSaveFilename, Encoding.UTF8);
                    }
                    // A missing or empty file starts as a minimal page, and the picture goes in
                    // before its closing body tag.
                    if (content.Length == 0)
                    {
                        content = "<html><head><title>" + Lang.t("Kaka") + "</title></head><body></body></html>";
                    }
                    string base64 = Img2Base64(bmp);
                    content = content.Replace("</body>", "<br/><img src=\"data:image/png;base64," + base64 + "\"></img></body>");
                    File.WriteAllText(AppSetting.AutoSaveFilename, content, Encoding.UTF8);
                }
                else if (AppSetting.AutoSaveFilename.EndsWith(".doc"))
                {
                    string content = "";
                    if (File.Exists(AppSetting.AutoSaveFilename))
                    {
                        content = File.ReadAllText(AppSetting.AutoSaveFilename, Encoding.UTF8);
                    }
                    if (content.Length == 0)
                    {
                        // The new document ends with "\r\n}\r\n" plus a NUL character. The Replace
                        // below searches for that exact ending, so each picture goes in just
                        // before the final brace.
                        content = "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss Arial;}}\r\n\\viewkind4\\uc1\\pard\\qc\\f0\\fs32 " + EncodeRtfText(Lang.t("Kaka")) + "\\par\r\n}\r\n" + '\0';
                    }
                    string rtfPicture = Img2Bin(bmp);
                    content = content.Replace("\r\n}\r\n" + '\0', rtfPicture + "\r\n}\r\n" + '\0');
                    // Written as ASCII bytes; the escaped title and the hex picture stay within
                    // 7-bit characters.
                    File.WriteAllBytes(AppSetting.AutoSaveFilename, Encoding.ASCII.GetBytes(content));
                }
                else if (AppSetting.AutoSaveFilename.EndsWith("/"))
                {
                    string path = AppSetting.AutoSaveFilename;
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // Underscores stand in for colons in the time, since file names cannot contain
                    // ':'. Milliseconds keep quick repeated saves from overwriting each other.
                    bmp.Save(path + "/" + Lang.t("FileNamePrefix") + "_" + DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss.fff") + ".png");
                }
                Tips.Show(Lang.t("AutoSaveTo") + ": \"" + AppSetting.AutoSaveFilename + "\"", 1500);
                Hide();
                // Exit runs on a separate thread after the tip's 1.5 seconds, so the message can
                // be seen first.
                new Thread(new ThreadStart(() =>
                {
                    Thread.Sleep(1500);
                    Application.Exit();
                })).Start();
                TelemetryClient.Track("image_auto_saved");
                // 这里不要 Application.Exit(); 否则上面的Thread还没来得及执行就被干掉了
            }
            else
            {
                sfd = new SaveFileDialog
                {
                    Filter = Lang.t("ImageFileFilter"),
                    FileName = Lang.t("FileNamePrefix") + "_" + DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss.fff") + ".png"
                };
                // The dialog appears only when a selection exists; otherwise a prompt asks for
                // one.
                if (!NoteManager.Selection.Bounds.IsEmpty)
                {
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        string filename = sfd.FileName;
                        // The format comes from the text after the last dot, lowercased: "JPG"
                        // gives JPEG, and any extension not listed is saved as BMP.
                        int dotIndex = filename.LastIndexOf('.');
                        string ext = filename.Substring(dotIndex + 1, filename.Length - dotIndex - 1);
                        ext = ext.ToLower();
                        ImageFormat imageFormat = ImageFormat.Bmp;
                        string formatName = "bmp";
                        switch (ext)
                        {
                            case "jpg":
                            case "jpeg":
                                imageFormat = ImageFormat.Jpeg;
                                formatName = "jpeg";
                                break;
                            case "png":
                                imageFormat = ImageFormat.Png;
                                formatName = "png";
                                break;
                            case "gif":
                                imageFormat = ImageFormat.Gif;
                                formatName = "gif";
                                break;
                        }
                        bmp.Save(sfd.FileName, imageFormat);
                        Hide();
                        TelemetryClient.Track("image_saved", new Dictionary<string, string> { { "format", formatName } });
                        Application.Exit();
                    }
                }
                else
                {
                    MessageBox.Show(Lang.t("SelectImageFirst"), Lang.t("ScreenshotTitle"), MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// EXIF field type codes; NewStringProperty uses AsciiString.
        /// </summary>
        public enum ExifTypes : short
        {
            UnsignedByte = 1,
            AsciiString = 2,
            UnsignedShort = 3,
            UnsignedLong = 4,
            UnsignedRational = 5,
            SignedByte = 6,
            Undefined = 7,
            SignedShort = 8,
            SignedLong = 9,
            SignedRational = 10,
            SingleFloat = 11,
            DoubleFloat = 12
        }
        /// <summary>
        /// EXIF tag numbers; GetLastImage stamps the capture time and software tags.
        /// </summary>
        public enum ExifIds : int
        {
            MakerNote = 0x927C,
            Make = 0x010F,
            DateTimeOriginal = 0x9003,
            UserComment = 0x9286,
            Model = 0x0110,
            Software = 0x0131
        }
        /// <summary>
        /// PropertyItem has no public constructor, so an uninitialized instance is filled in
        /// directly. The value is NUL-terminated as EXIF ASCII requires, and Len counts that byte:
        /// "abc" gives 4 bytes.
        /// </summary>
        public PropertyItem NewStringProperty(int id, string value)
        {
            var p = (PropertyItem)FormatterServices.GetUninitializedObject(typeof(PropertyItem));
            p.Id = id;
            p.Value = Encoding.UTF8.GetBytes(value + "\0");
            p.Type = (short)ExifTypes.AsciiString;
            p.Len = p.Value.Length;
            return p;
        }


        #endregion

        #region Keyboard

        /// <summary>
        /// Arrow keys nudge the active note, the selection included, by 1 pixel, or 10 with Shift.
        /// Alt resizes instead: Alt alone moves the near edge while the opposite edge stays put,
        /// and Alt+Shift moves the far edge. Example: Y 100 and Height 50 with Alt+Up gives Y 99
        /// and Height 51, so the bottom stays at 150. Handling this here catches the keys before
        /// child controls and consumes them.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool handled = false;
            bool alt = (keyData & Keys.Alt) == Keys.Alt;
            bool shift = (keyData & Keys.Shift) == Keys.Shift;
            NoteObject note = NoteManager.ActivityNote;
            // The key comes from the raw message without modifiers; the modifier state is read
            // from keyData above.
            switch ((Keys)msg.WParam.ToInt32())
            {
                case Keys.Down:
                    if (note != NoteObject.Empty)
                    {
                        if (alt)
                        {
                            if (shift)
                            {
                                note.Height += 1;
                            }
                            else
                            {
                                note.Y += 1;
                                note.Height -= 1;
                            }
                        }
                        else
                        {
                            note.Y += shift ? 10 : 1;
                        }
                        handled = true;
                    }
                    break;
                case Keys.Up:
                    if (note != NoteObject.Empty)
                    {
                        if (alt)
                        {
                            if (shift)
                            {
                                note.Height -= 1;
                            }
                            else
                            {
                                note.Y -= 1;
                                note.Height += 1;
                            }
                        }
                        else
                        {
                            note.Y -= shift ? 10 : 1;
                        }
                        handled = true;
                    }
                    break;
                case Keys.Left:
                    if (note != NoteObject.Empty)
                    {
                        if (alt)
                        {
                            if (shift)
                            {
                                note.Width -= 1;
                            }
                            else
                            {
                                note.X -= 1;
                                note.Width += 1;
                            }
                        }
                        else
                        {
                            note.X -= shift ? 10 : 1;
                        }
                        handled = true;
                    }
                    break;
                case Keys.Right:
                    if (note != NoteObject.Empty)
                    {
                        if (alt)
                        {
                            if (shift)
                            {
                                note.Width += 1;
                            }
                            else
                            {
                                note.X += 1;
                                note.Width -= 1;
                            }
                        }
                        else
                        {
                            note.X += shift ? 10 : 1;
                        }
                        handled = true;
                    }
                    break;
            }
            if (handled)
            {
                // The toolbar follows the moved or resized selection before the repaint.
                ShowToolType();
                Invalidate();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Shortcuts run on key release and are skipped while the text box is open. Escape exits
        /// with no selection, returns from an annotation to the selection, or otherwise clears
        /// everything. Ctrl+S saves, Ctrl+A selects the whole form, Ctrl+Z undoes, Ctrl+C copies
        /// and exits, Ctrl+V opens the floating viewer, and Back or Delete removes the active note.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (InputTextBox.Visible)
            {
                return;
            }

            switch (e.KeyCode)
            {
                case Keys.Escape:
                    if (NoteManager.Selection.IsEmpty)
                    {
                        Application.Exit();
                        e.Handled = true;
                    }
                    else if (NoteManager.Selection != NoteManager.ActivityNote)
                    {
                        NoteManager.ActivityNote = NoteManager.Selection;
                        Invalidate();
                    }
                    else
                    {
                        ResetAllNotes();
                    }
                    break;
                case Keys.S:
                    if (e.Control)
                    {
                        if (NoteManager.Selection.IsEmpty)
                        {
                            MessageBox.Show(Lang.t("SelectImageFirst"), Lang.t("ScreenshotTitle"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        Save(GetLastImage());
                    }
                    break;
                case Keys.A:
                    if (e.Control)
                    {
                        // Full-screen select applies only when nothing is selected yet or the
                        // selection is active, so an annotation being edited is left alone.
                        if (NoteManager.Selection.IsEmpty || NoteManager.ActivityNote == NoteManager.Selection)
                        {
                            NoteManager.Selection.X = 0;
                            NoteManager.Selection.Y = 0;
                            NoteManager.Selection.Width = Width;
                            NoteManager.Selection.Height = Height;
                            Invalidate();
                            Tips.Show(Lang.t("FullScreenSelected"), 1000);
                        }
                    }
                    break;
                case Keys.Z:
                    if (e.Control && !e.Shift)
                    {
                        ToolType_ButtonUndoClick(null, null);
                    }
                    break;
                case Keys.C:
                    if (e.Control && !e.Shift)
                    {
                        if (NoteManager.Selection.IsEmpty)
                        {
                            MessageBox.Show(Lang.t("SelectImageFirst"), Lang.t("ScreenshotTitle"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        Clipboard.SetImage(GetLastImage());
                        Hide();
                        TelemetryClient.Track("image_copied");
                        Application.Exit();
                    }
                    break;
                case Keys.V:
                    if (e.Control && !e.Shift)
                    {
                        if (NoteManager.Selection.IsEmpty)
                        {
                            MessageBox.Show(Lang.t("SelectImageFirst"), Lang.t("ScreenshotTitle"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        // Opens the floating viewer through the double-click path, at a point one
                        // pixel inside the selection's top-left corner.
                        OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 1, NoteManager.Selection.X + 1, NoteManager.Selection.Y + 1, 0));
                        e.Handled = true;
                    }
                    break;
                case Keys.Back:
                case Keys.Delete:
                    delete_activite_note();
                    e.Handled = true;
                    break;
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Undoes every recorded step, the selection included, then disarms the tool, resets the
        /// cursor and hides the toolbar.
        /// </summary>
        private void ResetAllNotes()
        {
            while (NoteHistory.CanUndo)
            {
                NoteHistory.Undo();
            }
            ToolType.ResetDrawType();
            SetCursors(NoteGrip.None);
            ToolType.Visible = false;
            Invalidate();
        }

        /// <summary>
        /// Removes the active annotation, makes the note NoteManager.GetLastActivityNote returns
        /// active, and repaints the old bounds padded by 16 pixels for strokes and grips. When the
        /// selection itself is active, everything is reset instead.
        /// </summary>
        public void delete_activite_note()
        {
            if (NoteManager.ActivityNote != NoteManager.Selection)
            {
                Rectangle region = NoteManager.ActivityNote.Bounds;
                region = Rectangle.FromLTRB(region.X - 16, region.Y - 16, region.Right + 16, region.Bottom + 16);
                NoteManager.Remove(NoteManager.ActivityNote);
                NoteManager.ActivityNote = NoteManager.GetLastActivityNote();
                Invalidate(region);
                return;
            }
            ResetAllNotes();
        }

        #endregion

        /// <summary>
        /// Uses Win32 ClipCursor either to confine the pointer to the selection in screen
        /// coordinates (client position plus form location) or to release it with a huge rectangle.
        /// </summary>
        private void ClipCursor(bool reset)
        {
            Rectangle rect;
            NativeMethods.RECT clip;
            if (reset)
            {
                rect = new Rectangle(-1073741824, -1073741824, 1073741823, 1073741823);
                clip = new NativeMethods.RECT(rect);
                // Right and Bottom are set directly because Rectangle's X of -1073741824 with
                // width 1073741823 would end at -1.
                clip.Right = 1073741823;
                clip.Bottom = 1073741823;
            }
            else
            {
                rect = new Rectangle(NoteManager.Selection.X + Location.X, NoteManager.Selection.Y + Location.Y, NoteManager.Selection.Width, NoteManager.Selection.Height);
                clip = new NativeMethods.RECT(rect);
            }
            NativeMethods.ClipCursor(ref clip);
        }

        /// <summary>
        /// Keeps App's copy of the form origin in step with the window.
        /// </summary>
        private void NoteForm_LocationChanged(object sender, EventArgs e)
        {
            App.UpdateClientLocation(Location);
        }

        #region Note Menu

        /// <summary>
        /// Stores a reference to the active note and the point of its last press. Brush paste uses
        /// that point to offset the strokes.
        /// </summary>
        private void copyNoteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            App.NoteClipboard = NoteManager.ActivityNote;
            App.NoteClipboardPoint = NoteManager.ActivityNote.MouseDownPoint;
        }

        private void deletenoteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            delete_activite_note();
        }

        /// <summary>
        /// Makes a new note of the copied type with its color, width and bounds, then places it at
        /// the last right-click. Rectangles, ellipses and text are centered there: 80x40 at
        /// (300,200) lands at (260,180). An empty clipboard matches no branch.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (App.NoteClipboard is NoteRectangle)
            {
                var rectangle = new NoteRectangle();
                rectangle.PenWidth = App.NoteClipboard.PenWidth;
                rectangle.Color = App.NoteClipboard.Color;
                rectangle.Bounds = App.NoteClipboard.Bounds;
                rectangle.Location = new Point(MouseDownPosition.X - rectangle.Width / 2, MouseDownPosition.Y - rectangle.Height / 2);
                NoteManager.ActivityNote = rectangle;
            }
            else if (App.NoteClipboard is NoteEllipse)
            {
                var ellipse = new NoteEllipse();
                ellipse.PenWidth = App.NoteClipboard.PenWidth;
                ellipse.Color = App.NoteClipboard.Color;
                ellipse.Bounds = App.NoteClipboard.Bounds;
                ellipse.Location = new Point(MouseDownPosition.X - ellipse.Width / 2, MouseDownPosition.Y - ellipse.Height / 2);
                NoteManager.ActivityNote = ellipse;
            }
            else if (App.NoteClipboard is NoteBrush)
            {
                var source = App.NoteClipboard as NoteBrush;
                var brush = new NoteBrush
                {
                    PenWidth = App.NoteClipboard.PenWidth,
                    Color = App.NoteClipboard.Color,
                    Bounds = App.NoteClipboard.Bounds,
                    Location = PointDel(MouseDownPosition, App.NoteClipboardPoint)
                };
                // The path list is copied into a new array before being given to the new brush.
                var paths = new GraphicsPath[source.PathList.Count];
                source.PathList.CopyTo(paths);
                brush.SetPathList(paths);
                NoteManager.ActivityNote = brush;
            }
            else if (App.NoteClipboard is NoteArrow)
            {
                var source = App.NoteClipboard as NoteArrow;
                var arrow = new NoteArrow();
                arrow.PenWidth = App.NoteClipboard.PenWidth;
                arrow.Color = App.NoteClipboard.Color;
                arrow.Bounds = App.NoteClipboard.Bounds;
                arrow.Begin = source.Begin;
                arrow.End = source.End;
                // The segment's midpoint moves to the click. Example: Begin (10,10), End (50,30),
                // click (200,200): midpoint (30,20), offset (170,180), giving (180,190) to
                // (220,210).
                Point offset = new Point(MouseDownPosition.X - (arrow.Begin.X + arrow.End.X) / 2, MouseDownPosition.Y - (arrow.Begin.Y + arrow.End.Y) / 2);
                arrow.Begin = new Point(arrow.Begin.X + offset.X, arrow.Begin.Y + offset.Y);
                arrow.End = new Point(arrow.End.X + offset.X, arrow.End.Y + offset.Y);
                NoteManager.ActivityNote = arrow;
            }
            else if (App.NoteClipboard is NoteLine)
            {
                var source = App.NoteClipboard as NoteLine;
                var line = new NoteLine();
                line.PenWidth = App.NoteClipboard.PenWidth;
                line.Color = App.NoteClipboard.Color;
                line.Bounds = App.NoteClipboard.Bounds;
                line.Begin = source.Begin;
                line.End = source.End;
                Point offset = new Point(MouseDownPosition.X - (line.Begin.X + line.End.X) / 2, MouseDownPosition.Y - (line.Begin.Y + line.End.Y) / 2);
                line.Begin = new Point(line.Begin.X + offset.X, line.Begin.Y + offset.Y);
                line.End = new Point(line.End.X + offset.X, line.End.Y + offset.Y);
                NoteManager.ActivityNote = line;
            }
            else if (App.NoteClipboard is NoteText)
            {
                var text = new NoteText();
                text.PenWidth = App.NoteClipboard.PenWidth;
                text.Color = App.NoteClipboard.Color;
                text.Bounds = App.NoteClipboard.Bounds;
                text.Text = App.NoteClipboard.Text;
                text.Location = new Point(MouseDownPosition.X - text.Width / 2, MouseDownPosition.Y - text.Height / 2);
                NoteManager.ActivityNote = text;
            }
        }

        /// <summary>
        /// Paste is enabled only when a note has been copied, and the font entry and its separator
        /// appear only for text notes.
        /// </summary>
        private void noteContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            pasteToolStripMenuItem1.Enabled = App.NoteClipboard != NoteObject.Empty;
            if (NoteManager.ActivityNote is NoteText)
            {
                NoteTextFontToolStripMenuItem.Visible = true;
                toolStripSeparator6.Visible = true;
            }
            else
            {
                NoteTextFontToolStripMenuItem.Visible = false;
                toolStripSeparator6.Visible = false;
            }
        }

        /// <summary>
        /// Component-wise difference of two points; PointAdd below is the sum.
        /// </summary>
        public Point PointDel(Point a, Point b)
        {
            return new Point(a.X - b.X, a.Y - b.Y);
        }

        public Point PointAdd(Point a, Point b)
        {
            return new Point(a.X + b.X, a.Y + b.Y);
        }

        private void sendToBackToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes the active note to NoteManager.SendToBack to change its paint order.
            NoteManager.SendToBack(NoteManager.ActivityNote);
        }

        private void bringToFrontToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NoteManager.BringToFront(NoteManager.ActivityNote);
        }

        /// <summary>
        /// Opens a font dialog seeded with the text note's font and applies the choice only on OK.
        /// The menu shows this entry only for text notes.
        /// </summary>
        private void NoteTextFontToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dialog = new FontDialog();
            dialog.Font = (NoteManager.ActivityNote as NoteText).Font;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                (NoteManager.ActivityNote as NoteText).Font = dialog.Font;
            }
        }

        #endregion

        #region More Menu

        private void savetobasd64ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copies a PNG data URI of the composition, then exits.
            Clipboard.SetText("data:image/png;base64," + Img2Base64(GetLastImage()));
            Application.Exit();
        }

        private void shortcutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // TopMost is dropped so the browser window opened by Process.Start can appear above
            // the overlay.
            TopMost = false;
            System.Diagnostics.Process.Start("https://www.telnevel.example/cutter/shortcut/?lang=" + Lang.Language);
        }

        private void supportCenterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TopMost = false;
            System.Diagnostics.Process.Start("https://www.telnevel.example/cutter/comment/?lang=" + Lang.Language);
        }

        private void showDonateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TopMost = false;
            System.Diagnostics.Process.Start("https://www.telnevel.example/cutter/show_donate/?lang=" + Lang.Language);
        }

        /// <summary>
        /// Reuses the QR dialog with an empty caption and no QR image.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowQrCodeForm("", null, "https://www.telnevel.example");
        }

        /// <summary>
        /// The chosen path goes into App.filename, which the server's file route streams to the
        /// phone.
        /// </summary>
        private void fileToMobileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Title = Lang.t("SelectTransferFile");
            dialog.Filter = Lang.t("AllFilesFilter");
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                App.filename = dialog.FileName;
                show_qr_code(true);
            }
        }

        private void 设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens settings modally; values such as auto-save are read again at the next save.
            var setting = new Setting();
            setting.ShowDialog();
        }

        /// <summary>
        /// On first use, a confirmation is shown and its acceptance stored in the ini file;
        /// declining brings the overlay back. The overlay stays hidden while LongImage builds an
        /// image from the selection bounds, which is then passed to Save.
        /// </summary>
        private void longImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Hide();
            if (!IniFile.ReadBoolValue("Tutorial", "LongImage", false))
            {
                if (MessageBox.Show(Lang.t("LongImageBetaPrompt"), Lang.t("PromptTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                {
                    Show();
                    return;
                }
                IniFile.WriteBoolValue("Tutorial", "LongImage", true);
            }
            Bitmap longImage = LongImage.GetImage(NoteManager.Selection.Bounds);
            Save(longImage);
            // A save ends the session (auto-save exits after its tip, the dialog at once); the
            // overlay comes back only when nothing was saved.
            if (!IsDisposed && !(AppSetting.AutoSaveEnable && longImage != null))
            {
                Show();
            }
        }

        /// <summary>
        /// Same floating-viewer path as the double-click. A non-OK result sets _mExit, after which
        /// releases are ignored.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var show = new ShowForm();
            Hide();
            if (show.ShowImage(GetLastImage(), PointToScreen(NoteManager.Selection.Location)) != DialogResult.OK)
            {
                _mExit = true;
            }
            else
            {
                Show();
            }
            show.Dispose();
        }

        private void ToolType_OnClipsEnter(object sender, EventArgs e)
        {
        }

        private void donateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Drops TopMost so the opened page can come to the front, then records the event.
            TopMost = false;
            System.Diagnostics.Process.Start("https://www.telnevel.example/donate/?lang=" + Lang.Language);
            TelemetryClient.Track("donate_link_opened");
        }

        #endregion
    }
}
