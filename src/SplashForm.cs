/*
 * Reads a list of startup items from config.json in the program's folder and launches them one
 * after another. It shows a small borderless, topmost bar with a per-item countdown and a
 * shrinking progress fill. Control runs from BeginLaunch to LoadStartupItems and then
 * StartNextItem, which either starts a one-second countdownTimer or launches at once. LaunchItem
 * then advances currentIndex, and ScheduleNext waits one second on gapTimer before calling
 * StartNextItem again. The shared isClosing flag lets the × label or the tray menu stop the timers
 * and skip any later launch. When the list is used up, empty or unreadable, FinishSplash removes
 * the tray icon and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace DelayedStartupTool
{
    public class SplashForm : Form
    {
        private Label lblTitle;
        private Label lblAppName;
        private Label lblTime;
        private Panel progressBarBack;
        private Panel progressBarFill;
        private Label closeBtn;

        /// <summary>
        /// Stays null when config.json is missing or fails to parse. currentIndex is the item being
        /// counted down or launched, and it only moves forward.
        /// </summary>
        private System.Collections.Generic.List<StartupItem> startupItems;
        private int currentIndex = 0;
        private Timer countdownTimer;
        private Timer gapTimer;
        /// <summary>
        /// Counts down from the current item's Delay, one step per countdownTimer tick.
        /// </summary>
        private int remainingSeconds;
        private NotifyIcon trayIcon;
        private ContextMenuStrip trayMenu;
        /// <summary>
        /// Set only by CloseSplash, and never reset. Every step of the launch chain checks it
        /// before continuing.
        /// </summary>
        private bool isClosing = false;

        private bool isHidden = false;

        [System.Runtime.InteropServices.DllImport("Gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(
        int nLeftRect, int nTopRect, int nRightRect, int nBottomRect,
        int nWidthEllipse, int nHeightEllipse);

        public SplashForm(bool hidden = false)
        {
            this.isHidden = hidden;
            InitializeComponent();
            if (this.isHidden)
            {
                // Load never fires for a hidden form, so the launch sequence starts here instead;
                // a visible form starts from SplashForm_Load.
                // The handle lets BeginLaunch defer with BeginInvoke and Close end Program's loop.
                CreateHandle();
                BeginLaunch();
            }
        }

        /// <summary>
        /// Forcing false keeps a hidden form invisible even when the message loop or
        /// StartNextItem's Show asks for visibility.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (isHidden)
            {
                base.SetVisibleCore(false);
            }
            else
            {
                base.SetVisibleCore(value);
            }
        }

        /// <summary>
        /// AutoScaleMode is None, so these sizes are fixed design pixels, and the rounded Region is
        /// built once from them. The close label stays hidden until the mouse moves over the form.
        /// MouseLeave hides it only when the cursor has really left the client area, because moving
        /// onto the child label also raises the form's MouseLeave.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.FormBorderStyle = FormBorderStyle.None;
            this.TopMost = true;
            this.Width = 500;
            this.Height = 70;
            this.AutoScaleMode = AutoScaleMode.None;
            this.DoubleBuffered = true;
            this.ShowInTaskbar = false;
            this.BackColor = Color.FromArgb(45, 45, 48);
            this.ForeColor = Color.White;
            this.Region = System.Drawing.Region.FromHrgn(CreateRoundRectRgn(0, 0, this.Width, this.Height, 14, 14));
            
            PictureBox pb = new PictureBox();
            try {
                pb.Image = Properties.Resources.DelayedStartup.ToBitmap();
            } catch {
                pb.Image = null;
            }
            pb.Size = new System.Drawing.Size(26, 26);
            pb.SizeMode = PictureBoxSizeMode.StretchImage;
            pb.Location = new System.Drawing.Point(14, 9);
            pb.BackColor = Color.FromArgb(45, 45, 48);

            lblTitle = new Label();
            lblTitle.Text = "DelayedStartupTool...";
            lblTitle.Font = new Font("微软雅黑", 12F, FontStyle.Bold);
            lblTitle.Location = new Point(48, 10);
            lblTitle.Size = new Size(360, 22);
            lblTitle.ForeColor = Color.FromArgb(120, 210, 255);
            lblTitle.BackColor = Color.FromArgb(45, 45, 48);

            lblAppName = new Label();
            lblAppName.Text = "准备启动...";
            lblAppName.Font = new Font("微软雅黑", 10F);
            lblAppName.Location = new Point(48, 35);
            lblAppName.Size = new Size(360, 20);
            lblAppName.ForeColor = Color.FromArgb(200, 200, 205);
            lblAppName.BackColor = Color.FromArgb(45, 45, 48);

            lblTime = new Label();
            lblTime.Text = "";
            lblTime.Font = new Font("微软雅黑", 15F, FontStyle.Bold);
            lblTime.Location = new Point(this.Width - 82, 11);
            lblTime.Size = new Size(48, 26);
            lblTime.ForeColor = Color.FromArgb(120, 230, 160);
            lblTime.TextAlign = ContentAlignment.MiddleRight;
            lblTime.BackColor = Color.FromArgb(45, 45, 48);

            progressBarBack = new Panel();
            progressBarBack.Location = new Point(15, 58);
            progressBarBack.Size = new Size(this.Width - 30, 7);
            progressBarBack.BackColor = Color.FromArgb(55, 55, 60);
            progressBarBack.BorderStyle = BorderStyle.None;

            progressBarFill = new Panel();
            progressBarFill.Location = new Point(0, 0);
            progressBarFill.Size = new Size(0, progressBarBack.Height);
            progressBarFill.BackColor = Color.FromArgb(0, 150, 255);
            progressBarFill.BorderStyle = BorderStyle.None;

            progressBarBack.Controls.Add(progressBarFill);

            closeBtn = new Label();
            closeBtn.Text = "×";
            closeBtn.Font = new Font("微软雅黑", 15F, FontStyle.Bold);
            closeBtn.Size = new Size(24, 24);
            closeBtn.Location = new Point(this.Width - 30, 7);
            closeBtn.TextAlign = ContentAlignment.MiddleCenter;
            closeBtn.ForeColor = Color.FromArgb(170, 170, 170);
            closeBtn.BackColor = Color.FromArgb(45, 45, 48);
            closeBtn.Cursor = Cursors.Hand;
            closeBtn.Visible = false;

            closeBtn.Click += (s, e) => { CloseSplash(); };
            closeBtn.MouseEnter += (s, e) => {
                closeBtn.ForeColor = Color.White;
                closeBtn.BackColor = Color.FromArgb(232, 17, 35);
            };
            closeBtn.MouseLeave += (s, e) => {
                closeBtn.ForeColor = Color.FromArgb(170, 170, 170);
                closeBtn.BackColor = Color.FromArgb(45, 45, 48);
            };

            this.Controls.Add(pb);
            this.Controls.Add(lblTitle);
            this.Controls.Add(lblAppName);
            this.Controls.Add(lblTime);
            this.Controls.Add(progressBarBack);
            this.Controls.Add(closeBtn);
            closeBtn.BringToFront();

            this.MouseMove += (s, e) => {
                if (!isClosing) closeBtn.Visible = true;
            };
            closeBtn.MouseMove += (s, e) => {
                closeBtn.Visible = true;
            };
            this.MouseLeave += (s, e) => {
                Point pt = this.PointToClient(Cursor.Position);
                if (!this.ClientRectangle.Contains(pt)) closeBtn.Visible = false;
            };

            this.Load += new EventHandler(SplashForm_Load);

            this.ResumeLayout(false);
        }

        private void SplashForm_Load(object sender, EventArgs e)
        {
            BeginLaunch();
        }

        private void BeginLaunch()
        {
            InitializeTrayIcon();

            if (!this.isHidden)
            {
                using (Graphics g = this.CreateGraphics())
                {
                    // Converts the unscaled width to physical pixels. For example, at 144 DPI the
                    // scale is 1.5 and the 500-pixel width becomes 750.
                    float dpiScale = g.DpiX / 96f;
                    int windowWidthPx = (int)(this.Width * dpiScale);

                    Screen activeScreen = Screen.FromPoint(Cursor.Position);
                    int screenWorkingAreaWidthPx = activeScreen.WorkingArea.Width;
                    
                    // Centres the bar on the screen under the cursor, 15 scaled pixels below the
                    // working area's top. For example, with a 1920-wide work area at Left 0, left
                    // is (1920-750)/2 = 585 and top is 22.
                    int left = activeScreen.WorkingArea.Left + (screenWorkingAreaWidthPx - windowWidthPx) / 2;
                    int top = activeScreen.WorkingArea.Top + (int)(15 * dpiScale);
                    
                    this.Location = new Point(left, top);
                }
            }

            LoadStartupItems();
            currentIndex = 0;

            if (startupItems == null || startupItems.Count == 0)
            {
                // Queued instead of called directly, so the close runs from the message loop after
                // the constructor or Load handler has returned.
                this.BeginInvoke(new Action(FinishSplash));
                return;
            }

            StartNextItem();
        }

        private void InitializeTrayIcon()
        {
            trayMenu = new ContextMenuStrip();
            trayMenu.Items.Add("退出", null, TrayExit_Click);

            trayIcon = new NotifyIcon();
            try {
                trayIcon.Icon = Properties.Resources.DelayedStartup;
            } catch {
                trayIcon.Icon = System.Drawing.SystemIcons.Application;
            }
            trayIcon.ContextMenuStrip = trayMenu;
            trayIcon.Visible = true;
            trayIcon.Text = "延迟启动工具";
        }

        private void LoadStartupItems()
        {
            // If the file is absent, nothing is assigned and startupItems stays null, which
            // BeginLaunch treats as an empty list.
            string configPath = System.IO.Path.Combine(Application.StartupPath, "config.json");
            if (File.Exists(configPath))
            {
                try
                {
                    string json = File.ReadAllText(configPath, System.Text.Encoding.UTF8);
                    startupItems = JsonHelper.DeserializeItems(json);
                }
                catch (Exception ex)
                {
                    startupItems = null;
                    MessageBox.Show("加载配置失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void StartNextItem()
        {
            if (isClosing) return;

            if (currentIndex >= startupItems.Count)
            {
                FinishSplash();
                return;
            }

            // A hidden form skips Show; SetVisibleCore would suppress it anyway.
            if (!this.isHidden) this.Show();
            StartupItem item = startupItems[currentIndex];

            // Falls back to the bare file name when the item has no Comment.
            string appName = string.IsNullOrEmpty(item.Comment)
                ? System.IO.Path.GetFileName(item.FilePath)
                : item.Comment;

            lblTitle.Text = $"DelayedStartupTool... ({currentIndex + 1}/{startupItems.Count})";
            lblAppName.Text = $"正在启动: {appName}" ;

            remainingSeconds = item.Delay;

            // The fill starts full and shrinks as the countdown runs.
            progressBarFill.Width = progressBarBack.Width;

            // A zero or negative Delay launches immediately, with no timer.
            if (item.Delay > 0)
            {
                lblTime.Text = $"{item.Delay}s";
                countdownTimer = new Timer();
                countdownTimer.Interval = 1000;
                countdownTimer.Tick += CountdownTimer_Tick;
                countdownTimer.Start();
            }
            else
            {
                LaunchItem(item);
            }
        }

        private void CountdownTimer_Tick(object sender, EventArgs e)
        {
            remainingSeconds--;
            if (remainingSeconds > 0)
            {
                lblTime.Text = $"{remainingSeconds}s";

                // The width is proportional to the time left. With Delay 5 and a 470-pixel track,
                // the first tick leaves 4 seconds and a width of 376. The tick that reaches 0
                // launches instead, so the bar never draws empty.
                int fillWidth = (int)(progressBarBack.Width * ((double)remainingSeconds / startupItems[currentIndex].Delay));
                if (fillWidth < 0) fillWidth = 0;
                if (fillWidth > progressBarBack.Width) fillWidth = progressBarBack.Width;

                progressBarFill.Width = fillWidth;
            }
            else
            {
                // A fresh timer is created for each item, so this one is disposed before the
                // launch.
                countdownTimer.Stop();
                countdownTimer.Dispose();
                countdownTimer = null;

                LaunchItem(startupItems[currentIndex]);
            }
        }

        private void LaunchItem(StartupItem item)
        {
            if (isClosing) return;

            try
            {
                // Environment variables in the path are expanded. Shell execute lets
                // non-executable paths open with their associated program.
                string path = Environment.ExpandEnvironmentVariables(item.FilePath);
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = path;

                if (!string.IsNullOrEmpty(item.Arguments))
                {
                    psi.Arguments = item.Arguments;
                }
                // The working directory is the target's own folder. A bare file name gives an
                // empty folder, and the default directory is kept.
                string folder = System.IO.Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                {
                    psi.WorkingDirectory = folder;
                }
                psi.UseShellExecute = true;
                System.Diagnostics.Process.Start(psi);
            }
            catch
            {
            }

            // Advances whether or not the start succeeded, because start errors are swallowed
            // above.
            currentIndex++;

            // Checked again so that no gap timer is created once a close has begun.
            if (isClosing) return;

            ScheduleNext();
        }

        private void ScheduleNext()
        {
            if (this.isClosing) return;

            if (currentIndex < startupItems.Count)
            {
                // Each gap timer fires once, disposes itself and clears the field before the next
                // item starts. That field is what CloseSplash and FinishSplash look for.
                gapTimer = new Timer();
                gapTimer.Interval = 1000;
                gapTimer.Tick += (s, e) =>
                {
                    gapTimer.Stop();
                    gapTimer.Dispose();
                    gapTimer = null;
                    if (!isClosing) StartNextItem();
                };
                gapTimer.Start();
            }
            else
            {
                FinishSplash();
            }
        }

        /// <summary>
        /// The isClosing guard makes repeated clicks or tray exits harmless. Stopping both timers
        /// means no tick can launch another item after this point.
        /// </summary>
        private void CloseSplash()
        {
            if (isClosing) return;
            isClosing = true;

            if (countdownTimer != null)
            {
                countdownTimer.Stop();
                countdownTimer.Dispose();
                countdownTimer = null;
            }
            if (gapTimer != null)
            {
                gapTimer.Stop();
                gapTimer.Dispose();
                gapTimer = null;
            }

            FinishSplash();
        }

        /// <summary>
        /// Reached both at the natural end and from CloseSplash. Disposing the tray icon here
        /// removes it from the notification area before the form closes.
        /// </summary>
        private void FinishSplash()
        {
            if (gapTimer != null)
            {
                gapTimer.Stop();
                gapTimer.Dispose();
                gapTimer = null;
            }
            if (trayIcon != null)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }
            this.Close();
        }

        private void TrayExit_Click(object sender, EventArgs e)
        {
            CloseSplash();
        }

        /// <summary>
        /// Covers closes that do not pass through FinishSplash. The null check skips the icon if it
        /// was already disposed.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (trayIcon != null)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }
        }
    }
}
