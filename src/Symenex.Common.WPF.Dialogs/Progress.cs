/*
 * Shows a progress window on its own STA thread and hands the caller a context for talking to that
 * window. The caller blocks only until the window is shown, its thread fails, or five seconds
 * pass. After that, status updates and the close are posted to the window's thread, and Cancel
 * clicks come back as CancelClicked on that same thread. The Form reference is the one piece of
 * state the two threads share.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Symenex.Common.WPF.Dialogs
{
    /// <summary>
    /// INTERFACE: IProgressContext
    /// USAGE: A running progress window: its status text, its Cancel button and its end.
    /// </summary>
    public interface IProgressContext
    {
        event EventHandler CancelClicked;
        void UpdateStatus(string status);
        void Finish();
    }

    /// <summary>
    /// CLASS: Progress
    /// USAGE: Shows a progress window with a status line and a Cancel button on a thread of its own,
    /// so it stays responsive while the caller's thread is busy with the analysis.
    /// </summary>
    public static class Progress
    {
        public static IProgressContext StartProgressOnSeparateThread(int intMinimum, int intMaximum, bool boolIndeterminate, bool boolCancelable)
        {
            ProgressContext context = new ProgressContext();
            ManualResetEvent shown = new ManualResetEvent(false);
            // Form is set inside this thread, so until the thread runs, or if building the form
            // throws, the context's Form stays null; RunOnWindow allows for that.
            Thread thread = new Thread(() =>
            {
                try
                {
                    context.Form = new ProgressForm(intMinimum, intMaximum, boolIndeterminate, boolCancelable);
                    context.Form.Cancel.Click += (s, e) => context.RaiseCancelClicked();
                    // Setting shown when the window first appears releases the caller's wait.
                    context.Form.Shown += (s, e) => shown.Set();
                    Application.Run(context.Form);
                }
                catch (Exception)
                {
                    // No display to show the window on: the analysis runs without it.
                }
                finally
                {
                    // Also set when the message loop ends or the window could not be built, so the
                    // caller does not wait out the full timeout for a window that will never
                    // appear.
                    shown.Set();
                }
            });
            thread.IsBackground = true;
            // Windows Forms needs a single-threaded apartment on the thread that owns its windows.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // After five seconds the caller goes on whether or not the window is up, so its first
            // updates may be dropped.
            shown.WaitOne(5000);
            return context;
        }

        private class ProgressContext : IProgressContext
        {
            public ProgressForm Form;

            public event EventHandler CancelClicked;

            /// <summary>
            /// Runs on the window's thread from the Cancel button's Click, so CancelClicked
            /// handlers run there too, not on the caller's thread.
            /// </summary>
            public void RaiseCancelClicked()
            {
                Form.Status.Text = "Canceling...";
                EventHandler handler = CancelClicked;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            public void UpdateStatus(string status)
            {
                RunOnWindow(() => Form.Status.Text = status);
            }

            public void Finish()
            {
                RunOnWindow(() => Form.Close());
            }

            private void RunOnWindow(Action action)
            {
                try
                {
                    // Without a handle, or once the form is disposed, the action is dropped rather
                    // than queued, so status updates sent before the window shows or after it
                    // closes are lost.
                    if (Form != null && Form.IsHandleCreated && !Form.IsDisposed)
                    {
                        Form.BeginInvoke(action);
                    }
                }
                catch (InvalidOperationException)
                {
                    // The window has already closed.
                }
            }
        }

        private class ProgressForm : Form
        {
            public readonly Label Status = new Label { Dock = DockStyle.Top, Height = 40, Text = string.Empty };
            public readonly Button Cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom };

            public ProgressForm(int intMinimum, int intMaximum, bool boolIndeterminate, bool boolCancelable)
            {
                Text = "Processing";
                Width = 360;
                Height = 150;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterScreen;
                TopMost = true;
                // Math.Max keeps Maximum at least Minimum: given 10 and 5, the bar spans 10 to 10.
                ProgressBar bar = new ProgressBar { Dock = DockStyle.Top, Minimum = intMinimum, Maximum = Math.Max(intMinimum, intMaximum) };
                bar.Style = boolIndeterminate ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
                Cancel.Enabled = boolCancelable;
                Controls.Add(Cancel);
                Controls.Add(bar);
                Controls.Add(Status);
            }
        }
    }
}
