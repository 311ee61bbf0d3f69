extern alias shot;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using App = shot::telnevel.App;
using NoteManager = shot::telnevel.NoteManager;

namespace telnevel.Tests
{
    public class OverlayTests
    {
        [Fact]
        public void S1_StartShowsTheCaptureDimmedOverEveryScreen()
        {
            using (TestSupport.ShowBackdrop(Color.White, new Rectangle(0, 0, 300, 200)))
            using (var overlay = Overlay.Start("[UserSetting]", "SelectedPenWidth=5", "SelectedColor=#00FF00"))
            {
                Assert.Equal(SystemInformation.VirtualScreen, overlay.Bounds);
                Assert.True(overlay.TopMost);
                using (Bitmap shown = overlay.Screen())
                {
                    Assert.Equal(Color.White.ToArgb(), App.AllScreenBitmap.GetPixel(50, 50).ToArgb());
                    Assert.InRange(shown.GetPixel(50, 50).R, 125, 129);
                }
                var tools = overlay.Part<shot::telnevel.NoteDrawTypeControl>("ToolType");
                Assert.Equal(5f, tools.SelectedPenWidth);
                Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), tools.SelectedColor.ToArgb());
            }
        }
    }
}
