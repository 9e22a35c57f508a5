/*
 * Checks the rules beneath the main window's jobs by calling JsonHelper and Form1's private
 * helpers directly. The areas covered are JSON round trips and tolerant reading, writing and
 * parsing DelayedStartup.bat, escaping echo text, item equality, moves out of range, and the self
 * check at load. Most tests build a Form1 without showing it and inject startupItems by
 * reflection. The move and self-check tests open it through Ui.OpenMain so any files it writes
 * land in a temp folder.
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
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        private static string Text(StartupItem item)
        {
            // Puts all four fields in one |-separated string so whole items compare in one
            // assertion; null fields print as empty.
            return item.FilePath + "|" + item.Delay + "|" + item.Comment + "|" + item.Arguments;
        }

        [Fact]
        public void JsonRoundTripKeepsQuotesBackslashesTabsAndNewlines()
        {
            var items = new List<StartupItem>
            {
                new StartupItem("C:\\Program Files\\a \"b\".exe", 12, "tab\there}\r\nnext", "-x {\"y\\\""),
                new StartupItem(null, 0)
            };

            var back = JsonHelper.DeserializeItems(JsonHelper.SerializeItems(items));

            // The item with a null path reads back as "|0||", so null and empty strings are equal
            // after a round trip.
            Assert.Equal(new[] { Text(items[0]), "|0||" }, back.Select(Text));
        }

        [Fact]
        public void JsonReadsBlankBracketlessAndBrokenInputAsFarAsItGoes()
        {
            Assert.Empty(JsonHelper.DeserializeItems("  \r\n"));
            Assert.Empty(JsonHelper.DeserializeItems("[]"));
            // A lone object without array brackets yields nothing, the same as blank text and an
            // empty array.
            Assert.Empty(JsonHelper.DeserializeItems("{ \"Item1\": \"a.exe\", \"Item2\": 3 }"));
            Assert.Equal("[]", JsonHelper.SerializeItems(new List<StartupItem>()));

            // The second object never closes its brace, so only the complete first object is read,
            // and its missing delay becomes 0.
            var items = JsonHelper.DeserializeItems("[ { \"Item1\": \"a.exe\", \"Item3\": \"c\" }, { \"Item1\": \"b.exe\", \"Item2\": 4 ]");
            Assert.Equal(new[] { "a.exe|0|c|" }, items.Select(Text));
        }

        private static Form1 FormWith(params StartupItem[] items)
        {
            var form = new Form1();
            // Injecting the list without showing the form keeps these helpers away from any config
            // file.
            Ui.Set(form, "startupItems", items.ToList());
            return form;
        }

        private static List<StartupItem> Parse(Form1 form, string bat)
        {
            return (List<StartupItem>)Ui.Call(form, "ParseStartupItemsFromBat", bat);
        }

        [Fact]
        public void TheBatchReadsBackAsItsItemsScriptsIncludedLessCommentsEqualToTheFileName()
        {
            using (var form = FormWith(
                new StartupItem("/x/a.exe", 3, "", "-a \"q\""),
                new StartupItem("/x/c.bat", 2, "脚本"),
                new StartupItem("/x/b.exe", 0, "b.exe"),
                new StartupItem("/x/d.exe", 5, "备注 & 100%")))
            {
                var items = Parse(form, (string)Ui.Call(form, "GenerateBatContent"));

                // Generating then parsing returns every item, the .bat one included. A comment
                // equal to the file name, "b.exe", reads back empty, and & and % in a comment
                // survive the escaping.
                Assert.Equal(new[] { "/x/a.exe|3||-a \"q\"", "/x/c.bat|2|脚本|", "/x/b.exe|0||", "/x/d.exe|5|备注 & 100%|" }, items.Select(Text));
            }
        }

        [Fact]
        public void TheBatchParserResetsOnOtherLinesAndReadsUnquotedAndCallLines()
        {
            using (var form = new Form1())
            {
                // 丢弃 is followed directly by a set line and is lost, so a.exe gets no comment or
                // delay. 保留 and its 4 seconds survive a set line after the echo. An unquoted start
                // splits at the first space into path and arguments, and call lines read as items
                // with delay 0.
                string bat = ":: 准备启动: 丢弃\nset X=1\nstart \"\" \"/x/a.exe\"\n"
                    + ":: 准备启动: 保留\necho 将在 4 秒后启动...\nset Y=2\nstart \"\" /x/b.exe -v\n"
                    + "call \"/x/c.exe\"\ncall \"/x/d.bat\"\n";

                Assert.Equal(new[] { "/x/a.exe|0||", "/x/b.exe|4|保留|-v", "/x/c.exe|0||", "/x/d.bat|0||" }, Parse(form, bat).Select(Text));
            }
        }

        [Fact]
        public void EchoLinesEscapeCmdCharactersCaretFirst()
        {
            using (var form = new Form1())
            {
                // Carets are doubled first, otherwise the carets added before & | < > would be
                // doubled again; "a^b" gives "a^^b", "&c" gives "^&c", and % becomes %%.
                Assert.Equal("a^^b^&c^|d^<e^>f%%g", Ui.Call(form, "EscapeBatchEcho", "a^b&c|d<e>f%g"));
                Assert.Null(Ui.Call(form, "EscapeBatchEcho", new object[] { null }));
            }
        }

        [Fact]
        public void ItemsAreEqualInOrderWithPathsInAnyCase()
        {
            using (var form = new Form1())
            {
                // Equality is ordered and ignores case only in paths; delay, comment (case
                // included) and arguments must match exactly, and lists of different length
                // differ.
                Func<StartupItem[], StartupItem[], bool> equal = (a, b) => (bool)Ui.Call(form, "StartupItemsEqual", a.ToList(), b.ToList());
                var a1 = new StartupItem("/x/A.exe", 1, "c", "-a");
                var b2 = new StartupItem("/x/b.exe", 2);

                Assert.True(equal(new[] { a1, b2 }, new[] { new StartupItem("/X/a.EXE", 1, "c", "-a"), b2 }));
                Assert.False(equal(new[] { a1, b2 }, new[] { b2, a1 }));
                Assert.False(equal(new[] { a1 }, new[] { a1, b2 }));
                Assert.False(equal(new[] { a1 }, new[] { new StartupItem("/x/A.exe", 2, "c", "-a") }));
                Assert.False(equal(new[] { a1 }, new[] { new StartupItem("/x/A.exe", 1, "C", "-a") }));
                Assert.False(equal(new[] { a1 }, new[] { new StartupItem("/x/A.exe", 1, "c", "-b") }));
            }
        }

        [Fact]
        public void AMoveOutOfRangeOrOntoItselfChangesNothingAndSavesNothing()
        {
            string dir = Ui.NewDir();
            using (var form = Ui.OpenMain(dir))
            {
                var items = new[] { new StartupItem("/x/a.exe", 1), new StartupItem("/x/b.exe", 2) }.ToList();
                Ui.Set(form, "startupItems", items);
                // Each pair is (from, to); a negative index, an index of 2 in a two-item list, or
                // from equal to to must leave the order alone and write no config.json.
                foreach (var move in new[] { new[] { -1, 0 }, new[] { 0, -1 }, new[] { 2, 0 }, new[] { 0, 2 }, new[] { 1, 1 } })
                    Ui.Call(form, "ListBoxFiles_ItemMoved", null, new ItemMovedEventArgs(move[0], move[1]));

                Assert.Equal("/x/a.exe /x/b.exe", string.Join(" ", items.Select(i => i.FilePath)));
                Assert.False(File.Exists(Path.Combine(dir, "config.json")));
            }
        }

        [Fact]
        public void SelfCheckOffersToStartTheConfigFromTheBatchAndIsQuietWhenTheyMatch()
        {
            string dir = Ui.NewDir();
            string config = Path.Combine(dir, "config.json");
            File.WriteAllText(Path.Combine(dir, "settings.json"), "\"bat\"");
            File.WriteAllText(Path.Combine(dir, "DelayedStartup.bat"), "start \"\" \"/x/b.exe\"\n", Encoding.GetEncoding("GB2312"));

            string asked = null;
            // Answering No leaves config.json unwritten.
            using (Ui.OpenMain(dir, d => { asked = d.Text; d.DialogResult = DialogResult.No; }))
            {
                Assert.Equal("启动自检", asked);
                Assert.False(File.Exists(config));
            }
            // Yes then OK writes the batch's b.exe into config.json.
            using (Ui.OpenMain(dir, Ui.Press(DialogResult.Yes), Ui.Press(DialogResult.OK)))
            {
                Assert.Equal("/x/b.exe", JsonHelper.DeserializeItems(File.ReadAllText(config)).Single().FilePath);
            }
            asked = null;
            // Now the config matches the batch, so no question is asked and asked stays null.
            using (Ui.OpenMain(dir, d => { asked = d.Text; d.DialogResult = DialogResult.No; }))
            {
                Assert.Null(asked);
            }
        }
    }
}
