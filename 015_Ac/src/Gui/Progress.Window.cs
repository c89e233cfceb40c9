// The maker's static progress window (Ac.Gui.Forms.Progress): a small modeless form with a
// comment, a bar and a cancel button that sets WasTerminatedByUser.
using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    public static partial class Progress
    {
        /// <summary>
        /// One window at a time: Show closes any open one before building a new one, and each
        /// setter does nothing while its control is still null.
        /// </summary>
        static Form _form;
        static Label _comment;
        static ProgressBar _bar;
        static Button _cancel;

        public static bool IsShown => _form != null;
        public static bool IsVisible => _form != null && _form.Visible;
        public static bool WasTerminatedByUser { get; private set; }

        public static void Show(bool showCancel) => Show("", showCancel);

        public static void Show(string caption, bool showCancel)
        {
            Hide();
            // Reset on each show, so a cancel from an earlier run does not carry over.
            WasTerminatedByUser = false;
            _form = new Form { Text = caption, Width = 420, Height = 140, FormBorderStyle = FormBorderStyle.FixedToolWindow, ShowInTaskbar = false };
            _comment = new Label { Dock = DockStyle.Top, Height = 40 };
            _bar = new ProgressBar { Dock = DockStyle.Top };
            _cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, Visible = showCancel };
            // Cancel only sets the flag; the running work must poll WasTerminatedByUser and stop
            // itself.
            _cancel.Click += (s, e) => WasTerminatedByUser = true;
            // Docking runs in reverse collection order, so the comment sits on top, the bar
            // beneath it and the button at the bottom.
            _form.Controls.AddRange(new Control[] { _cancel, _bar, _comment });
            // A modeless Show returns at once, and the caller goes on with its work on the same
            // thread.
            _form.Show();
        }

        public static void Hide() => Hide(false);

        public static void Hide(bool refresh)
        {
            _form?.Close();
            _form = null;
        }

        public static void SetComment(string comment) { if (_comment != null) _comment.Text = comment; Application.DoEvents(); }
        public static void ProgressMargue() { if (_bar != null) _bar.Style = ProgressBarStyle.Marquee; }
        /// <summary>
        /// Switches from marquee back to blocks. For example, ProgressInit(3) followed by three
        /// ProgressNext calls fills the bar, and any further calls stop at the maximum.
        /// </summary>
        public static void ProgressInit(int count) { if (_bar != null) { _bar.Style = ProgressBarStyle.Blocks; _bar.Maximum = count; _bar.Value = 0; } }
        public static void ProgressNext() { if (_bar != null && _bar.Value < _bar.Maximum) _bar.Value++; }
        public static void ShowCancelButton() { if (_cancel != null) _cancel.Visible = true; }
        public static void HideCancelButton() { if (_cancel != null) _cancel.Visible = false; }
        public static void BringToFront() => _form?.BringToFront();
    }
}
