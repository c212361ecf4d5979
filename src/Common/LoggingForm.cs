/*
 * A form that hosts a caller-supplied TextBox, sized to fill its client area inside a margin, and
 * can move itself to the bottom-right or top-right corner of the working area of the screen it is
 * on.
 */
using System;
using System.Windows.Forms;

namespace BRATEVEL.Common
{
    public partial class LoggingForm : Form
    {
        public LoggingForm()
        {
            InitializeComponent();
        }

        private void LoggingForm_Load(object sender, EventArgs e)
        {
        }

        public void SetTextBox(TextBox LoggingTextBox, int Margin)
        {
            this.Controls.Add(LoggingTextBox);
            LoggingTextBox.Left = Margin;
            LoggingTextBox.Top = Margin;
            // With Margin 10 and the 800-wide client area, the box is 780 wide, leaving 10 pixels
            // on each side.
            LoggingTextBox.Width = ClientSize.Width - 2 * Margin;
            LoggingTextBox.Height = ClientSize.Height - 2 * Margin;
        }

        public void MoveToBottomRight()
        {
            Screen screen = Screen.FromControl(this);
            this.Top = screen.WorkingArea.Bottom - this.Height;
            this.Left = screen.WorkingArea.Right - this.Width;
        }

        public void MoveToTopRight()
        {
            Screen screen = Screen.FromControl(this);
            this.Top = screen.WorkingArea.Top;
            this.Left = screen.WorkingArea.Right - this.Width;
        }
    }
}
