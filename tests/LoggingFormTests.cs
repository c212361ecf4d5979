/*
 * Checks that LoggingForm docks a text box with an even margin and moves itself into the corners
 * of the screen working area. The corner checks are made against the working area of the screen
 * the form is on.
 */
using System.Drawing;
using System.Windows.Forms;
using BRATEVEL.Common;
using Xunit;

namespace BRATEVEL.Tests
{
    public class LoggingFormTests
    {
        [Fact]
        public void HoldsTheTextBoxAndMovesToTheRightCorners()
        {
            using (LoggingForm form = new LoggingForm())
            {
                TextBox textBox = new TextBox() { Multiline = true };
                form.SetTextBox(textBox, 8);
                Assert.Same(form, textBox.Parent);
                // A margin of 8 on each side leaves the client width and height reduced by 16.
                Assert.Equal(new Rectangle(8, 8, form.ClientSize.Width - 16, form.ClientSize.Height - 16), textBox.Bounds);

                // The working area excludes the taskbar, so the corners are compared with it
                // rather than with the full screen bounds.
                Rectangle area = Screen.FromControl(form).WorkingArea;
                form.MoveToBottomRight();
                Assert.Equal(area.Right, form.Right);
                Assert.Equal(area.Bottom, form.Bottom);

                form.MoveToTopRight();
                Assert.Equal(area.Right, form.Right);
                Assert.Equal(area.Top, form.Top);
            }
        }
    }
}
