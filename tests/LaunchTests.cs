using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DelayedStartupTool.Tests
{
    /// <summary>
    /// The launch bar, started as the startup shortcut and the 测试 button start it: this exe with
    /// /launch [/hidden], reading the config.json beside it.
    /// </summary>
    public class LaunchTests : IDisposable
    {
        private readonly string dir = Ui.NewDir();
        private readonly string exe = typeof(SplashForm).Assembly.Location;

        private string ExeConfig => Path.Combine(Path.GetDirectoryName(exe), "config.json");

        public void Dispose()
        {
            File.Delete(ExeConfig);
        }

        private Process Launch(string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(exe, arguments) { UseShellExecute = false });
            Assert.True(process.WaitForExit(20000), "the launch did not end by itself");
            return process;
        }

        /// <summary>Two scripts in folders of their own, delays 1 and 0, the first with arguments.</summary>
        private string[] WriteTwoItems()
        {
            string first = Ui.Script(dir, "first");
            string second = Ui.Script(dir, "second");
            Ui.WriteConfig(ExeConfig, new StartupItem(first, 1, "", "a b"), new StartupItem(second, 0, "第二"));
            return new[] { "first a b " + Path.GetDirectoryName(first), "second  " + Path.GetDirectoryName(second) };
        }

        [Fact]
        public void LaunchStartsEachItemInTurnWithItsArgumentsInItsFolderThenCloses()
        {
            string[] expected = WriteTwoItems();

            Assert.Equal(0, Launch("/launch").ExitCode);
            Assert.Equal(expected, Ui.Log(dir, 2, 1));
        }

        [Fact]
        public void HiddenLaunchDoesTheSameAndEndsAtOnceWithoutItems()
        {
            string[] expected = WriteTwoItems();
            Assert.Equal(0, Launch("/launch /hidden").ExitCode);
            Assert.Equal(expected, Ui.Log(dir, 2, 1));

            File.WriteAllText(ExeConfig, "[]");
            var watch = Stopwatch.StartNew();
            Assert.Equal(0, Launch("/launch /hidden").ExitCode);
            File.Delete(ExeConfig);
            Assert.Equal(0, Launch("/launch /hidden").ExitCode);
            Assert.True(watch.Elapsed.TotalSeconds < 10);
        }

        [Fact]
        public void TrayExitStopsTheItemsNotYetStarted()
        {
            // The test host has no config.json beside it, so the items set here are the ones run.
            using (var splash = new SplashForm())
            {
                Ui.Set(splash, "startupItems", new[] { new StartupItem(Ui.Script(dir, "stopped"), 1) }.ToList());
                splash.Show();
                Ui.Call(splash, "TrayExit_Click", null, EventArgs.Empty);
                Ui.Pump(1500);

                Assert.Empty(Ui.Log(dir, 1, 0));
                Assert.True(splash.IsDisposed || !splash.Visible);
            }
        }
    }
}
