/*
 * Main window of a tool that keeps an ordered list of programs, each with a delay in seconds, and
 * registers that list to run at logon. startupItems is the single in-memory list: the button, menu
 * and drag handlers change it, UpdateListBox copies it into listBoxFiles, RenderListRow draws each
 * row by indexing back into it, and SaveConfig writes it to config.json beside the executable. The
 * mode in settings.json decides what goes into the user's Startup folder: a generated batch file
 * ("bat"), or a shortcut that reruns this executable with /launch ("gui") or /launch /hidden
 * ("hidden"). On load, bat mode parses the existing batch file back into items and offers to
 * overwrite config.json when the two differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace DelayedStartupTool
{
    /// <summary>
    /// The Startup folder holds at most one artifact made by this form at a time. The bat path and
    /// the lnk path are each deleted whenever the other one is written, and also when the mode is
    /// switched.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Authoritative item list. listBoxFiles.Items holds the same objects in the same order,
        /// and the drawing code indexes this list with the list box row index, so every change here
        /// must be mirrored there through UpdateListBox or a matching swap.
        /// </summary>
        private List<StartupItem> startupItems = new List<StartupItem>();
        /// <summary>
        /// Lives next to the executable, so LoadConfig, SaveConfig, the load-time check and
        /// btnClear_Click all share one file per install location.
        /// </summary>
        private string configFilePath;
        /// <summary>
        /// Holds only the mode string, written as a quoted JSON string such as "bat" by
        /// SaveSettings.
        /// </summary>
        private string settingsFilePath;
        /// <summary>
        /// Per-user Startup folder. Both btnAddToStartup_Click and CheckStartupBatchOnLoad read and
        /// write this file with the GB2312 encoding.
        /// </summary>
        private string startupBatPath;
        /// <summary>
        /// Set while the post-test cooldown runs; btnTest_Click refuses a second test until
        /// ResetTestButton clears it.
        /// </summary>
        private bool isTesting = false;
        private System.Windows.Forms.Timer testTimer;
        /// <summary>
        /// Set once by Form1_FormClosing; TestTimer_Tick and the test error path check it so that
        /// nothing touches the UI of a form that is going away.
        /// </summary>
        private bool isClosing = false;
        /// <summary>
        /// One of "bat", "gui" or "hidden". LoadSettings overwrites the default before anything
        /// else reads it.
        /// </summary>
        private string startupMode = "gui"; // 默认图形界面
        /// <summary>
        /// Recomputed by UpdateListBox from the widest delay; the initial values only matter before
        /// the first call.
        /// </summary>
        private int delayColumnWidth = 55; // 默认值，会根据实际情况动态调整
        /// <summary>
        /// Number of digits in the largest delay. RenderListRow left-pads each delay with spaces to
        /// this width, so the seconds suffix lines up.
        /// </summary>
        private int delayDigits = 2; // 延迟时间的宽度（字符数）
        /// <summary>
        /// Pixel width of the row-number column, measured in UpdateListBox from the item count.
        /// </summary>
        private int orderColumnWidth = 24; // 序号列宽度
        /// <summary>
        /// Seconds left in the test cooldown. btnTest_Click sets it to 5 and TestTimer_Tick counts
        /// it down.
        /// </summary>
        private int testCountdown = 5; // 测试冷却倒计时

        private System.ComponentModel.IContainer components;
        private TextBox textBoxDelay;
        private Button btnAdd;
        private Button btnRemove;
        private Button btnMoveUp;
        private Button btnMoveDown;
        private Button btnClear;
        private Button btnSave;
        private Button btnAddToStartup;
        private Button btnRemoveFromStartup;
        private Button btnTest;
        private Button btnCreateShortcut;
        private Button btnOpenStartupFolder;
        private Button btnHelp;
        private Label labelDelay;
        private Label labelSeconds;
        private GroupBox groupBoxFiles;
        private GroupBox groupBoxDelay;
        private Button btnDelay3;
        private Button btnDelay6;
        private Button btnDelay10;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem menuItemEdit;
        private ToolStripMenuItem menuItemEditPath;
        private ToolStripMenuItem menuItemEditComment;
        private ToolStripMenuItem menuItemStartNow;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuItemCreateShortcutItem;
        private OpenFileDialog openFileDialog;
        private Button btnSettings;
        /// <summary>
        /// Custom list box that raises CustomDrawRow, LongPress and ItemMoved in addition to the
        /// usual ListBox events; all three are handled here.
        /// </summary>
        private DoubleBufferedListBox listBoxFiles;

        /// <summary>
        /// nShowCmd 1 is SW_SHOWNORMAL in every call below. The returned handle is never checked,
        /// so failures show up only as exceptions or as nothing happening.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// Turns a file system path into an absolute PIDL allocated with the COM task allocator.
        /// The int is an HRESULT, where a negative value means failure.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHParseDisplayName(string pszName, IntPtr pbc, out IntPtr ppidl, uint sfgaoIn, out uint psfgaoOut);

        /// <summary>
        /// Opens an Explorer window on pidlFolder and selects the cidl child items listed in apidl.
        /// With cidl 0 it just opens the folder.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, IntPtr[] apidl, uint dwFlags);

        /// <summary>
        /// Returns a pointer into the given PIDL at its last item ID, which is the child-relative
        /// ID. It allocates nothing and stays valid only while that PIDL is alive.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern IntPtr ILFindLastID(IntPtr pidl);

        /// <summary>
        /// Paths are fixed here, once; later code assumes configFilePath, settingsFilePath and
        /// startupBatPath never change during the form's lifetime.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;
            this.DoubleBuffered = true; // 减少重绘闪烁
            configFilePath = System.IO.Path.Combine(Application.StartupPath, "config.json");
            settingsFilePath = System.IO.Path.Combine(Application.StartupPath, "settings.json");
            startupBatPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "DelayedStartup.bat");
            
            // 启用拖放功能
            listBoxFiles.AllowDrop = true;
            // Rows can be painted through this event or through the standard DrawItem handler, and
            // both go to RenderListRow, so the two always draw the same layout.
            listBoxFiles.CustomDrawRow += ListBoxFiles_CustomDrawRow;
            listBoxFiles.LongPress += ListBoxFiles_LongPress;
        }

        /// <summary>
        /// Touch equivalent of the right-click path in listBoxFiles_MouseDown: it selects the
        /// pressed row before showing the menu, because every menu handler acts on SelectedIndex.
        /// </summary>
        private void ListBoxFiles_LongPress(object sender, DoubleBufferedListBox.LongPressEventArgs e)
        {
            // 长按时弹出右键菜单
            int index = listBoxFiles.IndexFromPoint(e.Location);
            // IndexFromPoint returns -1 for the empty area below the last row, so no menu opens
            // there.
            if (index >= 0)
            {
                listBoxFiles.SelectedIndex = index;
                contextMenuStrip.Show(listBoxFiles, e.Location);
            }
        }

        /// <summary>
        /// Forwards the custom control's paint request to RenderListRow, passing along its selected
        /// and focused flags.
        /// </summary>
        private void ListBoxFiles_CustomDrawRow(object sender, DoubleBufferedListBox.RowPaintEventArgs e)
        {
            RenderListRow(e.Graphics, e.Bounds, e.Index, e.Selected, e.Focused);
        }

        /// <summary>
        /// Order matters: the mode must be known before deciding whether to check the batch file,
        /// and the check may rewrite config.json, which LoadConfig then reads. So a "Yes" in the
        /// check is what ends up in the list.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            LoadSettings();
            if (startupMode == "bat")
            {
                // Only bat mode leaves a parseable file in the Startup folder; the shortcut modes
                // have nothing to compare against.
                CheckStartupBatchOnLoad();
            }
            LoadConfig();
            // Runs even when no config exists, so the buttons start disabled and the delay box
            // shows "0".
            UpdateControls();
            
            // 订阅项目移动事件（拖拽排序后自动同步列表和保存配置）
            listBoxFiles.ItemMoved += ListBoxFiles_ItemMoved;
        }

        /// <summary>
        /// Runs after the list box has finished a drag reorder. The same move is applied to
        /// startupItems so that index-based drawing matches what the user sees, and the result is
        /// saved immediately.
        /// </summary>
        private void ListBoxFiles_ItemMoved(object sender, ItemMovedEventArgs e)
        {
            // 索引无效或未移动时不处理
            if (startupItems == null || 
                e.OldIndex < 0 || e.NewIndex < 0 || 
                e.OldIndex >= startupItems.Count || e.NewIndex >= startupItems.Count ||
                e.OldIndex == e.NewIndex)
            {
                // Indexes are checked against startupItems rather than the list box, so an event
                // that does not fit the current list is ignored instead of throwing.
                return;
            }

            // 执行移动操作
            StartupItem item = startupItems[e.OldIndex];
            // NewIndex is the final position after the removal. For example, moving index 0 to 2
            // in [A,B,C] gives [B,C] and then [B,C,A].
            startupItems.RemoveAt(e.OldIndex);
            startupItems.Insert(e.NewIndex, item);

            // Saved before the rebuild, so a drag reorder persists even though other edits wait
            // for an explicit save.
            SaveConfig();
            UpdateListBox();

            if (e.NewIndex < listBoxFiles.Items.Count)
            {
                listBoxFiles.SelectedIndex = e.NewIndex;
                // Keeps one row above the moved item in view, where there is one, so the user can
                // see where it landed.
                listBoxFiles.TopIndex = Math.Max(0, e.NewIndex - 1);
            }
        }

        /// <summary>
        /// Stops the cooldown timer here, so no Tick can reach btnTest after the form begins
        /// closing.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            isClosing = true;
            if (testTimer != null)
            {
                testTimer.Stop();
                testTimer.Dispose();
                testTimer = null;
            }
        }

        /// <summary>
        /// Load-time self-check for bat mode. It parses DelayedStartup.bat with
        /// ParseStartupItemsFromBat and compares the result with config.json. If config.json is
        /// missing it offers to create it; if it differs it offers to overwrite it. Declining
        /// leaves both files untouched, and any read or parse error only produces a warning.
        /// </summary>
        private void CheckStartupBatchOnLoad()
        {
            if (File.Exists(startupBatPath))
            {
                try
                {
                    // Same code page btnAddToStartup_Click writes with; the Chinese marker lines
                    // must decode exactly for the parser's prefix checks to match.
                    string batContent = File.ReadAllText(startupBatPath, Encoding.GetEncoding("GB2312"));
                    List<StartupItem> batItems = ParseStartupItemsFromBat(batContent);

                    // A batch file with no start or call lines yields zero items and the check
                    // does nothing, even if config.json holds items.
                    if (batItems.Count > 0)
                    {
                        if (!File.Exists(configFilePath))
                        {
                            if (MessageBox.Show($"检测到启动文件夹中已有批处理文件，包含 {batItems.Count} 个启动项。\n\n是否根据该批处理文件初始化本地配置？", "启动自检", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                startupItems = batItems;
                                string json = JsonHelper.SerializeItems(startupItems);
                                File.WriteAllText(configFilePath, json, Encoding.UTF8);
                                MessageBox.Show("配置已更新", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        else
                        {
                            string localJson = File.ReadAllText(configFilePath, Encoding.UTF8);
                            List<StartupItem> localItems = JsonHelper.DeserializeItems(localJson) ?? new List<StartupItem>();

                            // Differences in order, delay, comment or arguments all count. Paths
                            // are compared as text, and the batch file holds expanded paths, so a
                            // stored path that still contains %VAR% never equals its batch
                            // counterpart.
                            if (!StartupItemsEqual(localItems, batItems))
                            {
                                int batCount = batItems.Count;
                                int localCount = localItems.Count;
                                
                                if (MessageBox.Show($"检测到启动批处理文件中的配置与本地配置不一致。\n\n批处理文件包含 {batCount} 个启动项，本地配置包含 {localCount} 个启动项。\n\n是否根据批处理文件更新本地配置？\n\n注意：这将覆盖当前的配置文件！", "启动自检", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    startupItems = batItems;
                                    string json = JsonHelper.SerializeItems(startupItems);
                                    File.WriteAllText(configFilePath, json, Encoding.UTF8);
                                    MessageBox.Show("配置已更新", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("读取启动批处理文件失败: " + ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Position-by-position comparison: same count and, at each index, the same path ignoring
        /// case, the same delay, and ordinally equal comment and arguments. Reordered but otherwise
        /// identical lists are unequal.
        /// </summary>
        private bool StartupItemsEqual(List<StartupItem> items1, List<StartupItem> items2)
        {
            if (items1.Count != items2.Count)
                return false;

            for (int i = 0; i < items1.Count; i++)
            {
                if (!string.Equals(items1[i].FilePath, items2[i].FilePath, StringComparison.OrdinalIgnoreCase) ||
                    items1[i].Delay != items2[i].Delay ||
                    !string.Equals(items1[i].Comment, items2[i].Comment) ||
                    !string.Equals(items1[i].Arguments, items2[i].Arguments))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reads back the layout written by GenerateBatContent as a small state machine. A "::
        /// 准备启动: " line sets the pending comment, an "echo 将在 N 秒后启动" line sets the pending delay,
        /// and a start or call line completes one item with them and then clears them. Lines it
        /// does not recognise clear the pending values, unless a delay has already been read.
        /// </summary>
        private List<StartupItem> ParseStartupItemsFromBat(string batContent)
        {
            List<StartupItem> items = new List<StartupItem>();
            // Splitting on both line endings and dropping blank lines makes the result independent
            // of how the file was saved; the AppendLine blank separators disappear here.
            string[] lines = batContent.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            
            int currentDelay = 0;
            string currentComment = string.Empty;
            // True between a delay line and the item's start line. It stops the countdown loop's
            // ping and ")" lines from wiping the delay already read.
            bool hasDelay = false;
            // Only a parse target. A failed TryParse sets it to 0 but leaves currentDelay and
            // hasDelay unchanged.
            int currentTimeout = 0;

            foreach (var l in lines)
            {
                var line = l.Trim();
                
                if (line.StartsWith(":: 准备启动: "))
                {
                    currentComment = line.Substring(":: 准备启动: ".Length);
                }
                else if (line.StartsWith("echo 将在 ") && line.Contains("秒后启动"))
                {
                    // 解析 "echo 将在 X 秒后启动..." 获取延迟时间
                    int startIndex = "echo 将在 ".Length;
                    // Example: "echo 将在 12 秒后启动..." gives startIndex at the "1", endIndex at the
                    // space before the seconds marker, and delayStr "12". A line without a number
                    // leaves startIndex >= endIndex, or a non-numeric string, and no delay.
                    int endIndex = line.IndexOf(" 秒后启动");
                    if (startIndex < endIndex)
                    {
                        string delayStr = line.Substring(startIndex, endIndex - startIndex);
                        if (int.TryParse(delayStr, out currentTimeout))
                        {
                            currentDelay = currentTimeout;
                            hasDelay = true;
                        }
                    }
                }
                else if (line.StartsWith("start \"") || line.StartsWith("call "))
                {
                    // Three command shapes are recognised. The first is start "" "C:\A\b.exe" -x:
                    // the path is read up to the closing quote at index 11 of the remainder,
                    // giving C:\A\b.exe with arguments "-x". The second is call path. The third is
                    // start "Name" /b "C:\x\s.bat", where the path is taken after the last " /b "
                    // sequence and stripped of quotes.
                    string filePath = string.Empty;
                    string arguments = string.Empty;
                    
                    if (line.StartsWith("start \"\" "))
                    {
                        // 格式: start "" "path" [arguments]
                        string remaining = line.Substring("start \"\" ".Length);
                        if (remaining.StartsWith("\""))
                        {
                            // Searches from index 1 to skip the opening quote; without a closing
                            // quote the whole remainder, quotes trimmed, becomes the path.
                            int endQuoteIndex = remaining.IndexOf('"', 1);
                            if (endQuoteIndex > 0)
                            {
                                filePath = remaining.Substring(1, endQuoteIndex - 1);
                                if (endQuoteIndex + 1 < remaining.Length)
                                {
                                    arguments = remaining.Substring(endQuoteIndex + 1).Trim();
                                }
                            }
                            else
                            {
                                filePath = remaining.Trim('"');
                            }
                        }
                        else
                        {
                            // Unquoted path: everything up to the first space is the path and the
                            // rest is the arguments, so a path containing spaces cannot be read
                            // back in this form.
                            string[] splitParts = remaining.Split(new[] { ' ' }, 2);
                            filePath = splitParts[0].Trim('"');
                            if (splitParts.Length > 1)
                            {
                                arguments = splitParts[1].Trim();
                            }
                        }
                    }
                    else if (line.StartsWith("call "))
                    {
                        // Takes the rest of the line as the path, with surrounding quotes trimmed;
                        // arguments are not separated in this shape.
                        filePath = line.Substring("call ".Length).Trim('"');
                    }
                    else if (line.Contains("\" /b \""))
                    {
                        // 格式: start "名称" /b "path"，bat/cmd 脚本的写法；路径是最后一个引号段
                        filePath = line.Substring(line.LastIndexOf("\" /b \"") + "\" /b \"".Length).Trim('"');
                    }

                    // 读到路径则添加到启动项，bat/cmd 脚本也一样
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // 计算备注：从 :: 准备启动 行提取，如果等于文件名则删除
                        string fileName = Path.GetFileName(filePath);
                        string comment = string.Empty;
                        // GenerateBatContent writes the file name when an item has no comment, so
                        // a marker equal to the file name (ignoring case) is read back as no
                        // comment. This keeps the round trip equal for items without comments.
                        if (!string.IsNullOrEmpty(currentComment) && !currentComment.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                        {
                            comment = currentComment;
                        }

                        // Paths come back exactly as written, which is the expanded form
                        // GenerateBatContent emits.
                        items.Add(new StartupItem(filePath, currentDelay, comment, arguments));

                        // 重置状态
                        currentDelay = 0;
                        // Clearing after each item keeps one item's comment or delay from carrying
                        // over to a later command that has no marker lines of its own.
                        currentComment = string.Empty;
                        hasDelay = false;
                    }
                }
                else if (!line.StartsWith("::") && !line.StartsWith("@") && !hasDelay && !string.IsNullOrEmpty(line) && 
                         !line.StartsWith("cd /d ") && !line.StartsWith("timeout ") && 
                         !line.StartsWith("for /l") && !line.StartsWith("echo "))
                {
                    // 如果读取到了其他指令，重置临时记录
                    currentDelay = 0;
                    // Header and trailer lines such as setlocal, title, color and the post-launch
                    // ping land here and clear the pending values. Comment, "@", cd, timeout, for
                    // and echo lines are skipped, and nothing is cleared while hasDelay is set.
                    currentComment = string.Empty;
                }
            }

            return items;
        }

        /// <summary>
        /// Replaces startupItems only when config.json exists; otherwise the list stays as it is,
        /// which may be what CheckStartupBatchOnLoad just set. Read or parse errors are shown and
        /// leave the current list.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                if (File.Exists(configFilePath))
                {
                    string json = File.ReadAllText(configFilePath, Encoding.UTF8);
                    // A file that deserializes to null becomes an empty list, so later code can
                    // rely on startupItems never being null.
                    startupItems = JsonHelper.DeserializeItems(json) ?? new List<StartupItem>();
                    UpdateListBox();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载配置失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes the whole list; callers choose when to persist, and only drag reorders, path and
        /// comment edits, btnSave_Click and btnAddToStartup_Click do so.
        /// </summary>
        private void SaveConfig()
        {
            try
            {
                string json = JsonHelper.SerializeItems(startupItems);
                File.WriteAllText(configFilePath, json, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存配置失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the bare quoted mode string. Any failure is swallowed and the "gui" default stays;
        /// an unrecognised value is kept as is, and the settings dialog would then have no option
        /// checked.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                if (File.Exists(settingsFilePath))
                {
                    string json = File.ReadAllText(settingsFilePath, Encoding.UTF8);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // Strips only the surrounding quotes, turning "\"bat\"" into "bat";
                        // surrounding whitespace or a newline would stay in the value.
                        startupMode = json.Trim('"');
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the mode wrapped in quotes, the format LoadSettings expects.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                File.WriteAllText(settingsFilePath, "\"" + startupMode + "\"", Encoding.UTF8);
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存设置失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds a modal mode picker in code. Pressing OK with a new mode deletes the artifact of
        /// the old mode (the batch file, or the shared shortcut for gui and hidden) and saves the
        /// new mode. The user then has to register again with btnAddToStartup_Click. Closing the
        /// dialog any other way changes nothing.
        /// </summary>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            using (Form settingsForm = new Form())
            {
                settingsForm.Text = "启动方式设置";
                settingsForm.Size = new Size(380, 195);
                // Scaling is turned off because every control is placed at fixed pixel coordinates
                // inside a fixed-size dialog.
                settingsForm.AutoScaleMode = AutoScaleMode.None;
                settingsForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                settingsForm.MaximizeBox = false;
                settingsForm.MinimizeBox = false;
                settingsForm.StartPosition = FormStartPosition.CenterParent;

                Label lblTitle = new Label();
                lblTitle.Text = "选择开机启动方式：";
                lblTitle.Font = new Font("微软雅黑", 10);
                lblTitle.Location = new Point(12, 12);
                lblTitle.Size = new Size(280, 23);

                RadioButton rbBat = new RadioButton();
                rbBat.Text = "命令行模式";
                rbBat.Font = new Font("微软雅黑", 10);
                rbBat.AutoSize = true;
                rbBat.Location = new Point(20, 40);
                // Each option is checked by direct comparison, so a stored mode outside the three
                // values leaves all of them unchecked.
                rbBat.Checked = (startupMode == "bat");

                RadioButton rbGui = new RadioButton();
                rbGui.Text = "图形界面";
                rbGui.Font = new Font("微软雅黑", 10);
                rbGui.AutoSize = true;
                rbGui.Location = new Point(140, 40);
                rbGui.Checked = (startupMode == "gui");

                RadioButton rbHidden = new RadioButton();
                rbHidden.Text = "隐藏启动";
                rbHidden.Font = new Font("微软雅黑", 10);
                rbHidden.AutoSize = true;
                rbHidden.Location = new Point(260, 40);
                rbHidden.Checked = (startupMode == "hidden");

                Label lblDesc = new Label();
                lblDesc.Text = GetModeDescription(startupMode);
                lblDesc.Font = new Font("微软雅黑", 9);
                lblDesc.ForeColor = Color.Gray;
                lblDesc.Location = new Point(12, 70);
                lblDesc.Size = new Size(350, 35);

                // The description follows the selection live; each handler acts only on the option
                // being checked, so the uncheck event of the other option does not overwrite it.
                rbBat.CheckedChanged += (s, args) => { if (rbBat.Checked) lblDesc.Text = GetModeDescription("bat"); };
                rbGui.CheckedChanged += (s, args) => { if (rbGui.Checked) lblDesc.Text = GetModeDescription("gui"); };
                rbHidden.CheckedChanged += (s, args) => { if (rbHidden.Checked) lblDesc.Text = GetModeDescription("hidden"); };

                Button btnOk = new Button();
                btnOk.Text = "确定";
                btnOk.Font = new Font("微软雅黑", 9);
                btnOk.Location = new Point(152, 115);
                btnOk.Size = new Size(75, 28);
                btnOk.BackColor = Color.FromArgb(64, 128, 255);
                btnOk.ForeColor = Color.White;
                btnOk.FlatStyle = FlatStyle.Flat;
                btnOk.FlatAppearance.BorderSize = 0;

                btnOk.Click += (s, args) =>
                {
                    // With no option checked the fall-through result is "bat".
                    string newMode = rbHidden.Checked ? "hidden" : (rbGui.Checked ? "gui" : "bat");
                    
                    if (newMode != startupMode)
                    {
                        // gui and hidden share DelayedStartup.lnk, so switching between those two
                        // also deletes the shortcut.
                        if (startupMode == "bat")
                        {
                            if (File.Exists(startupBatPath))
                                File.Delete(startupBatPath);
                        }
                        else
                        {
                            string startupShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "DelayedStartup.lnk");
                            if (File.Exists(startupShortcutPath))
                                File.Delete(startupShortcutPath);
                        }
                    }

                    // Saved even when unchanged; this is harmless because the same string is
                    // written back.
                    startupMode = newMode;
                    SaveSettings();
                    settingsForm.DialogResult = DialogResult.OK;
                    settingsForm.Close();
                };

                settingsForm.Controls.Add(lblTitle);
                settingsForm.Controls.Add(rbBat);
                settingsForm.Controls.Add(rbGui);
                settingsForm.Controls.Add(rbHidden);
                settingsForm.Controls.Add(lblDesc);
                settingsForm.Controls.Add(btnOk);

                settingsForm.ShowDialog();
            }
        }

        /// <summary>
        /// Anything that is not "bat" or "hidden" gets the graphical-mode text, matching how the
        /// rest of the form treats unknown modes.
        /// </summary>
        private string GetModeDescription(string mode)
        {
            if (mode == "bat")
            {
                return "命令行模式：使用 .bat 文件启动，会显示一个命令行窗口";
            }
            else if (mode == "hidden")
            {
                return "隐藏启动：完全静默运行，仅在托盘区显示图标，可右键退出";
            }
            else
            {
                return "图形界面：启动时显示美观的进度窗口";
            }
        }

        /// <summary>
        /// Rebuilds listBoxFiles from startupItems and recomputes the column widths that
        /// RenderListRow uses. It keeps the selection and scroll position across the rebuild as
        /// long as the old index still exists.
        /// </summary>
        private void UpdateListBox()
        {
            // 保存当前选中的索引和滚动位置
            int selectedIndex = listBoxFiles.SelectedIndex;
            int topIndex = listBoxFiles.TopIndex;

            // 计算最大延迟时间需要的宽度（用于对齐）
            if (startupItems.Count > 0)
            {
                // Delays are never negative here (the delay box accepts digits only), so starting
                // the maximum at 0 is enough.
                int maxDelay = 0;
                foreach (var item in startupItems)
                {
                    if (item.Delay > maxDelay)
                        maxDelay = item.Delay;
                }
                
                // 计算最大延迟时间的位数
                delayDigits = Math.Max(1, maxDelay.ToString().Length);
            }
            else
            {
                delayDigits = 1;
            }
            
            // 使用最大可能的延迟值（如 "99秒"）计算列宽
            string maxDelayStr = new string('9', delayDigits) + "秒";
            // The widest possible value for the current digit count is measured. For example, a
            // largest delay of 120 gives 3 digits, so "999秒" is measured and 6 pixels of padding
            // are added. The throwaway bitmap supplies a Graphics object without needing a control
            // handle.
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                delayColumnWidth = TextRenderer.MeasureText(g, maxDelayStr, listBoxFiles.Font).Width + 6;
                
                // 计算序号列宽度（例如 "01." 或 "100."）
                int orderDigits = Math.Max(1, startupItems.Count.ToString().Length);
                // orderDigits equals the length of Count, so nothing is actually padded. For 12
                // items the string "12." is measured, and the widest row number always has as many
                // digits as the count.
                string maxOrderStr = startupItems.Count.ToString().PadLeft(orderDigits, '0') + ".";
                orderColumnWidth = TextRenderer.MeasureText(g, maxOrderStr, listBoxFiles.Font).Width + 4;
            }

            // 抑制重绘以避免闪烁
            listBoxFiles.BeginUpdate();
            try
            {
                // Items.Clear resets SelectedIndex to -1, which is why the selection is captured
                // at the top and restored below.
                listBoxFiles.Items.Clear();

                foreach (var item in startupItems)
                {
                    listBoxFiles.Items.Add(item);
                }
            }
            finally
            {
                listBoxFiles.EndUpdate();
            }

            // 恢复选中状态和滚动位置
            if (selectedIndex >= 0 && selectedIndex < listBoxFiles.Items.Count)
            {
                // Restoring the index raises SelectedIndexChanged, which runs UpdateControls and
                // refreshes the delay box for the reselected item.
                listBoxFiles.SelectedIndex = selectedIndex;
                listBoxFiles.TopIndex = topIndex;
            }
        }

        /// <summary>
        /// Uses the comment when there is one, otherwise the file name. If that is empty too (for
        /// example, for a path ending in a separator), it falls back to the full path.
        /// </summary>
        private string GetItemDisplayName(StartupItem item)
        {
            string displayName = string.IsNullOrEmpty(item.Comment)
                ? Path.GetFileName(item.FilePath)
                : item.Comment;
            if (string.IsNullOrEmpty(displayName))
                displayName = item.FilePath;
            return displayName;
        }

        /// <summary>
        /// Standard owner-draw entry, active because the designer sets OwnerDrawFixed. It decodes
        /// the state flags and shares RenderListRow with the custom paint event.
        /// </summary>
        private void listBoxFiles_DrawItem(object sender, DrawItemEventArgs e)
        {
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            bool focused = (e.State & DrawItemState.Focus) == DrawItemState.Focus;
            RenderListRow(e.Graphics, e.Bounds, e.Index, selected, focused);
        }

        /// <summary>
        /// Draws one row as three columns: a right-aligned number, the display name cut with an
        /// ellipsis, and a right-aligned delay, with a dashed leader between name and delay. Row
        /// data comes from startupItems[index], so this depends on that list matching the list box
        /// order.
        /// </summary>
        private void RenderListRow(Graphics g, Rectangle bounds, int index, bool selected, bool focused)
        {
            // Paint requests can come for index -1 (an empty list) or for a row not yet in
            // startupItems, so those are skipped without drawing.
            if (index < 0 || index >= startupItems.Count)
                return;

            using (SolidBrush bgBrush = new SolidBrush(selected ? Color.FromArgb(200, 226, 246) : listBoxFiles.BackColor))
            {
                g.FillRectangle(bgBrush, bounds);
            }

            StartupItem item = startupItems[index];
            string displayName = GetItemDisplayName(item);
            // Digit count of the item total, so with 12 items row 3 reads "03.", the same width
            // that UpdateListBox measured.
            int orderDigits = Math.Max(1, startupItems.Count.ToString().Length);
            string orderText = (index + 1).ToString().PadLeft(orderDigits, '0') + ".";
            string delayText = item.Delay.ToString().PadLeft(delayDigits, ' ') + "秒";

            // Example: a 340-pixel row at X 0 with delayColumnWidth 40 puts the delay at 296. The
            // numbers take 2 to 26, the name gets 296 - 26 - 40 - 2 = 228 pixels (26 to 254), and
            // the dash runs from 256 to 294.
            Rectangle delayRect = new Rectangle(bounds.Right - delayColumnWidth - 4, bounds.Y, delayColumnWidth, bounds.Height);
            Rectangle orderRect = new Rectangle(bounds.X + 2, bounds.Y, orderColumnWidth, bounds.Height);
            int nameRightMargin = 40;
            int nameWidth = (delayRect.X - orderRect.Right) - nameRightMargin - 2;
            // A very narrow row keeps at least 10 pixels for the name; the dashed line may then
            // have zero or negative length.
            if (nameWidth < 10) nameWidth = 10;
            Rectangle nameRect = new Rectangle(orderRect.Right, bounds.Y, nameWidth, bounds.Height);

            Color orderColor = selected ? Color.FromArgb(90, 110, 130) : Color.FromArgb(130, 130, 130);

            TextRenderer.DrawText(g, orderText, listBoxFiles.Font, orderRect, orderColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(g, displayName, listBoxFiles.Font, nameRect, listBoxFiles.ForeColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);

            Color dashColor = selected ? Color.FromArgb(150, 175, 195) : Color.FromArgb(170, 170, 170);
            int lineY = bounds.Y + (bounds.Height / 2);
            using (Pen dashPen = new Pen(dashColor, 2))
            {
                dashPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                // The leader is drawn at the vertical middle of the row; its length shrinks as the
                // name column grows.
                g.DrawLine(dashPen, nameRect.Right + 2, lineY, delayRect.X - 2, lineY);
            }

            TextRenderer.DrawText(g, delayText, listBoxFiles.Font, delayRect, listBoxFiles.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

            if (focused)
            {
                ControlPaint.DrawFocusRectangle(g, bounds);
            }
        }

        /// <summary>
        /// Keeps the buttons and delay box in step with the current list and selection. It is
        /// called after every change to either of them.
        /// </summary>
        private void UpdateControls()
        {
            bool hasItems = startupItems.Count > 0;
            bool hasSelection = listBoxFiles.SelectedIndex >= 0;

            btnRemove.Enabled = hasSelection;
            btnMoveUp.Enabled = hasSelection && listBoxFiles.SelectedIndex > 0;
            // Move-down is disabled on the last row, which is the guard btnMoveDown_Click relies
            // on; move-up likewise stays disabled on the first row and with no selection.
            btnMoveDown.Enabled = hasSelection && listBoxFiles.SelectedIndex < startupItems.Count - 1;
            btnClear.Enabled = hasItems;
            btnSave.Enabled = hasItems;
            btnAddToStartup.Enabled = hasItems;
            btnTest.Enabled = hasItems;

            if (hasSelection)
            {
                // Setting the text raises textBoxDelay_TextChanged, which writes the same value
                // back to the selected item.
                textBoxDelay.Text = startupItems[listBoxFiles.SelectedIndex].Delay.ToString();
            }
            else
            {
                textBoxDelay.Text = "0";
            }
        }

        /// <summary>
        /// Adds each chosen file through AddFile, so the duplicate rule and the inherited delay
        /// apply to multi-selection too. Nothing is saved here.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                foreach (string filePath in openFileDialog.FileNames)
                {
                    AddFile(filePath);
                }
                UpdateControls();
            }
        }

        /// <summary>
        /// Appends one path unless it is already in the list, comparing case-insensitively through
        /// ToLower. Skipped duplicates are silent, and the list is rebuilt after each new file.
        /// </summary>
        private void AddFile(string filePath)
        {
            string lowerPath = filePath.ToLower();
            if (!startupItems.Any(item => item.FilePath.ToLower() == lowerPath))
            {
                int delay = 0;
                // A new item takes the delay of the selected row. For example, with a row of 6
                // seconds selected, each added file gets 6.
                if (listBoxFiles.SelectedIndex >= 0)
                {
                    delay = startupItems[listBoxFiles.SelectedIndex].Delay;
                }
                startupItems.Add(new StartupItem(filePath, delay));
                UpdateListBox();
            }
        }

        /// <summary>
        /// Removes only from memory; config.json keeps the item until the next save. After the
        /// rebuild, the same index selects the next item if there is one.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (listBoxFiles.SelectedIndex >= 0)
            {
                startupItems.RemoveAt(listBoxFiles.SelectedIndex);
                UpdateListBox();
                UpdateControls();
            }
        }

        /// <summary>
        /// Unlike Remove, clearing persists at once by deleting config.json rather than saving an
        /// empty list.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("确定要清空所有启动项吗？", "确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                startupItems.Clear();
                UpdateListBox();
                UpdateControls();

                // 删除配置文件
                if (System.IO.File.Exists(configFilePath))
                {
                    System.IO.File.Delete(configFilePath);
                }
            }
        }

        /// <summary>
        /// Swaps the item with the one above it in both startupItems and listBoxFiles.Items
        /// directly, instead of a full UpdateListBox, so selection and scroll stay put. The column
        /// widths do not change because the count and delays are the same.
        /// </summary>
        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            int index = listBoxFiles.SelectedIndex;
            if (index > 0)
            {
                // The swap in startupItems comes first; the list box update that follows repaints
                // rows by indexing this list.
                StartupItem temp = startupItems[index];
                startupItems[index] = startupItems[index - 1];
                startupItems[index - 1] = temp;

                listBoxFiles.BeginUpdate();
                try
                {
                    // 同步交换列表中的显示项
                    object tempItem = listBoxFiles.Items[index];
                    // Removing and reinserting the same object moves it up one slot; BeginUpdate
                    // hides the intermediate state.
                    listBoxFiles.Items.RemoveAt(index);
                    listBoxFiles.Items.Insert(index - 1, tempItem);
                    
                    // 保持选中（索引已改变，但仍选中该项）
                    listBoxFiles.SelectedIndex = index - 1;
                }
                finally
                {
                    listBoxFiles.EndUpdate();
                }
                // 保持焦点，方便连续使用
                listBoxFiles.Focus();
                // Refreshes the enabled state, because the item may now be first.
                UpdateControls();
            }
        }

        /// <summary>
        /// Mirror of btnMoveUp_Click, moving the selected item one position down in both lists.
        /// </summary>
        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            int index = listBoxFiles.SelectedIndex;
            // A valid selection not in the last row is guaranteed only by UpdateControls disabling
            // this button otherwise.
            if (index < startupItems.Count - 1)
            {
                StartupItem temp = startupItems[index];
                startupItems[index] = startupItems[index + 1];
                startupItems[index + 1] = temp;

                listBoxFiles.BeginUpdate();
                try
                {
                    // 同步交换列表中的显示项
                    object tempItem = listBoxFiles.Items[index];
                    listBoxFiles.Items.RemoveAt(index);
                    listBoxFiles.Items.Insert(index + 1, tempItem);
                    
                    // 保持选中（索引已改变，但仍选中该项）
                    listBoxFiles.SelectedIndex = index + 1;
                }
                finally
                {
                    listBoxFiles.EndUpdate();
                }
                // 保持焦点，方便连续使用
                listBoxFiles.Focus();
                UpdateControls();
            }
        }

        /// <summary>
        /// Explicit persistence for edits that are not saved on their own: additions, removals,
        /// button moves and delay changes.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveConfig();
            MessageBox.Show("配置已保存", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Writes config.json, then creates the artifact for the current mode while deleting the
        /// other mode's one. Any failure at any step shows one error, and the steps already done
        /// stay done.
        /// </summary>
        private void btnAddToStartup_Click(object sender, EventArgs e)
        {
            try
            {
                string json = JsonHelper.SerializeItems(startupItems);
                // The config is written first, so the file on disk matches the list being
                // registered.
                File.WriteAllText(configFilePath, json, Encoding.UTF8);

                string startupShortcutPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                    "DelayedStartup.lnk"
                );

                // In bat mode the shortcut is removed, so only one mechanism runs at logon.
                if (startupMode == "bat")
                {
                    if (File.Exists(startupShortcutPath))
                    {
                        File.Delete(startupShortcutPath);
                    }

                    string batContent = GenerateBatContent();
                    // Written in GB2312 so the Chinese text in the script matches what
                    // CheckStartupBatchOnLoad decodes.
                    File.WriteAllText(startupBatPath, batContent, Encoding.GetEncoding("GB2312"));
                }
                else
                {
                    if (File.Exists(startupBatPath))
                    {
                        File.Delete(startupBatPath);
                    }

                    // The shortcut relaunches this executable with these switches, the same ones
                    // btnTest_Click uses for a test run.
                    string arguments = (startupMode == "hidden") ? "/launch /hidden" : "/launch";
                    CreateGuiStartup(arguments);
                }

                string modeName = startupMode == "gui" ? "图形界面模式" : (startupMode == "hidden" ? "隐藏启动模式" : "命令行模式");
                MessageBox.Show("已添加到开机启动（" + modeName + "），配置已自动保存", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("添加失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Creates or updates a .lnk file through the WScript.Shell COM object with late binding.
        /// Arguments and Description are assigned only when non-empty, so a shortcut loaded from an
        /// existing file keeps any earlier values of those two.
        /// </summary>
        private static void CreateShortcut(string linkPath, string targetPath, string workingDirectory, string arguments, string description)
        {
            // Resolved by ProgID at run time, so no interop assembly is needed; the dynamic calls
            // below bind only when they run.
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            dynamic shell = Activator.CreateInstance(shellType);
            
            dynamic link = shell.CreateShortcut(linkPath);
            link.TargetPath = targetPath;
            link.WorkingDirectory = workingDirectory;
            
            if (!string.IsNullOrEmpty(arguments))
            {
                link.Arguments = arguments;
            }
            
            if (!string.IsNullOrEmpty(description))
            {
                link.Description = description;
            }
            
            // Nothing is written to disk until Save.
            link.Save();
        }

        /// <summary>
        /// Registers the gui or hidden mode by pointing a shortcut in the Startup folder at this
        /// executable, working from its own folder.
        /// </summary>
        private void CreateGuiStartup(string arguments = "/launch")
        {
            string startupPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                "DelayedStartup.lnk"
            );

            // Deleting first means CreateShortcut starts from a new shortcut instead of loading
            // the old file, so no earlier Arguments value survives.
            if (File.Exists(startupPath))
            {
                File.Delete(startupPath);
            }

            CreateShortcut(startupPath, Application.ExecutablePath, Application.StartupPath, arguments, null);
        }

        /// <summary>
        /// Deletes both possible artifacts no matter which mode is current, and reports whether
        /// either existed.
        /// </summary>
        private void btnRemoveFromStartup_Click(object sender, EventArgs e)
        {
            try
            {
                bool removed = false;

                if (File.Exists(startupBatPath))
                {
                    File.Delete(startupBatPath);
                    removed = true;
                }

                string startupShortcutPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                    "DelayedStartup.lnk"
                );

                if (File.Exists(startupShortcutPath))
                {
                    File.Delete(startupShortcutPath);
                    removed = true;
                }

                if (removed)
                {
                    MessageBox.Show("已移除开机启动", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("未找到启动项", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("移除失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Escapes the batch metacharacters for echo lines. The caret is replaced first so the
        /// carets added for the other characters are not doubled again. For example, "A&amp;B 100%"
        /// becomes "A^&amp;B 100%%". Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeBatchEcho(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return text.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|")
                       .Replace("<", "^<").Replace(">", "^>").Replace("%", "%%");
        }

        /// <summary>
        /// Builds the batch file used in command-line mode. ParseStartupItemsFromBat reads it back
        /// by matching the exact ":: 准备启动: ", "echo 将在 " and "start \"" prefixes written here,
        /// so changing any of these literals breaks the startup self-check.
        /// </summary>
        private string GenerateBatContent()
        {
            // Each item block has this shape: comment marker, echo, an optional countdown, cd, the
            // launch line, an echo, and a pause. ParseStartupItemsFromBat relies on this order.
            StringBuilder batContent = new StringBuilder();
            batContent.AppendLine("@echo off");
            batContent.AppendLine("setlocal");
            batContent.AppendLine("title 延迟启动工具 - Delayed Startup Tool");
            batContent.AppendLine("color 0F");
            batContent.AppendLine("mode con: cols=60 lines=10");
            batContent.AppendLine("::===================================================");
            batContent.AppendLine("::          延迟启动工具 - Delayed Startup Tool      ");
            batContent.AppendLine("::---------------------------------------------------");
            batContent.AppendLine(":: 该批处理文件用于延迟启动指定的应用程序或脚本。    ");
            batContent.AppendLine(":: 请勿随意修改此文件，除非您了解其工作原理。        ");
            batContent.AppendLine("::===================================================");
            batContent.AppendLine();

            foreach (var item in startupItems)
            {
                // Variables are expanded when the file is generated, not when the batch file runs,
                // so the script holds literal paths.
                string expandedPath = Environment.ExpandEnvironmentVariables(item.FilePath);
                string fileName = Path.GetFileName(expandedPath);
                string directory = Path.GetDirectoryName(expandedPath);
                // The marker line carries the comment, or the file name when there is none; the
                // parser drops a marker equal to the file name, which restores the empty comment.
                string displayName = string.IsNullOrEmpty(item.Comment) ? fileName : item.Comment;

                batContent.AppendLine($":: 准备启动: {displayName}");
                batContent.AppendLine($"echo 正在准备启动: {EscapeBatchEcho(displayName)}");

                // A zero delay emits no countdown at all, so the parser then sees no delay line
                // and reads the item as 0.
                if (item.Delay > 0)
                {
                    batContent.AppendLine($"echo 将在 {item.Delay} 秒后启动...");
                    // %%t is the loop variable written in batch-file form. For example, a delay of
                    // 3 counts 3, 2, 1, printing one line per step.
                    batContent.AppendLine($"for /l %%t in ({item.Delay},-1,1) do (");
                    batContent.AppendLine($"    echo 剩余时间: %%t 秒...");
                    // Two pings to the loopback address take about one second, which serves as the
                    // per-step pause.
                    batContent.AppendLine($"    ping -n 2 127.0.0.1 >nul");
                    batContent.AppendLine($")");
                }

                // /d also changes the drive, so the program starts in its own folder even when it
                // is on a different drive.
                batContent.AppendLine($"cd /d \"{directory}\"");

                if (expandedPath.EndsWith(".bat", StringComparison.OrdinalIgnoreCase) || expandedPath.EndsWith(".cmd", StringComparison.OrdinalIgnoreCase))
                {
                    // Batch and command scripts run with /b inside this console window. Their
                    // quoted title is the display name rather than "", and the parser reads the
                    // path after " /b ".
                    batContent.AppendLine($"start \"{displayName}\" /b \"{expandedPath}\"");
                }
                else
                {
                    string args = string.IsNullOrEmpty(item.Arguments) ? "" : " " + item.Arguments;
                    // The empty first quotes are the window title; without them start would take
                    // the quoted path as the title. Arguments are appended as stored, without
                    // escaping.
                    batContent.AppendLine($"start \"\" \"{expandedPath}\"{args}");
                }

                batContent.AppendLine($"echo 应用程序已启动: {EscapeBatchEcho(displayName)}");
                batContent.AppendLine("echo.");
                batContent.AppendLine($"ping -n 2 127.0.0.1 >nul");
                batContent.AppendLine();
            }

            batContent.AppendLine("echo 所有任务已完成。");
            batContent.AppendLine("ping -n 2 127.0.0.1 >nul");
            batContent.AppendLine("endlocal");
            // Closes the console window once all items are launched.
            batContent.AppendLine("exit");
            return batContent.ToString();
        }

        /// <summary>
        /// In bat mode it runs the generated batch file as it exists in the Startup folder;
        /// otherwise it starts this executable with the same switches the logon shortcut uses.
        /// Either way a 5-second cooldown follows, even when the launch failed.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            if (isTesting)
            {
                MessageBox.Show("测试正在进行中，请等待完成", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Bat mode tests the file on disk, so unsaved list changes are not part of the test
            // until the batch file is generated again.
            if (startupMode == "bat")
            {
                if (!File.Exists(startupBatPath))
                {
                    MessageBox.Show($"启动文件夹中未找到启动批处理文件\n\n路径: {startupBatPath}\n\n请先点击\"添加到开机启动\"生成批处理文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            else
            {
                if (startupItems.Count == 0)
                {
                    MessageBox.Show("当前没有配置任何启动项，请先添加启动项", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            try
            {
                if (startupMode == "bat")
                {
                    var processStartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = startupBatPath,
                        CreateNoWindow = false,
                        UseShellExecute = true
                    };
                    System.Diagnostics.Process.Start(processStartInfo);
                }
                else
                {
                    // The assembly location is used here, while the logon shortcut uses
                    // Application.ExecutablePath.
                    string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    string arguments = (startupMode == "hidden") ? "/launch /hidden" : "/launch";
                    var processStartInfo = new System.Diagnostics.ProcessStartInfo(
                        exePath, arguments)
                    {
                        CreateNoWindow = false,
                        UseShellExecute = true
                    };
                    System.Diagnostics.Process.Start(processStartInfo);
                }
            }
            catch (Exception ex)
            {
                // No error box is shown while the form is closing.
                if (!isClosing)
                {
                    MessageBox.Show("测试启动失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The cooldown starts after the try, whether or not the launch worked.
            isTesting = true;
            btnTest.Enabled = false;
            testCountdown = 5;
            btnTest.Text = $"冷却 {testCountdown}s...";

            // A new timer is made for each test; the one from the previous test was disposed and
            // set to null when it finished.
            testTimer = new System.Windows.Forms.Timer();
            testTimer.Interval = 1000; // 1秒
            testTimer.Tick += TestTimer_Tick;
            testTimer.Start();
        }

        /// <summary>
        /// One tick per second. With testCountdown starting at 5, the label shows 5 (set by
        /// btnTest_Click), then 4, 3, 2 and 1. On the fifth tick it reaches 0 and the button is
        /// restored, so the cooldown lasts about five seconds.
        /// </summary>
        private void TestTimer_Tick(object sender, EventArgs e)
        {
            // 检查窗体是否正在关闭
            if (isClosing)
            {
                testTimer.Stop();
                testTimer.Dispose();
                testTimer = null;
                ResetTestButton();
                return;
            }

            // The closing check above runs first, so a closing form never gets its label updated.
            testCountdown--;
            if (testCountdown > 0)
            {
                btnTest.Text = $"冷却 {testCountdown}s...";
            }
            else
            {
                testTimer.Stop();
                testTimer.Dispose();
                testTimer = null;
                ResetTestButton();
            }
        }

        /// <summary>
        /// Shared by the normal end of the cooldown and the closing path; it restores the state
        /// btnTest_Click changed.
        /// </summary>
        private void ResetTestButton()
        {
            isTesting = false;
            btnTest.Text = "测试";
            btnTest.Enabled = true;
        }

        /// <summary>
        /// Puts a shortcut to this executable on the desktop. Unlike the other shortcut helpers it
        /// does not delete an existing one first.
        /// </summary>
        private void btnCreateShortcut_Click(object sender, EventArgs e)
        {
            try
            {
                string desktopPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    "延迟启动工具.lnk"
                );

                CreateShortcut(desktopPath, Application.ExecutablePath, Application.StartupPath, null, "延迟启动工具");

                MessageBox.Show("已创建桌面快捷方式", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("创建快捷方式失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the per-user and the all-users Startup folders, one Explorer window each.
        /// </summary>
        private void btnOpenStartupFolder_Click(object sender, EventArgs e)
        {
            try
            {
                string userStartupPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                string commonStartupPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);

                OpenFolder(userStartupPath);
                OpenFolder(commonStartupPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("打开文件夹失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Empty or missing folders are skipped without a message, and a failure of the shell call
        /// is swallowed.
        /// </summary>
        private void OpenFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
                return;

            // 使用普通方法打开文件夹（不选中特定文件）
            try
            {
                ShellExecute(IntPtr.Zero, "open", folderPath, null, null, 1);
            }
            catch { }
        }

        /// <summary>
        /// Builds a modal, dark-themed help window with four tabs of static text, each shown
        /// through AddScrollableLabel.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            using (Form helpForm = new Form())
            {
                helpForm.Text = "使用说明";
                helpForm.Size = new Size(500, 520);
                helpForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                helpForm.MaximizeBox = false;
                helpForm.MinimizeBox = false;
                helpForm.StartPosition = FormStartPosition.CenterParent;
                helpForm.BackColor = Color.FromArgb(45, 45, 48);

                TabControl tabControl = new TabControl();
                tabControl.Dock = DockStyle.Fill;
                tabControl.BackColor = Color.FromArgb(35, 35, 38);
                tabControl.ForeColor = Color.White;
                tabControl.Font = new Font("微软雅黑", 9);

                TabPage tabFeatures = new TabPage("功能介绍");
                tabFeatures.BackColor = Color.FromArgb(35, 35, 38);
                tabFeatures.ForeColor = Color.White;
                TabPage tabUsage = new TabPage("使用方法");
                tabUsage.BackColor = Color.FromArgb(35, 35, 38);
                tabUsage.ForeColor = Color.White;
                TabPage tabNotes = new TabPage("注意事项");
                tabNotes.BackColor = Color.FromArgb(35, 35, 38);
                tabNotes.ForeColor = Color.White;
                TabPage tabShortcuts = new TabPage("快捷键");
                tabShortcuts.BackColor = Color.FromArgb(35, 35, 38);
                tabShortcuts.ForeColor = Color.White;

                tabControl.TabPages.Add(tabFeatures);
                tabControl.TabPages.Add(tabUsage);
                tabControl.TabPages.Add(tabNotes);
                tabControl.TabPages.Add(tabShortcuts);

                AddScrollableLabel(tabFeatures, "延迟启动工具 - Delayed Startup Tool\n\n" +
                    "本工具用于管理开机自启动程序，并为每个程序设置自定义的延迟启动时间，避免开机时大量程序同时启动导致系统卡顿。\n\n" +
                    "主要特性：\n" +
                    "• 支持图形界面(GUI)、命令行(BAT)和隐藏启动三种启动模式\n" +
                    "• 支持拖拽排序启动项\n" +
                    "• 支持为每个启动项添加备注说明\n" +
                    "• 支持为EXE程序添加启动参数\n" +
                    "• 美观的倒计时进度界面\n" +
                    "• 自动检测启动文件变更并提示更新");

                AddScrollableLabel(tabUsage, "【添加启动项】\n" +
                    "1. 点击\"添加\"按钮选择要延迟启动的程序\n" +
                    "2. 或直接从资源管理器拖放文件到列表中\n\n" +
                    "【设置延迟时间】\n" +
                    "• 选中列表中的程序\n" +
                    "• 在右侧输入框设置延迟秒数\n\n" +
                    "【调整启动顺序】\n" +
                    "• 使用\"上移\"、\"下移\"按钮调整顺序\n" +
                    "• 或直接拖拽列表项进行排序\n\n" +
                    "【添加备注】\n" +
                    "• 右键点击列表项选择\"编辑备注\"\n" +
                    "• 备注将显示在列表中\n\n" +
                    "【设置启动参数（仅EXE文件）】\n" +
                    "• 右键点击列表项选择\"编辑路径\"\n" +
                    "• 在参数输入框中输入启动参数\n\n" +
                    "【选择启动模式】\n" +
                    "• 点击\"启动方式\"按钮\n" +
                    "• 选择\"命令行模式\"、\"图形界面\"或\"隐藏启动\"\n\n" +
                    "【添加到开机启动】\n" +
                    "• 点击\"添加到开机启动\"按钮\n" +
                    "• 将根据所选模式创建启动项");

                AddScrollableLabel(tabNotes, "【路径支持】\n" +
                    "• 支持绝对路径和相对路径\n" +
                    "• 支持环境变量路径（如 %APPDATA%、%LOCALAPPDATA%）\n\n" +
                    "【启动方式】\n" +
                    "• .bat 文件使用 call 命令执行\n" +
                    "• .cmd 文件使用 call 命令执行\n" +
                    "• 其他文件使用 start 命令执行\n\n" +
                    "【GUI模式特点】\n" +
                    "• 美观的圆角进度界面\n" +
                    "• 实时显示启动进度\n" +
                    "• 高透明度不遮挡桌面\n" +
                    "• 失去焦点不会自动隐藏\n\n" +
                    "【配置文件】\n" +
                    "• config.json: 存储启动项配置\n" +
                    "• settings.json: 存储用户设置\n" +
                    "• 配置文件位于程序所在目录\n\n" +
                    "【启动文件】\n" +
                    "• DelayedStartup.bat: 命令行模式启动文件\n" +
                    "• DelayedStartup.lnk: 图形界面/隐藏启动模式快捷方式\n" +
                    "• 三种模式互斥，切换时会自动清理其他模式");

                AddScrollableLabel(tabShortcuts, "【列表操作】\n" +
                    "• 双击列表项：打开文件所在目录\n" +
                    "• 拖拽列表项：调整启动顺序\n\n" +
                    "【右键菜单】\n" +
                    "• 编辑路径：修改文件路径和启动参数\n" +
                    "• 编辑备注：修改项目备注说明\n\n" +
                    "【按钮功能】\n" +
                    "• 添加：添加新的启动项\n" +
                    "• 删除：删除选中的启动项\n" +
                    "• 上移：将选中项上移一位\n" +
                    "• 下移：将选中项下移一位\n" +
                    "• 清空：清空所有启动项\n" +
                    "• 保存配置：保存当前配置\n" +
                    "• 添加到开机启动：创建开机启动项\n" +
                    "• 移除开机启动：删除开机启动项\n" +
                    "• 测试：测试启动项功能\n" +
                    "• 启动方式：配置启动模式\n" +
                    "• 帮助：显示此帮助");

                helpForm.Controls.Add(tabControl);
                helpForm.ShowDialog();
            }
        }

        /// <summary>
        /// Fills the parent with a scrolling panel holding one label.
        /// </summary>
        private void AddScrollableLabel(Control parent, string text)
        {
            Panel panel = new Panel();
            panel.Dock = DockStyle.Fill;
            panel.AutoScroll = true;
            panel.BackColor = Color.Transparent;

            Label label = new Label();
            label.Text = text;
            label.Font = new Font("微软雅黑", 9);
            label.ForeColor = Color.White;
            label.Location = new Point(10, 10);
            // A maximum width of 450 with no height limit makes the auto-sized label wrap at 450
            // pixels and grow downward; the panel's AutoScroll then shows a scroll bar when it is
            // taller than the tab.
            label.MaximumSize = new Size(450, 0);
            label.AutoSize = true;
            label.Padding = new Padding(5);

            panel.Controls.Add(label);
            parent.Controls.Add(panel);
        }

        /// <summary>
        /// Any selection change, including one made in code, refreshes the buttons and the delay
        /// box.
        /// </summary>
        private void listBoxFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Opens Explorer with the item's file selected. A path that does not exist only gets a
        /// message.
        /// </summary>
        private void listBoxFiles_DoubleClick(object sender, EventArgs e)
        {
            if (listBoxFiles.SelectedIndex >= 0 && listBoxFiles.SelectedIndex < startupItems.Count)
            {
                // Stored paths may contain %VAR%, so they are expanded before any file check.
                string filePath = Environment.ExpandEnvironmentVariables(startupItems[listBoxFiles.SelectedIndex].FilePath);
                try
                {
                    if (File.Exists(filePath))
                    {
                        OpenFileInExplorer(filePath);
                    }
                    else
                    {
                        MessageBox.Show("文件路径不存在", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("打开文件位置失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// For .lnk items it prefers selecting the shortcut's target, then the shortcut itself,
        /// then just opening its folder. Other files are selected directly when they exist,
        /// otherwise their folder is opened.
        /// </summary>
        private void OpenFileInExplorer(string filePath)
        {
            string targetFile = filePath;

            // 处理.lnk快捷方式 - 先解析到实际目标
            if (filePath.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                // 尝试解析快捷方式目标
                string resolvedPath = ResolveShortcutPath(filePath);
                // The target is used only when it resolves and exists; a broken shortcut falls
                // back to selecting the .lnk file.
                if (!string.IsNullOrEmpty(resolvedPath) && File.Exists(resolvedPath))
                {
                    targetFile = resolvedPath;
                }
                else if (File.Exists(filePath))
                {
                    // 解析失败，但.lnk文件本身存在，尝试打开.lnk文件并选中
                    targetFile = filePath;
                }
                else
                {
                    // 文件不存在，只打开目录
                    string directory = Path.GetDirectoryName(filePath);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        OpenFolderAndSelectItem(directory);
                    }
                    return;
                }
            }

            // The caller has already checked that the file exists, so the folder branch below
            // matters only if the file disappears in between.
            if (File.Exists(targetFile))
            {
                OpenFolderAndSelectItem(targetFile);
            }
            else
            {
                // 文件不存在，尝试打开目录（作为降级处理）
                string directory = Path.GetDirectoryName(targetFile);
                if (!string.IsNullOrEmpty(directory))
                {
                    OpenFolderAndSelectItem(directory);
                }
            }
        }

        /// <summary>
        /// Opens Explorer either on a folder or on a file's parent folder with the file selected,
        /// using the shell PIDL APIs. If anything throws, it falls back to opening the parent
        /// folder with ShellExecute.
        /// </summary>
        private void OpenFolderAndSelectItem(string targetPath)
        {
            try
            {
                if (string.IsNullOrEmpty(targetPath))
                    return;

                // A path that is neither a file nor a folder is ignored silently.
                bool isFile = File.Exists(targetPath);
                bool isDir = Directory.Exists(targetPath);

                if (!isFile && !isDir)
                    return;

                // 如果是文件夹，直接打开
                if (isDir && !isFile)
                {
                    // A folder is just opened; selecting it inside its own parent is not
                    // attempted.
                    ShellExecute(IntPtr.Zero, "open", targetPath, null, null, 1);
                    return;
                }

                // 获取文件所在的目录
                string directory = isDir ? targetPath : Path.GetDirectoryName(targetPath);
                // A file at a drive root can have no parent, and then nothing is opened.
                if (string.IsNullOrEmpty(directory))
                    return;

                uint psfgaoOut;
                IntPtr pFolderPidl = IntPtr.Zero;
                IntPtr pItemPidl = IntPtr.Zero;

                // The two PIDLs are freed in finally, after SHOpenFolderAndSelectItems, because
                // the selected ID points into pItemPidl.
                try
                {
                    // 1. 解析父文件夹
                    if (SHParseDisplayName(directory, IntPtr.Zero, out pFolderPidl, 0, out psfgaoOut) < 0 || pFolderPidl == IntPtr.Zero)
                        return;

                    IntPtr[] selection = null;
                    if (isFile)
                    {
                        // 2. 解析具体文件并提取相对于父文件夹的子 PIDL
                        if (SHParseDisplayName(targetPath, IntPtr.Zero, out pItemPidl, 0, out psfgaoOut) >= 0 && pItemPidl != IntPtr.Zero)
                        {
                            // The child-relative ID of the file inside its folder, which is the
                            // form SHOpenFolderAndSelectItems expects in apidl. If parsing the
                            // file fails, selection stays null and the folder opens with nothing
                            // selected.
                            IntPtr itemToSelect = ILFindLastID(pItemPidl);
                            selection = new IntPtr[] { itemToSelect };
                        }
                    }

                    // 3. 唤起资源管理器并选中
                    SHOpenFolderAndSelectItems(pFolderPidl, (uint)(selection != null ? 1 : 0), selection, 0);
                }
                finally
                {
                    // Both PIDLs came from SHParseDisplayName, so they are released with the COM
                    // task allocator; the pointer from ILFindLastID is not freed separately.
                    if (pFolderPidl != IntPtr.Zero) Marshal.FreeCoTaskMem(pFolderPidl);
                    if (pItemPidl != IntPtr.Zero) Marshal.FreeCoTaskMem(pItemPidl);
                }
            }
            catch
            {
                // 如果 API 调用失败，降级处理：直接用资源管理器打开父文件夹
                try
                {
                    // The fallback opens the folder itself, or the file's parent; its own failures
                    // are swallowed.
                    string directory = Directory.Exists(targetPath) ? targetPath : Path.GetDirectoryName(targetPath);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        ShellExecute(IntPtr.Zero, "open", directory, null, null, 1);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads a .lnk file's TargetPath through WScript.Shell. It returns null when the COM call
        /// fails or the target is empty, and strips any surrounding quotes from the result.
        /// </summary>
        private string ResolveShortcutPath(string lnkPath)
        {
            // 使用WScript.Shell COM对象解析快捷方式
            try
            {
                Type shellType = Type.GetTypeFromProgID("WScript.Shell");
                dynamic shell = Activator.CreateInstance(shellType);
                dynamic link = shell.CreateShortcut(lnkPath);
                string target = link.TargetPath;
                if (!string.IsNullOrEmpty(target))
                {
                    return target.Trim('"');
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Right-click first selects the row under the cursor, because the menu items act on
        /// SelectedIndex; clicks below the last row show no menu.
        /// </summary>
        private void listBoxFiles_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                int index = listBoxFiles.IndexFromPoint(e.Location);
                if (index >= 0)
                {
                    listBoxFiles.SelectedIndex = index;
                    contextMenuStrip.Show(listBoxFiles, e.Location);
                }
            }
        }

        /// <summary>
        /// Modal editor for the selected item's path and, for .exe paths only, its launch
        /// arguments. Saving with a non-empty path applies the changes, rebuilds the list and saves
        /// config.json right away. An empty path closes the dialog with no change.
        /// </summary>
        private void menuItemEditPath_Click(object sender, EventArgs e)
        {
            if (listBoxFiles.SelectedIndex >= 0)
            {
                string currentPath = startupItems[listBoxFiles.SelectedIndex].FilePath;
                string currentArgs = startupItems[listBoxFiles.SelectedIndex].Arguments;
                // Whether the arguments fields are shown depends on the path at the time the
                // dialog opens, not on what the user types.
                bool isExe = currentPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);

                using (Form editForm = new Form())
                {
                    editForm.Text = "编辑路径";
                    // Non-.exe items get a shorter dialog, and the save button moves up next to
                    // the path box.
                    editForm.Size = isExe ? new Size(435, 170) : new Size(435, 120);
                    editForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                    editForm.MaximizeBox = false;
                    editForm.MinimizeBox = false;
                    editForm.StartPosition = FormStartPosition.CenterParent;

                    Label lblPath = new Label();
                    lblPath.Text = "请输入新的文件路径（支持环境变量，如 %APPDATA%）:";
                    lblPath.Font = new Font("微软雅黑", 10);
                    lblPath.Location = new Point(12, 12);
                    lblPath.Size = new Size(430, 23);

                    TextBox txtPath = new TextBox();
                    txtPath.Text = currentPath;
                    txtPath.Font = new Font("微软雅黑", 10);
                    txtPath.Location = new Point(12, 38);
                    txtPath.Size = new Size(320, 25);
                    txtPath.BorderStyle = BorderStyle.FixedSingle;
                    txtPath.SelectAll();

                    Label lblArgs = new Label();
                    lblArgs.Text = "启动参数（如: -minimized）:";
                    lblArgs.Font = new Font("微软雅黑", 10);
                    lblArgs.Location = new Point(12, 70);
                    lblArgs.Size = new Size(200, 23);
                    lblArgs.Visible = isExe;

                    TextBox txtArgs = new TextBox();
                    txtArgs.Text = currentArgs;
                    txtArgs.Font = new Font("微软雅黑", 10);
                    txtArgs.Location = new Point(12, 96);
                    txtArgs.Size = new Size(320, 25);
                    txtArgs.BorderStyle = BorderStyle.FixedSingle;
                    txtArgs.Visible = isExe;

                    Button btnOk = new Button();
                    btnOk.Text = "保存";
                    btnOk.Font = new Font("微软雅黑", 9);
                    btnOk.Location = new Point(338, isExe ? 94 : 36);
                    btnOk.Size = new Size(75, 28);
                    btnOk.BackColor = Color.FromArgb(64, 128, 255);
                    btnOk.ForeColor = Color.White;
                    btnOk.FlatStyle = FlatStyle.Flat;
                    btnOk.FlatAppearance.BorderSize = 0;

                    btnOk.Click += (s, args) =>
                    {
                        // No existence or duplicate check is made on the new path.
                        if (!string.IsNullOrEmpty(txtPath.Text))
                        {
                            bool pathChanged = txtPath.Text != currentPath;
                            bool argsChanged = txtArgs.Text != currentArgs;

                            if (pathChanged)
                            {
                                startupItems[listBoxFiles.SelectedIndex].FilePath = txtPath.Text;
                            }
                            if (argsChanged || pathChanged)
                            {
                                // Arguments are kept only when the new path ends in .exe. For
                                // example, changing "a.exe" with "-m" to "b.bat" clears the
                                // arguments.
                                bool isNowExe = txtPath.Text.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);
                                startupItems[listBoxFiles.SelectedIndex].Arguments = isNowExe ? txtArgs.Text : string.Empty;
                            }

                            if (pathChanged || argsChanged)
                            {
                                UpdateListBox();
                                SaveConfig();
                            }
                        }
                        editForm.DialogResult = DialogResult.OK;
                        editForm.Close();
                    };

                    editForm.Controls.Add(lblPath);
                    editForm.Controls.Add(txtPath);
                    editForm.Controls.Add(lblArgs);
                    editForm.Controls.Add(txtArgs);
                    editForm.Controls.Add(btnOk);

                    editForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Modal editor for the selected item's comment. Saving always writes the text (even
        /// unchanged or empty), rebuilds the list and saves config.json. An empty comment makes the
        /// row show the file name again.
        /// </summary>
        private void menuItemEditComment_Click(object sender, EventArgs e)
        {
            if (listBoxFiles.SelectedIndex >= 0)
            {
                string currentComment = startupItems[listBoxFiles.SelectedIndex].Comment;

                using (Form editForm = new Form())
                {
                    editForm.Text = "编辑备注";
                    editForm.Size = new Size(420, 120);
                    editForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                    editForm.MaximizeBox = false;
                    editForm.MinimizeBox = false;
                    editForm.StartPosition = FormStartPosition.CenterParent;

                    Label lblComment = new Label();
                    lblComment.Text = "请输入备注信息（用于标识此启动项的用途）:";
                    lblComment.Font = new Font("微软雅黑", 10);
                    lblComment.Location = new Point(12, 12);
                    lblComment.Size = new Size(380, 23);

                    TextBox txtComment = new TextBox();
                    txtComment.Text = currentComment;
                    txtComment.Font = new Font("微软雅黑", 10);
                    txtComment.Location = new Point(12, 38);
                    txtComment.Size = new Size(300, 25);
                    txtComment.BorderStyle = BorderStyle.FixedSingle;
                    txtComment.SelectAll();

                    Button btnOk = new Button();
                    btnOk.Text = "保存";
                    btnOk.Font = new Font("微软雅黑", 9);
                    btnOk.Location = new Point(318, 36);
                    btnOk.Size = new Size(75, 28);
                    btnOk.BackColor = Color.FromArgb(64, 128, 255);
                    btnOk.ForeColor = Color.White;
                    btnOk.FlatStyle = FlatStyle.Flat;
                    btnOk.FlatAppearance.BorderSize = 0;

                    btnOk.Click += (s, args) =>
                    {
                        // SelectedIndex is read again when Save is pressed; the modal dialog keeps
                        // the selection from changing while it is open.
                        startupItems[listBoxFiles.SelectedIndex].Comment = txtComment.Text;
                        UpdateListBox();
                        SaveConfig();
                        editForm.DialogResult = DialogResult.OK;
                        editForm.Close();
                    };

                    editForm.Controls.Add(lblComment);
                    editForm.Controls.Add(txtComment);
                    editForm.Controls.Add(btnOk);

                    editForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Launches the selected item once, now, with its arguments and its folder as working
        /// directory, skipping the delay.
        /// </summary>
        private void menuItemStartNow_Click(object sender, EventArgs e)
        {
            if (listBoxFiles.SelectedIndex < 0 || listBoxFiles.SelectedIndex >= startupItems.Count)
                return;

            var item = startupItems[listBoxFiles.SelectedIndex];
            // Expanded the same way GenerateBatContent expands it, so the file started here is the
            // one the batch file would start.
            string expandedPath = Environment.ExpandEnvironmentVariables(item.FilePath);
            if (string.IsNullOrWhiteSpace(expandedPath))
            {
                MessageBox.Show("启动项路径为空，无法启动。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!File.Exists(expandedPath))
            {
                MessageBox.Show("目标文件不存在，无法启动：\n" + expandedPath, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = expandedPath
                };
                if (!string.IsNullOrEmpty(item.Arguments))
                {
                    psi.Arguments = item.Arguments;
                }

                string workingDir = Path.GetDirectoryName(expandedPath);
                if (!string.IsNullOrEmpty(workingDir))
                {
                    psi.WorkingDirectory = workingDir;
                }

                // Shell execution lets non-executable items, such as scripts or documents, open
                // with their associated program.
                psi.UseShellExecute = true;
                System.Diagnostics.Process.Start(psi);
            }
            catch (Exception ex)
            {
                MessageBox.Show("启动失败：\n" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Makes a desktop shortcut that starts the selected item directly, with the same arguments
        /// and working directory as a launch from this form.
        /// </summary>
        private void menuItemCreateShortcutItem_Click(object sender, EventArgs e)
        {
            if (listBoxFiles.SelectedIndex < 0 || listBoxFiles.SelectedIndex >= startupItems.Count)
                return;

            var item = startupItems[listBoxFiles.SelectedIndex];
            string expandedPath = Environment.ExpandEnvironmentVariables(item.FilePath);
            if (string.IsNullOrWhiteSpace(expandedPath) || !File.Exists(expandedPath))
            {
                MessageBox.Show("目标文件不存在，无法创建快捷方式：\n" + expandedPath, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string itemName = Path.GetFileNameWithoutExtension(expandedPath);
                // The name comes from the target's file name. For example, "C:\T\app.exe" gives
                // "app - 启动项.lnk".
                string shortcutName = itemName + " - 启动项.lnk";
                string shortcutPath = Path.Combine(desktopPath, shortcutName);

                // An existing shortcut with that name is replaced rather than updated, so no stale
                // arguments survive from it.
                if (File.Exists(shortcutPath))
                {
                    File.Delete(shortcutPath);
                }

                string workingDir = Path.GetDirectoryName(expandedPath);
                // The tooltip uses the comment, or the file name plus a fixed suffix when there is
                // no comment.
                string description = string.IsNullOrEmpty(item.Comment) ? itemName + " 启动项" : item.Comment;

                CreateShortcut(shortcutPath, expandedPath, workingDir, item.Arguments, description);

                MessageBox.Show("已创建桌面快捷方式：\n" + shortcutPath, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("创建快捷方式失败：\n" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Blocks every typed character except digits and control characters. Backspace and Ctrl+V
        /// are control characters and get through, so pasted text is checked again in
        /// textBoxDelay_TextChanged.
        /// </summary>
        private void textBoxDelay_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 只允许输入数字和退格键
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Applies the box value to the selected item at once, in memory only; config.json gets it
        /// on the next save or startup registration. With no selection, typing changes nothing in
        /// the list.
        /// </summary>
        private void textBoxDelay_TextChanged(object sender, EventArgs e)
        {
            if (listBoxFiles.SelectedIndex >= 0)
            {
                // Text that does not fit an int (for example, a pasted "99999999999") fails
                // TryParse and is reverted in the branch below.
                if (int.TryParse(textBoxDelay.Text, out int delay) && delay >= 0)
                {
                    // The full rebuild lets the delay column widen or shrink, for example when a
                    // delay goes from 9 to 10.
                    startupItems[listBoxFiles.SelectedIndex].Delay = delay;
                    UpdateListBox();
                }
                else if (!string.IsNullOrEmpty(textBoxDelay.Text))
                {
                    // 输入无效时，恢复原来的值
                    textBoxDelay.Text = startupItems[listBoxFiles.SelectedIndex].Delay.ToString();
                }
            }
        }

        /// <summary>
        /// Sets the box text, so textBoxDelay_TextChanged applies 3 seconds to the selected item;
        /// with no selection only the box changes. The 6- and 10-second buttons below work the same
        /// way.
        /// </summary>
        private void btnDelay3_Click(object sender, EventArgs e)
        {
            textBoxDelay.Text = "3";
        }

        private void btnDelay6_Click(object sender, EventArgs e)
        {
            textBoxDelay.Text = "6";
        }

        private void btnDelay10_Click(object sender, EventArgs e)
        {
            textBoxDelay.Text = "10";
        }

        /// <summary>
        /// Only file drops get the Copy effect; other data keeps the default of no effect, so the
        /// drop is refused.
        /// </summary>
        private void listBoxFiles_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Adds dropped paths through AddFile, applying the same duplicate and delay rules as the
        /// add button.
        /// </summary>
        private void listBoxFiles_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (filePaths != null)
                {
                    foreach (string filePath in filePaths)
                    {
                        // Dropped folders fail File.Exists and are skipped.
                        if (File.Exists(filePath))
                        {
                            AddFile(filePath);
                        }
                    }
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns contextMenuStrip. The other controls are
        /// released through the form's control tree by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The list box uses OwnerDrawFixed with 22-pixel rows and a monospaced
        /// font, which RenderListRow's fixed columns and padded digits rely on. Every event handler
        /// in this class except CustomDrawRow, LongPress and ItemMoved is wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.textBoxDelay = new TextBox();
            this.btnAdd = new Button();
            this.btnRemove = new Button();
            this.btnMoveUp = new Button();
            this.btnMoveDown = new Button();
            this.btnClear = new Button();
            this.btnSave = new Button();
            this.btnAddToStartup = new Button();
            this.btnRemoveFromStartup = new Button();
            this.btnTest = new Button();
            this.btnCreateShortcut = new Button();
            this.btnOpenStartupFolder = new Button();
            this.btnHelp = new Button();
            this.labelDelay = new Label();
            this.labelSeconds = new Label();
            this.groupBoxFiles = new GroupBox();
            this.groupBoxDelay = new GroupBox();
            this.btnDelay3 = new Button();
            this.btnDelay6 = new Button();
            this.btnDelay10 = new Button();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.menuItemEdit = new ToolStripMenuItem();
            this.menuItemEditPath = new ToolStripMenuItem();
            this.menuItemEditComment = new ToolStripMenuItem();
            this.menuItemStartNow = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.menuItemCreateShortcutItem = new ToolStripMenuItem();
            this.openFileDialog = new OpenFileDialog();
            this.btnSettings = new Button();
            this.listBoxFiles = new DoubleBufferedListBox();
            this.groupBoxFiles.SuspendLayout();
            this.groupBoxDelay.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxDelay
            // 
            this.textBoxDelay.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxDelay.Font = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.textBoxDelay.Location = new Point(58, 25);
            this.textBoxDelay.Name = "textBoxDelay";
            this.textBoxDelay.Size = new Size(60, 29);
            this.textBoxDelay.TabIndex = 1;
            this.textBoxDelay.Text = "0";
            this.textBoxDelay.TextAlign = HorizontalAlignment.Center;
            this.textBoxDelay.TextChanged += new EventHandler(this.textBoxDelay_TextChanged);
            this.textBoxDelay.KeyPress += new KeyPressEventHandler(this.textBoxDelay_KeyPress);
            // 
            // btnAdd
            // 
            this.btnAdd.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnAdd.Location = new Point(382, 124);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(80, 32);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "添加";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.BackColor = Color.FromArgb(255, 255, 192);
            this.btnRemove.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnRemove.ForeColor = Color.Black;
            this.btnRemove.Location = new Point(468, 124);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(80, 32);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = "删除";
            this.btnRemove.UseVisualStyleBackColor = false;
            this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnMoveUp.Location = new Point(382, 163);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new Size(80, 32);
            this.btnMoveUp.TabIndex = 4;
            this.btnMoveUp.Text = "上移";
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new EventHandler(this.btnMoveUp_Click);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnMoveDown.Location = new Point(382, 202);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new Size(80, 32);
            this.btnMoveDown.TabIndex = 5;
            this.btnMoveDown.Text = "下移";
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new EventHandler(this.btnMoveDown_Click);
            // 
            // btnClear
            // 
            this.btnClear.BackColor = Color.FromArgb(255, 192, 255);
            this.btnClear.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnClear.Location = new Point(468, 163);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(80, 32);
            this.btnClear.TabIndex = 6;
            this.btnClear.Text = "清空";
            this.btnClear.UseVisualStyleBackColor = false;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = Color.FromArgb(192, 255, 192);
            this.btnSave.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnSave.Location = new Point(382, 241);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(80, 32);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "保存配置";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnAddToStartup
            // 
            this.btnAddToStartup.BackColor = Color.FromArgb(255, 224, 192);
            this.btnAddToStartup.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnAddToStartup.Location = new Point(12, 289);
            this.btnAddToStartup.Name = "btnAddToStartup";
            this.btnAddToStartup.Size = new Size(101, 32);
            this.btnAddToStartup.TabIndex = 8;
            this.btnAddToStartup.Text = "添加开机启动";
            this.btnAddToStartup.UseVisualStyleBackColor = false;
            this.btnAddToStartup.Click += new EventHandler(this.btnAddToStartup_Click);
            // 
            // btnRemoveFromStartup
            // 
            this.btnRemoveFromStartup.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnRemoveFromStartup.Location = new Point(130, 289);
            this.btnRemoveFromStartup.Name = "btnRemoveFromStartup";
            this.btnRemoveFromStartup.Size = new Size(89, 32);
            this.btnRemoveFromStartup.TabIndex = 9;
            this.btnRemoveFromStartup.Text = "移除开机启动";
            this.btnRemoveFromStartup.UseVisualStyleBackColor = true;
            this.btnRemoveFromStartup.Click += new EventHandler(this.btnRemoveFromStartup_Click);
            // 
            // btnTest
            // 
            this.btnTest.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnTest.Location = new Point(468, 202);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new Size(80, 32);
            this.btnTest.TabIndex = 10;
            this.btnTest.Text = "测试";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new EventHandler(this.btnTest_Click);
            // 
            // btnCreateShortcut
            // 
            this.btnCreateShortcut.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnCreateShortcut.Location = new Point(442, 289);
            this.btnCreateShortcut.Name = "btnCreateShortcut";
            this.btnCreateShortcut.Size = new Size(105, 32);
            this.btnCreateShortcut.TabIndex = 11;
            this.btnCreateShortcut.Text = "创建快捷方式";
            this.btnCreateShortcut.UseVisualStyleBackColor = true;
            this.btnCreateShortcut.Click += new EventHandler(this.btnCreateShortcut_Click);
            // 
            // btnOpenStartupFolder
            // 
            this.btnOpenStartupFolder.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnOpenStartupFolder.Location = new Point(236, 289);
            this.btnOpenStartupFolder.Name = "btnOpenStartupFolder";
            this.btnOpenStartupFolder.Size = new Size(92, 32);
            this.btnOpenStartupFolder.TabIndex = 12;
            this.btnOpenStartupFolder.Text = "启动项文件夹";
            this.btnOpenStartupFolder.UseVisualStyleBackColor = true;
            this.btnOpenStartupFolder.Click += new EventHandler(this.btnOpenStartupFolder_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnHelp.Location = new Point(468, 241);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new Size(80, 32);
            this.btnHelp.TabIndex = 13;
            this.btnHelp.Text = "帮助";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
            // 
            // labelDelay
            // 
            this.labelDelay.AutoSize = true;
            this.labelDelay.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.labelDelay.Location = new Point(15, 30);
            this.labelDelay.Name = "labelDelay";
            this.labelDelay.Size = new Size(37, 20);
            this.labelDelay.TabIndex = 14;
            this.labelDelay.Text = "延迟";
            // 
            // labelSeconds
            // 
            this.labelSeconds.AutoSize = true;
            this.labelSeconds.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.labelSeconds.Location = new Point(128, 30);
            this.labelSeconds.Name = "labelSeconds";
            this.labelSeconds.Size = new Size(23, 20);
            this.labelSeconds.TabIndex = 15;
            this.labelSeconds.Text = "秒";
            // 
            // groupBoxFiles
            // 
            this.groupBoxFiles.Controls.Add(this.listBoxFiles);
            this.groupBoxFiles.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxFiles.Location = new Point(12, 12);
            this.groupBoxFiles.Name = "groupBoxFiles";
            this.groupBoxFiles.Size = new Size(364, 262);
            this.groupBoxFiles.TabIndex = 16;
            this.groupBoxFiles.TabStop = false;
            this.groupBoxFiles.Text = "启动项列表";
            // 
            // groupBoxDelay
            // 
            this.groupBoxDelay.Controls.Add(this.labelDelay);
            this.groupBoxDelay.Controls.Add(this.textBoxDelay);
            this.groupBoxDelay.Controls.Add(this.labelSeconds);
            this.groupBoxDelay.Controls.Add(this.btnDelay3);
            this.groupBoxDelay.Controls.Add(this.btnDelay6);
            this.groupBoxDelay.Controls.Add(this.btnDelay10);
            this.groupBoxDelay.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxDelay.Location = new Point(382, 12);
            this.groupBoxDelay.Name = "groupBoxDelay";
            this.groupBoxDelay.Size = new Size(166, 106);
            this.groupBoxDelay.TabIndex = 17;
            this.groupBoxDelay.TabStop = false;
            this.groupBoxDelay.Text = "延迟时间";
            // 
            // btnDelay3
            // 
            this.btnDelay3.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnDelay3.Location = new Point(10, 70);
            this.btnDelay3.Name = "btnDelay3";
            this.btnDelay3.Size = new Size(40, 26);
            this.btnDelay3.TabIndex = 18;
            this.btnDelay3.Text = "3s";
            this.btnDelay3.UseVisualStyleBackColor = true;
            this.btnDelay3.Click += new EventHandler(this.btnDelay3_Click);
            // 
            // btnDelay6
            // 
            this.btnDelay6.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnDelay6.Location = new Point(59, 70);
            this.btnDelay6.Name = "btnDelay6";
            this.btnDelay6.Size = new Size(40, 26);
            this.btnDelay6.TabIndex = 19;
            this.btnDelay6.Text = "6s";
            this.btnDelay6.UseVisualStyleBackColor = true;
            this.btnDelay6.Click += new EventHandler(this.btnDelay6_Click);
            // 
            // btnDelay10
            // 
            this.btnDelay10.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnDelay10.Location = new Point(108, 70);
            this.btnDelay10.Name = "btnDelay10";
            this.btnDelay10.Size = new Size(50, 26);
            this.btnDelay10.TabIndex = 20;
            this.btnDelay10.Text = "10s";
            this.btnDelay10.UseVisualStyleBackColor = true;
            this.btnDelay10.Click += new EventHandler(this.btnDelay10_Click);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.contextMenuStrip.ImageScalingSize = new Size(24, 24);
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.menuItemEdit,
                this.menuItemStartNow,
                this.toolStripSeparator1,
                this.menuItemCreateShortcutItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new Size(163, 82);
            // 
            // menuItemEdit
            // 
            this.menuItemEdit.DropDownItems.AddRange(new ToolStripItem[] {
                this.menuItemEditPath,
                this.menuItemEditComment});
            this.menuItemEdit.Name = "menuItemEdit";
            this.menuItemEdit.Size = new Size(162, 24);
            this.menuItemEdit.Text = "编辑";
            // 
            // menuItemEditPath
            // 
            this.menuItemEditPath.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.menuItemEditPath.Name = "menuItemEditPath";
            this.menuItemEditPath.Size = new Size(134, 24);
            this.menuItemEditPath.Text = "编辑路径";
            this.menuItemEditPath.Click += new EventHandler(this.menuItemEditPath_Click);
            // 
            // menuItemEditComment
            // 
            this.menuItemEditComment.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.menuItemEditComment.Name = "menuItemEditComment";
            this.menuItemEditComment.Size = new Size(134, 24);
            this.menuItemEditComment.Text = "编辑备注";
            this.menuItemEditComment.Click += new EventHandler(this.menuItemEditComment_Click);
            // 
            // menuItemStartNow
            // 
            this.menuItemStartNow.Name = "menuItemStartNow";
            this.menuItemStartNow.Size = new Size(162, 24);
            this.menuItemStartNow.Text = "立即启动";
            this.menuItemStartNow.Click += new EventHandler(this.menuItemStartNow_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(159, 6);
            // 
            // menuItemCreateShortcutItem
            // 
            this.menuItemCreateShortcutItem.Name = "menuItemCreateShortcutItem";
            this.menuItemCreateShortcutItem.Size = new Size(162, 24);
            this.menuItemCreateShortcutItem.Text = "创建桌面图标";
            this.menuItemCreateShortcutItem.Click += new EventHandler(this.menuItemCreateShortcutItem_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "可执行文件 (*.exe)|*.exe|批处理文件 (*.bat)|*.bat|所有文件 (*.*)|*.*";
            this.openFileDialog.Multiselect = true;
            this.openFileDialog.Title = "选择要添加的启动项";
            // 
            // btnSettings
            // 
            this.btnSettings.BackColor = Color.FromArgb(192, 192, 255);
            this.btnSettings.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnSettings.Location = new Point(345, 289);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new Size(80, 32);
            this.btnSettings.TabIndex = 20;
            this.btnSettings.Text = "启动方式";
            this.btnSettings.UseVisualStyleBackColor = false;
            this.btnSettings.Click += new EventHandler(this.btnSettings_Click);
            // 
            // listBoxFiles
            // 
            this.listBoxFiles.AllowDrop = true;
            this.listBoxFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxFiles.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBoxFiles.Font = new Font("Consolas", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.listBoxFiles.FormattingEnabled = true;
            this.listBoxFiles.ItemHeight = 22;
            this.listBoxFiles.Location = new Point(12, 25);
            this.listBoxFiles.Name = "listBoxFiles";
            this.listBoxFiles.Size = new Size(340, 224);
            this.listBoxFiles.TabIndex = 0;
            this.listBoxFiles.DrawItem += new DrawItemEventHandler(this.listBoxFiles_DrawItem);
            this.listBoxFiles.SelectedIndexChanged += new EventHandler(this.listBoxFiles_SelectedIndexChanged);
            this.listBoxFiles.DragDrop += new DragEventHandler(this.listBoxFiles_DragDrop);
            this.listBoxFiles.DragEnter += new DragEventHandler(this.listBoxFiles_DragEnter);
            this.listBoxFiles.DoubleClick += new EventHandler(this.listBoxFiles_DoubleClick);
            this.listBoxFiles.MouseDown += new MouseEventHandler(this.listBoxFiles_MouseDown);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(559, 334);
            this.Controls.Add(this.btnOpenStartupFolder);
            this.Controls.Add(this.groupBoxDelay);
            this.Controls.Add(this.groupBoxFiles);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCreateShortcut);
            this.Controls.Add(this.btnMoveDown);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.btnRemoveFromStartup);
            this.Controls.Add(this.btnAddToStartup);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnMoveUp);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "延迟启动工具_Delayed Startup Tool V2.1.2";
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new EventHandler(this.Form1_Load);
            this.groupBoxFiles.ResumeLayout(false);
            this.groupBoxDelay.ResumeLayout(false);
            this.groupBoxDelay.PerformLayout();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
