/*
 * Tests each job of the main window, one job per test. Each test writes config.json (sometimes
 * also settings.json or DelayedStartup.bat) into a fresh temp folder and opens Form1 through
 * Ui.OpenMain with its file paths pointed there. It then invokes private handlers by reflection
 * and checks three things: the in-memory startupItems list, the listBoxFiles rows, and what
 * reached disk. Modal dialogs a handler opens are answered through Ui.Answering, whose returned
 * message texts show which messages appeared and in what order. Scripts from Ui.Script append
 * their name, arguments and working folder to dir/log, which Ui.Log waits for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DelayedStartupTool.Tests
{
    /// <summary>One test for each job of the main window, Form1, loaded as the program loads it.</summary>
    public class MainWindowTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// empty temp folder and no files leak between tests.
        /// </summary>
        private readonly string dir = Ui.NewDir();

        /// <summary>
        /// The path the opened form is redirected to for its config; Saved reads the same file
        /// back.
        /// </summary>
        private string ConfigPath => Path.Combine(dir, "config.json");

        private Form1 Open(params StartupItem[] items)
        {
            // The config must be written before the form opens, because the form reads it while
            // showing; with no items this writes an empty JSON array.
            Ui.WriteConfig(ConfigPath, items);
            return Ui.OpenMain(dir);
        }

        private static List<StartupItem> Items(Form1 form)
        {
            // The private list the handlers edit; comparing it with the listbox rows and with
            // Saved tells apart changes kept in memory from changes written to disk.
            return Ui.Get<List<StartupItem>>(form, "startupItems");
        }

        private static DoubleBufferedListBox List(Form1 form)
        {
            return Ui.Get<DoubleBufferedListBox>(form, "listBoxFiles");
        }

        private List<StartupItem> Saved()
        {
            // Parses what is on disk right now, so a test can see whether a handler saved or only
            // changed memory.
            return JsonHelper.DeserializeItems(File.ReadAllText(ConfigPath));
        }

        private static string Paths(IEnumerable<StartupItem> items)
        {
            // Joins paths with spaces so order and content compare as one string, e.g. "/x/a.exe
            // /x/c.exe" after deleting b.
            return string.Join(" ", items.Select(i => i.FilePath));
        }

        private string NewFile(string name)
        {
            // Creates an empty real file for handlers and dialogs that need the path to exist; the
            // content is never read.
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "");
            return path;
        }

        [Fact]
        public void OpenReadsTheModeAndListsEachItemByCommentElseFileName()
        {
            // The mode is stored as a bare JSON string, and the form is expected to load it into
            // startupMode.
            File.WriteAllText(Path.Combine(dir, "settings.json"), "\"hidden\"");
            using (var form = Open(new StartupItem("/x/app.exe", 5), new StartupItem("/x/b.exe", 12, "备注")))
            {
                Assert.Equal("hidden", Ui.Get<string>(form, "startupMode"));
                Assert.Equal(2, List(form).Items.Count);
                // The display name falls back to the file name when the comment is empty: the
                // first item shows "app.exe", the second its comment "备注".
                Assert.Equal(new[] { "app.exe", "备注" }, Items(form).Select(i => (string)Ui.Call(form, "GetItemDisplayName", i)));
            }
        }

        [Fact]
        public void AddTakesSeveralFilesSkipsAListedPathInAnyCaseAndInheritsTheSelectedDelay()
        {
            string tool = NewFile("tool.exe");
            // TOOL.EXE differs from the listed tool.exe only in case, so adding it must be skipped
            // as a duplicate.
            string upper = NewFile("TOOL.EXE");
            string added = NewFile("new.exe");
            using (var form = Open(new StartupItem(tool, 7)))
            {
                // With the existing row selected, its delay of 7 is the one a newly added item
                // inherits.
                List(form).SelectedIndex = 0;
                Ui.Answering(() => Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty), dialog =>
                {
                    // The first combo box that is not a drop-down list is taken as the file name
                    // box; several quoted paths typed into it select several files at once.
                    Ui.All<ComboBox>(dialog).First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = "\"" + upper + "\" \"" + added + "\"";
                    Ui.Click(dialog, "Open");
                });

                // Only new.exe is added, after the existing item, because TOOL.EXE matches
                // tool.exe when case is ignored.
                Assert.Equal(tool + " " + added, Paths(Items(form)));
                Assert.Equal(7, Items(form)[1].Delay);
                Assert.Equal(2, List(form).Items.Count);
            }
        }

        [Fact]
        public void DroppedFilesAreAddedAndFoldersSkipped()
        {
            string file = NewFile("dropped.exe");
            using (var form = Open())
            {
                // One file and one freshly made empty folder are dropped together; only the file
                // may become an item.
                var data = new DataObject(DataFormats.FileDrop, new[] { file, Ui.NewDir() });
                Ui.Call(form, "listBoxFiles_DragDrop", List(form), new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));

                Assert.Equal(file, Paths(Items(form)));
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedItemAndClearAsksThenDeletesTheConfig()
        {
            using (var form = Open(new StartupItem("/x/a.exe", 1), new StartupItem("/x/b.exe", 2), new StartupItem("/x/c.exe", 3)))
            {
                List(form).SelectedIndex = 1;
                // Index 1 is b.exe, so removing it leaves a and c in their order.
                Ui.Call(form, "btnRemove_Click", null, EventArgs.Empty);
                Assert.Equal("/x/a.exe /x/c.exe", Paths(Items(form)));

                // Answering No to the confirmation must leave both the list and config.json
                // untouched.
                Ui.Answering(() => Ui.Call(form, "btnClear_Click", null, EventArgs.Empty), Ui.Press(DialogResult.No));
                Assert.Equal(2, Items(form).Count);
                Assert.True(File.Exists(ConfigPath));

                // With Yes, clearing empties memory and the listbox and deletes config.json rather
                // than writing an empty list to it.
                var shown = Ui.Answering(() => Ui.Call(form, "btnClear_Click", null, EventArgs.Empty), Ui.Press(DialogResult.Yes));
                Assert.Equal(new[] { "确定要清空所有启动项吗？" }, shown);
                Assert.Empty(Items(form));
                Assert.Empty(List(form).Items);
                Assert.False(File.Exists(ConfigPath));
            }
        }

        [Fact]
        public void MoveUpAndDownSwapTheSelectedItemWithoutSaving()
        {
            using (var form = Open(new StartupItem("/x/a.exe", 1), new StartupItem("/x/b.exe", 2)))
            {
                List(form).SelectedIndex = 1;
                Ui.Call(form, "btnMoveUp_Click", null, EventArgs.Empty);
                Assert.Equal("/x/b.exe /x/a.exe", Paths(Items(form)));
                // Same checks that the listbox row is the very StartupItem held in startupItems,
                // so the swap happened in both and not on copies.
                Assert.Same(Items(form)[0], List(form).Items[0]);
                Assert.Equal(0, List(form).SelectedIndex);
                // Disk still has the old order: moving with the buttons changes memory only until
                // the user saves.
                Assert.Equal("/x/a.exe /x/b.exe", Paths(Saved()));

                Ui.Call(form, "btnMoveDown_Click", null, EventArgs.Empty);
                Assert.Equal("/x/a.exe /x/b.exe", Paths(Items(form)));
                // Moving down from row 0 swaps the pair back and the selection follows the item to
                // row 1.
                Assert.Equal(1, List(form).SelectedIndex);
            }
        }

        [Fact]
        public void DraggingARowReordersTheListAndSavesAtOnce()
        {
            using (var form = Open(new StartupItem("/x/a.exe", 1), new StartupItem("/x/b.exe", 2), new StartupItem("/x/c.exe", 3)))
            {
                var list = List(form);
                // originalIndex and hoverIndex are set directly instead of dragging with the
                // mouse, so OnDragDrop sees row 0 dropped on row 2, with the item passed under the
                // "ListBoxItem" format.
                Ui.Set(list, "originalIndex", 0);
                Ui.Set(list, "hoverIndex", 2);
                var data = new DataObject("ListBoxItem", list.Items[0]);
                Ui.Call(list, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));

                // Moving a from 0 to 2 yields b c a; unlike the buttons, a drag is written to disk
                // at once and the moved row stays selected at index 2.
                Assert.Equal("/x/b.exe /x/c.exe /x/a.exe", Paths(Items(form)));
                Assert.Equal("/x/b.exe /x/c.exe /x/a.exe", Paths(Saved()));
                Assert.Equal(2, list.SelectedIndex);
            }
        }

        [Fact]
        public void TheDelayBoxTakesDigitsOnlyAndTheQuickButtonsSetIt()
        {
            using (var form = Open(new StartupItem("/x/a.exe", 4)))
            {
                List(form).SelectedIndex = 0;
                var box = Ui.Get<TextBox>(form, "textBoxDelay");
                // Selecting a row copies its delay into the box.
                Assert.Equal("4", box.Text);

                // Text that is not all digits is rejected and the box returns to the item's delay
                // of 4, while "15" goes straight into the selected item.
                box.Text = "5x";
                Assert.Equal("4", box.Text);
                box.Text = "15";
                Assert.Equal(15, Items(form)[0].Delay);
                Ui.Call(form, "btnDelay3_Click", null, EventArgs.Empty);
                // The quick button overwrites the delay just typed, here with 3.
                Assert.Equal(3, Items(form)[0].Delay);

                var letter = new KeyPressEventArgs('a');
                var digit = new KeyPressEventArgs('7');
                Ui.Call(form, "textBoxDelay_KeyPress", box, letter);
                Ui.Call(form, "textBoxDelay_KeyPress", box, digit);
                // Handled set on a letter drops the keystroke; a digit is left unhandled so it
                // reaches the box.
                Assert.True(letter.Handled);
                Assert.False(digit.Handled);
            }
        }

        [Fact]
        public void SaveWritesTheConfigInJsonHelpersFormat()
        {
            using (var form = Open(new StartupItem("/x/a.exe", 4, "备注", "-q")))
            {
                // Only memory holds the new delay of 9; saving must write it and confirm with one
                // message.
                Items(form)[0].Delay = 9;
                var shown = Ui.Answering(() => Ui.Call(form, "btnSave_Click", null, EventArgs.Empty), Ui.Press(DialogResult.OK));

                Assert.Equal(new[] { "配置已保存" }, shown);
                // The file must match JsonHelper.SerializeItems of the same list exactly, so the
                // form and the helper write identical text.
                Assert.Equal(JsonHelper.SerializeItems(Items(form)), File.ReadAllText(ConfigPath));
                Assert.Equal(9, Saved()[0].Delay);
            }
        }

        [Fact]
        public void ChangingTheModeKeepsItAndDeletesTheOldModesEntry()
        {
            // The old mode is bat with its batch file present; choosing the 隐藏启动 radio button must
            // write "hidden" and delete the batch of the mode being left.
            string bat = Path.Combine(dir, "DelayedStartup.bat");
            File.WriteAllText(Path.Combine(dir, "settings.json"), "\"bat\"");
            File.WriteAllText(bat, "@echo off\r\n");
            using (var form = Open(new StartupItem("/x/a.exe", 1)))
            {
                Ui.Answering(() => Ui.Call(form, "btnSettings_Click", null, EventArgs.Empty), dialog =>
                {
                    Ui.All<RadioButton>(dialog).First(r => r.Text == "隐藏启动").Checked = true;
                    Ui.Click(dialog, "确定");
                });

                Assert.Equal("\"hidden\"", File.ReadAllText(Path.Combine(dir, "settings.json")));
                Assert.False(File.Exists(bat));
            }
        }

        [Fact]
        public void AddToStartupInBatModeSavesTheConfigAndWritesEachItemIntoTheBatch()
        {
            File.WriteAllText(Path.Combine(dir, "settings.json"), "\"bat\"");
            using (var form = Open(new StartupItem("/x/a.exe", 3, "备注", "-min"), new StartupItem("/x/b.exe", 0)))
            {
                // The delay of 6 exists only in memory, so finding it in config.json shows that
                // adding to startup saves the config first.
                Items(form)[1].Delay = 6;
                var shown = Ui.Answering(() => Ui.Call(form, "btnAddToStartup_Click", null, EventArgs.Empty), Ui.Press(DialogResult.OK));

                Assert.Equal(new[] { "已添加到开机启动（命令行模式），配置已自动保存" }, shown);
                Assert.Equal(6, Saved()[1].Delay);
                // The batch is read as GB2312, the encoding its Chinese lines are expected in.
                var bat = File.ReadAllLines(Path.Combine(dir, "DelayedStartup.bat"), Encoding.GetEncoding("GB2312"));
                // Each item is expected as a comment line naming its comment, an echo giving the
                // delay in seconds and a start line with the quoted path followed by the
                // arguments. b.exe has neither comment nor arguments, so its start line ends at
                // the path.
                Assert.Contains(":: 准备启动: 备注", bat);
                Assert.Contains("start \"\" \"/x/a.exe\" -min", bat);
                Assert.Contains("echo 将在 6 秒后启动...", bat);
                Assert.Contains("start \"\" \"/x/b.exe\"", bat);
            }
        }

        [Fact]
        public void RemoveFromStartupDeletesTheBatchOrSaysThereIsNone()
        {
            string bat = Path.Combine(dir, "DelayedStartup.bat");
            File.WriteAllText(bat, "");
            using (var form = Open())
            {
                // The first call deletes the existing batch and reports removal; with the file
                // gone, the second reports that none was found.
                var first = Ui.Answering(() => Ui.Call(form, "btnRemoveFromStartup_Click", null, EventArgs.Empty), Ui.Press(DialogResult.OK));
                var second = Ui.Answering(() => Ui.Call(form, "btnRemoveFromStartup_Click", null, EventArgs.Empty), Ui.Press(DialogResult.OK));

                Assert.False(File.Exists(bat));
                Assert.Equal(new[] { "已移除开机启动", "未找到启动项" }, first.Concat(second));
            }
        }

        [Fact]
        public void TestStartsThisToolWithLaunchAndThenCoolsDown()
        {
            string script = Ui.Script(dir, "tested");
            // The test button runs this program with /launch, and that process reads the
            // config.json beside the assembly rather than the one in dir. So the item to run is
            // written there with the argument "now", and deleted in finally.
            string exeConfig = Path.Combine(Path.GetDirectoryName(typeof(Form1).Assembly.Location), "config.json");
            Ui.WriteConfig(exeConfig, new StartupItem(script, 0, "", "now"));
            try
            {
                using (var form = Open(new StartupItem(script, 0)))
                {
                    var button = Ui.Get<Button>(form, "btnTest");
                    Ui.Call(form, "btnTest_Click", null, EventArgs.Empty);
                    // After one click the button becomes a disabled five-second cool-down.
                    Assert.Equal("冷却 5s...", button.Text);
                    Assert.False(button.Enabled);

                    // A second click during the cool-down only warns and starts no second run. The
                    // log therefore holds exactly one line, and its "now" argument shows the item
                    // came from the config beside the assembly.
                    var shown = Ui.Answering(() => Ui.Call(form, "btnTest_Click", null, EventArgs.Empty), Ui.Press(DialogResult.OK));
                    Assert.Equal(new[] { "测试正在进行中，请等待完成" }, shown);
                    Assert.Equal(new[] { "tested now " + Path.GetDirectoryName(script) }, Ui.Log(dir, 1));
                }
            }
            finally
            {
                File.Delete(exeConfig);
            }
        }

        [Fact]
        public void SelfCheckInBatModeOffersTheBatchItemsWhenTheyDiffer()
        {
            File.WriteAllText(Path.Combine(dir, "settings.json"), "\"bat\"");
            // The batch holds b.exe with delay 3, comment 备注 and -q, while config.json holds
            // a.exe, so the self check at load finds them different and asks.
            File.WriteAllText(Path.Combine(dir, "DelayedStartup.bat"),
                ":: 准备启动: 备注\r\necho 将在 3 秒后启动...\r\nstart \"\" \"/x/b.exe\" -q\r\n", Encoding.GetEncoding("GB2312"));
            Ui.WriteConfig(ConfigPath, new StartupItem("/x/a.exe", 1));

            string question = null;
            // The first answer accepts the 启动自检 question with Yes and records its title; the
            // second acknowledges the message that follows.
            using (var form = Ui.OpenMain(dir, dialog => { question = dialog.Text; dialog.DialogResult = DialogResult.Yes; }, Ui.Press(DialogResult.OK)))
            {
                var item = Items(form).Single();
                // The batch's single item replaces the config both in memory and on disk, with
                // every field carried over.
                Assert.Equal(new object[] { "/x/b.exe", 3, "备注", "-q" }, new object[] { item.FilePath, item.Delay, item.Comment, item.Arguments });
                Assert.Equal("/x/b.exe", Paths(Saved()));
                Assert.Equal("启动自检", question);
            }
        }

        [Fact]
        public void DoubleClickOnAMissingFileWarnsAndOnAFileOpensExplorerQuietly()
        {
            using (var form = Open(new StartupItem("/nowhere/a.exe", 1), new StartupItem(NewFile("here.exe"), 1)))
            {
                List(form).SelectedIndex = 0;
                // A path that does not exist gives one warning message.
                var missing = Ui.Answering(() => Ui.Call(form, "listBoxFiles_DoubleClick", null, EventArgs.Empty), Ui.Press(DialogResult.OK));
                List(form).SelectedIndex = 1;
                // An existing file opens no dialog at all, so Answering records nothing.
                var present = Ui.Answering(() => Ui.Call(form, "listBoxFiles_DoubleClick", null, EventArgs.Empty));

                Assert.Equal(new[] { "文件路径不存在" }, missing);
                Assert.Empty(present);
            }
        }

        [Fact]
        public void EditPathKeepsArgumentsOnlyForExeAndEditCommentSaves()
        {
            using (var form = Open(new StartupItem("/x/a.exe", 1, "", "-a")))
            {
                List(form).SelectedIndex = 0;
                Action<string, string> editPath = (path, arguments) => Ui.Answering(() => Ui.Call(form, "menuItemEditPath_Click", null, EventArgs.Empty), dialog =>
                {
                    // The edit dialog's first text box holds the path and its second the
                    // arguments.
                    var boxes = Ui.All<TextBox>(dialog).ToList();
                    boxes[0].Text = path;
                    boxes[1].Text = arguments;
                    Ui.Click(dialog, "保存");
                });

                editPath("/x/b.exe", "-b");
                Assert.Equal(new[] { "/x/b.exe", "-b" }, new[] { Saved()[0].FilePath, Saved()[0].Arguments });
                // Arguments are kept only for an .exe path: changing to /x/c.sh saves an empty
                // argument string even though -c was typed.
                editPath("/x/c.sh", "-c");
                Assert.Equal(new[] { "/x/c.sh", "" }, new[] { Saved()[0].FilePath, Saved()[0].Arguments });

                Ui.Answering(() => Ui.Call(form, "menuItemEditComment_Click", null, EventArgs.Empty), dialog =>
                {
                    Ui.All<TextBox>(dialog).Single().Text = "新备注";
                    Ui.Click(dialog, "保存");
                });
                // Editing the comment is written to disk without a separate save.
                Assert.Equal("新备注", Saved()[0].Comment);
            }
        }

        [Fact]
        public void StartNowRunsTheItemWithItsArgumentsInItsFolder()
        {
            // A delay of 30 seconds is longer than Ui.Log's default 15-second wait, so a log line
            // shows that starting now skips the delay; the line also shows the arguments and the
            // script's folder as working directory.
            string script = Ui.Script(dir, "started");
            using (var form = Open(new StartupItem(script, 30, "", "one two")))
            {
                List(form).SelectedIndex = 0;
                Ui.Call(form, "menuItemStartNow_Click", null, EventArgs.Empty);

                Assert.Equal(new[] { "started one two " + Path.GetDirectoryName(script) }, Ui.Log(dir, 1));
            }
        }

        [Fact]
        public void RightClickOrALongPressOnARowOpensTheMenuForIt()
        {
            using (var form = Open(new StartupItem("/x/a.exe", 1), new StartupItem("/x/b.exe", 2)))
            {
                var list = List(form);
                var menu = Ui.Get<ContextMenuStrip>(form, "contextMenuStrip");
                // A point 5 pixels inside row 1 falls on that row when the list hit-tests it.
                var row = list.GetItemRectangle(1);
                var point = new System.Drawing.Point(row.X + 5, row.Y + 5);
                // The window moves off the pointer and the moves queued so far are let through, so
                // that no real mouse move reaches the list during the press.
                form.Location = new System.Drawing.Point(Cursor.Position.X + 50, Cursor.Position.Y + 50);
                Ui.Pump(200);

                // A right press opens the menu at once and selects the row under the pointer.
                Ui.Call(form, "listBoxFiles_MouseDown", list, new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0));
                Assert.True(menu.Visible);
                Assert.Equal(1, list.SelectedIndex);
                menu.Close();
                // Selection is moved back to row 0, so a later change to 1 can only come from the
                // long press.
                list.SelectedIndex = 0;

                Ui.Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
                Ui.Call(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
                // A quick left press and release must not open the menu.
                Assert.False(menu.Visible);
                LongPress(list, point);
                Assert.True(menu.Visible);
                Assert.Equal(1, list.SelectedIndex);
                menu.Close();
            }
        }

        private static void LongPress(DoubleBufferedListBox list, System.Drawing.Point point)
        {
            Ui.Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
            // Pumping the message loop for 800 ms lets the list's timers tick between press and
            // release, which a plain wait would block.
            Ui.Pump(800);
            Ui.Call(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
        }

        [Fact]
        public void HelpShowsFourTabs()
        {
            using (var form = Open())
            {
                string[] tabs = null;
                Ui.Answering(() => Ui.Call(form, "btnHelp_Click", null, EventArgs.Empty), dialog =>
                {
                    tabs = Ui.All<TabControl>(dialog).Single().TabPages.Cast<TabPage>().Select(t => t.Text).ToArray();
                    // The help dialog is closed directly, because it is not answered with a
                    // DialogResult.
                    dialog.Close();
                });

                Assert.Equal(new[] { "功能介绍", "使用方法", "注意事项", "快捷键" }, tabs);
            }
        }
    }
}
