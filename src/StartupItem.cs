/*
 * Defines a startup entry that stores a path, a delay, a comment and argument text in Item1 to
 * Item4, with named properties as aliases, and reads and writes lists of such entries as JSON by
 * hand. SerializeItems writes an array of flat objects, one per line, and escapes strings through
 * EscapeJsonString. DeserializeItems strips the outer brackets, SplitJsonObjects cuts out each
 * top-level object, and ParseItem pulls out the four keys through ExtractValue, whose unescaping
 * mirrors EscapeJsonString. The reader expects the writer's layout, with exactly one space after
 * each key's colon and the delay as plain digits.
 */
using System;

namespace DelayedStartupTool
{
    /// <summary>
    ///     表示单个启动项
    /// </summary>
    public class StartupItem
    {
        // 为了兼容JSON序列化，保留Item1-Item4属性
        public string Item1 { get; set; }
        /// <summary>
        /// Delay value; ExtractValue reads digits only, so a leading minus sign stops the read and
        /// the value parses as 0.
        /// </summary>
        public int Item2 { get; set; }
        public string Item3 { get; set; }
        public string Item4 { get; set; }

        // 提供更有意义的属性名
        public string FilePath
        {
            // FilePath and Delay pass values through unchanged, so FilePath returns null if null
            // was stored.
            get { return Item1; }
            set { Item1 = value; }
        }

        public int Delay
        {
            get { return Item2; }
            set { Item2 = value; }
        }

        public string Comment
        {
            // Comment and Arguments never return null: a stored null reads as empty text, while
            // Item3 and Item4 keep the null.
            get { return Item3 ?? string.Empty; }
            set { Item3 = value; }
        }

        public string Arguments
        {
            get { return Item4 ?? string.Empty; }
            set { Item4 = value; }
        }

        /// <summary>
        ///     默认构造函数
        /// </summary>
        public StartupItem()
        {
            // Starts all text fields empty and the delay at 0, which is what the reader yields for
            // missing keys.
            FilePath = string.Empty;
            Delay = 0;
            Comment = string.Empty;
            Arguments = string.Empty;
        }

        /// <summary>
        ///     基本构造函数
        /// </summary>
        public StartupItem(string filePath, int delay)
        {
            FilePath = filePath;
            Delay = delay;
            Comment = string.Empty;
            Arguments = string.Empty;
        }

        /// <summary>
        ///     带注释的构造函数
        /// </summary>
        public StartupItem(string filePath, int delay, string comment)
        {
            FilePath = filePath;
            Delay = delay;
            // A null comment is stored as null in Item3 and reads back as empty through Comment.
            Comment = comment;
            Arguments = string.Empty;
        }

        /// <summary>
        ///     完整构造函数
        /// </summary>
        public StartupItem(string filePath, int delay, string comment, string arguments)
        {
            FilePath = filePath;
            Delay = delay;
            Comment = comment;
            Arguments = arguments;
        }
    }

    /// <summary>
    ///     轻量级JSON处理帮助类
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        ///     将JSON字符串反序列化为StartupItem列表
        /// </summary>
        public static System.Collections.Generic.List<StartupItem> DeserializeItems(string json)
        {
            // A list is returned in every case that reaches this point; unreadable text gives an
            // empty or shorter list.
            var result = new System.Collections.Generic.List<StartupItem>();

            // Trimming first keeps surrounding whitespace from defeating the "[]" and bracket
            // checks.
            json = json.Trim();
            if (string.IsNullOrEmpty(json) || json == "[]")
                return result;

            // An exception ends parsing but keeps the items already added, because result grows as
            // each object is read.
            try
            {
                // 移除开头和结尾的方括号
                if (json.StartsWith("[") && json.EndsWith("]"))
                {
                    // Text not wrapped in brackets yields an empty list; this substring drops
                    // exactly the two outer brackets.
                    string content = json.Substring(1, json.Length - 2);
                    string[] items = SplitJsonObjects(content);

                    foreach (string itemStr in items)
                    {
                        var item = ParseItem(itemStr);
                        // ParseItem returns null only for an object that threw while being read,
                        // and such objects are skipped.
                        if (item != null)
                            result.Add(item);
                    }
                }
            }
            catch { /* 解析失败忽略 */ }

            return result;
        }

