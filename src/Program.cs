using System;
using System.Linq;
using System.Windows.Forms;

namespace DelayedStartupTool
{
    static class Program
    {
        /// <summary>
        ///     应用程序的主入口点
        ///     无参数：主窗口；/launch：启动条；/launch /hidden：仅托盘图标
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (!args.Contains("/launch"))
            {
                Application.Run(new Form1());
            }
            else if (!args.Contains("/hidden"))
            {
                Application.Run(new SplashForm());
            }
            else
            {
                RunHidden(new SplashForm(true));
            }
        }

        /// <summary>
        /// A hidden SplashForm never loads, so it cannot be the main form: its message loop runs
        /// without one and ends when the form closes, even if it closed inside its constructor.
        /// </summary>
        static void RunHidden(SplashForm splash)
        {
            if (splash.IsDisposed || !splash.IsHandleCreated)
                return;
            splash.FormClosed += (s, e) => Application.ExitThread();
            splash.Disposed += (s, e) => Application.ExitThread();
            Application.Run();
        }
    }
}
