namespace Ralviro.Crm.Tools.Tests
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Collections.Generic;

    using Xunit;

    /// <summary>
    /// Drives the program's windows as a user does: it clicks, and answers the dialogs that come
    /// up in turn, each with the next step. A dialog that no step is left for is closed and fails
    /// the test, so that a test never waits on a dialog.
    /// </summary>
    internal static class Ui
    {
        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static void Click(object owner, string menuItem, params Action<Form>[] steps)
        {
            Run(() => Get<ToolStripItem>(owner, menuItem).PerformClick(), steps);
        }

        public static void Run(Action action, params Action<Form>[] steps)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            List<Form> before = Application.OpenForms.Cast<Form>().ToList();
            Form answered = null;
            Exception failure = null;
            Timer timer = null;

            // a timer doesn't tick again while its handler runs, and a step's click may open a
            // dialog of its own, so each step is run from a new timer
            Action watch = null;
            watch = delegate
            {
                timer = new Timer();
                timer.Interval = 100;
                timer.Tick += delegate(object sender, EventArgs e)
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible && !before.Contains(form));
                    if (top == null || top == answered)
                    {
                        return;
                    }

                    ((Timer)sender).Dispose();
                    answered = top;
                    watch();
                    try
                    {
                        if (queue.Count == 0)
                        {
                            throw new InvalidOperationException("Unexpected dialog: " + top.GetType().Name + " " + top.Text);
                        }

                        queue.Dequeue()(top);
                    }
                    catch (Exception ex)
                    {
                        failure = failure ?? ex;
                        top.Close();
                    }
                };
                timer.Start();
            };

            watch();
            action();
            timer.Dispose();

            if (failure != null)
            {
                throw failure;
            }

            Assert.Empty(queue);
        }

        /// <summary>
        /// Types the path into the file dialog's file name box, which has the focus, and clicks Open.
        /// </summary>
        public static Action<Form> OpenFile(string path)
        {
            return dialog =>
            {
                dialog.ActiveControl.Text = path;
                dialog.Controls.OfType<Button>().First(button => button.Text == "Open").PerformClick();
            };
        }

        public static void CloseErrorBox(Form box)
        {
            Assert.Contains("MessageBox", box.GetType().Name);
            box.Close();
        }
    }
}