        /// <summary>
        ///     将StartupItem列表序列化为JSON字符串
        /// </summary>
        public static string SerializeItems(System.Collections.Generic.List<StartupItem> items)
        {
            // A null or empty list is written as "[]", which DeserializeItems turns back into an
            // empty list.
            if (items == null || items.Count == 0)
                return "[]";

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("[");

            for (int i = 0; i < items.Count; i++)
            {
                // Each item becomes one line such as { "Item1": "a.exe", "Item2": 30, "Item3": "",
                // "Item4": "" }, where each key, colon and single space match the pattern
                // ExtractValue searches for.
                sb.Append("  { \"Item1\": \"");
                sb.Append(EscapeJsonString(items[i].FilePath));
                sb.Append("\", \"Item2\": ");
                // The delay is written as a bare, unquoted number, so ExtractValue takes its
                // number branch.
                sb.Append(items[i].Delay);
                sb.Append(", \"Item3\": \"");
                sb.Append(EscapeJsonString(items[i].Comment));
                sb.Append("\", \"Item4\": \"");
                sb.Append(EscapeJsonString(items[i].Arguments));
                sb.Append("\" }");
                // A comma follows every item except the last.
                if (i < items.Count - 1)
                    sb.Append(",");
                sb.AppendLine();
            }

            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Splits the array body into top-level {...} texts by counting braces. Text outside any
        /// object, such as commas and line breaks, is dropped, and nested braces stay inside their
        /// object. Braces inside a string value are text and are not counted.
        /// </summary>
        private static string[] SplitJsonObjects(string content)
        {
            var result = new System.Collections.Generic.List<string>();
            int braceDepth = 0;
            var currentObject = new System.Text.StringBuilder();
            bool inString = false;
            bool escaped = false;

            foreach (char c in content)
            {
                // Inside a string every character, braces included, is only copied, so braceDepth
                // changes only outside strings.
                if (inString || c == '"')
                {
                    // A quote opens or closes a string unless a backslash escapes it.
                    if (escaped)
                        escaped = false;
                    else if (c == '\\')
                        escaped = true;
                    else if (c == '"')
                        inString = !inString;
                    // Quotes outside any object are tracked for string state but not kept.
                    if (braceDepth > 0)
                        currentObject.Append(c);
                }
                else if (c == '{')
                {
                    braceDepth++;
                    currentObject.Append(c);
                }
                else if (c == '}')
                {
                    braceDepth--;
                    currentObject.Append(c);
                    // Depth back at 0 closes a top-level object: "{a}, {b}" yields "{a}" and
                    // "{b}".
                    if (braceDepth == 0)
                    {
                        result.Add(currentObject.ToString().Trim());
                        currentObject.Clear();
                    }
                }
                else if (braceDepth > 0)
                {
                    currentObject.Append(c);
                }
            }

            return result.ToArray();
        }

        private static StartupItem ParseItem(string itemStr)
        {
            try
            {
                // Missing keys read as empty text, so an object without Item2 gets delay 0 and one
                // without Item1 gets an empty path.
                string item1 = ExtractValue(itemStr, "Item1");
                string item2Str = ExtractValue(itemStr, "Item2");
                string item3 = ExtractValue(itemStr, "Item3");
                string item4 = ExtractValue(itemStr, "Item4");

                int delay = 0;
                // TryParse leaves delay at 0 when the text is empty or outside the int range, such
                // as eleven digits.
                int.TryParse(item2Str, out delay);

                return new StartupItem(item1, delay, item3, item4);
            }
            catch
            {
                return null;
            }
        }

        private static string ExtractValue(string json, string key)
        {
            // The pattern includes the quotes, the colon and one space, so "Item2":30 written
            // without the space is not found and reads as empty.
            string pattern = "\"" + key + "\": ";
            int keyIndex = json.IndexOf(pattern);
            if (keyIndex == -1)
                return string.Empty;

            keyIndex += pattern.Length;
            // A key at the very end of the text has no value.
            if (keyIndex >= json.Length)
                return string.Empty;

            // 字符串值
            if (json[keyIndex] == '\"')
            {
                // Skips the opening quote. Reading stops at the first unescaped quote, or at the
                // end of the text if no quote closes the string.
                keyIndex++;
                var sb = new System.Text.StringBuilder();
                while (keyIndex < json.Length)
                {
                    // A backslash that is the last character is not treated as an escape and is
                    // copied as it is.
                    if (json[keyIndex] == '\\' && keyIndex + 1 < json.Length)
                    {
                        keyIndex++;
                        if (json[keyIndex] == 'n')
                            sb.Append('\n');
                        else if (json[keyIndex] == 'r')
                            sb.Append('\r');
                        else if (json[keyIndex] == 't')
                            sb.Append('\t');
                        else if (json[keyIndex] == '\\')
                            sb.Append('\\');
                        else if (json[keyIndex] == '\"')
                            sb.Append('\"');
                        else
                            sb.Append(json[keyIndex]);
                    }
                    else if (json[keyIndex] == '\"')
                    {
                        break;
                    }
                    else
                    {
                        sb.Append(json[keyIndex]);
                    }
                    keyIndex++;
                }
                return sb.ToString();
            }
            // 数字值
            else
            {
                // Reads unsigned digits only: "Item2": 30 } gives "30", and -5 gives empty text
                // because the minus sign stops the loop.
                var sb = new System.Text.StringBuilder();
                while (keyIndex < json.Length &&
                       char.IsDigit(json[keyIndex]))
                {
                    sb.Append(json[keyIndex]);
                    keyIndex++;
                }
                return sb.ToString();
            }
        }

        private static string EscapeJsonString(string str)
        {
            // Null and empty text are both written as an empty string, so a null path reads back
            // as empty.
            if (string.IsNullOrEmpty(str))
                return string.Empty;

            var sb = new System.Text.StringBuilder();
            foreach (char c in str)
            {
                // Escapes exactly the five characters that ExtractValue unescapes; other control
                // characters are written unchanged.
                switch (c)
                {
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\"':
                        sb.Append("\\\"");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
