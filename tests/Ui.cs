using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DelayedStartupTool.Tests
{
    /// <summary>
    /// Drives the program's own forms as a user would: private handlers through reflection, and
    /// each modal dialog (message box, file dialog, edit form) answered in turn, from a timer that
    /// ticks inside the dialog's own loop.
    /// </summary>
    static class Ui
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, Any).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Any).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Any).SetValue(target, value);
        }

        /// <summary>
        /// Runs act; each modal dialog it opens goes to the next answer, and one past the answers
        /// is cancelled. Returns the text of every dialog shown (a message box's message).
        /// </summary>
        public static List<string> Answering(Action act, params Action<Form>[] answers)
        {
            var shown = new List<string>();
            Form answered = null;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && f != answered);
                if (dialog == null)
                    return;
                answered = dialog;
                FieldInfo message = dialog.GetType().GetField("msgbox_text", Any);
                shown.Add(message != null ? (string)message.GetValue(dialog) : dialog.Text);
                if (shown.Count <= answers.Length)
                    answers[shown.Count - 1](dialog);
                else
                    dialog.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            try
            {
                act();
            }
            finally
            {
                timer.Dispose();
            }
            return shown;
        }

        public static Action<Form> Press(DialogResult result)
        {
            return dialog => dialog.DialogResult = result;
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found)
                    yield return found;
                foreach (T inner in All<T>(child))
                    yield return inner;
            }
        }

        public static void Click(Form dialog, string buttonText)
        {
            All<Button>(dialog).First(b => b.Text == buttonText).PerformClick();
        }

        /// <summary>
        /// Opens the main window as the program does, with its files in dir instead of beside the
        /// test host.
        /// </summary>
        public static Form1 OpenMain(string dir, params Action<Form>[] answers)
        {
            var form = new Form1();
            Set(form, "configFilePath", Path.Combine(dir, "config.json"));
            Set(form, "settingsFilePath", Path.Combine(dir, "settings.json"));
            Set(form, "startupBatPath", Path.Combine(dir, "DelayedStartup.bat"));
            Answering(form.Show, answers);
            return form;
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// An executable script in its own folder under dir that appends "name args folder" to
        /// dir/log.
        /// </summary>
        public static string Script(string dir, string name)
        {
            string folder = Directory.CreateDirectory(Path.Combine(dir, name)).FullName;
            string path = Path.Combine(folder, name + ".sh");
            File.WriteAllText(path, "#!/bin/sh\necho \"" + name + " $* $(pwd)\" >> " + Path.Combine(dir, "log") + "\n");
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        /// <summary>Runs the thread's message loop for a while, so that the forms' timers tick.</summary>
        public static void Pump(int milliseconds)
        {
            var context = new ApplicationContext();
            var timer = new System.Windows.Forms.Timer { Interval = milliseconds };
            timer.Tick += (s, e) => context.ExitThread();
            timer.Start();
            Application.Run(context);
            timer.Dispose();
        }

        /// <summary>Waits for dir/log to hold count lines, pumping the window's messages.</summary>
        public static string[] Log(string dir, int count, int seconds = 15)
        {
            string log = Path.Combine(dir, "log");
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds && (!File.Exists(log) || File.ReadAllLines(log).Length < count))
                Pump(100);
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        public static void WriteConfig(string path, params StartupItem[] items)
        {
            File.WriteAllText(path, JsonHelper.SerializeItems(items.ToList()));
        }
    }
}
