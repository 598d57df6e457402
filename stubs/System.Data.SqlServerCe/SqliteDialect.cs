// Part of the SQL Server Compact stand-in: rewrites the T-SQL forms that Entity Framework's SQL
// Server generator emits into SQLite's: TOP (n) -> LIMIT n, N'..' -> '..', INSERT/DELETE without
// INTO/FROM, @@ROWCOUNT and scope_identity(), SysDateTime() and the like, (max) lengths, CAST
// targets with another affinity in SQLite, the [dbo] schema, and statements joined by ';'.
using System.Collections.Generic;
using System.Text;

namespace System.Data.Entity.SqlServerCompact
{
    internal static class SqliteDialect
    {
        /// <summary>
        /// CAST targets whose SQLite affinity would turn the value into a number: dates stay the
        /// text Mono.Data.Sqlite writes, Guids and binaries stay blobs.
        /// </summary>
        private static readonly Dictionary<string, string> castTypes = new Dictionary<string, string>()
        {
            { "DATETIME", "text" }, { "DATETIME2", "text" }, { "DATE", "text" }, { "TIME", "text" },
            { "SMALLDATETIME", "text" }, { "DATETIMEOFFSET", "text" },
            { "UNIQUEIDENTIFIER", "blob" }, { "VARBINARY", "blob" }, { "BINARY", "blob" }, { "IMAGE", "blob" }
        };

        public static string rewrite(string sql)
        {
            var output = new StringBuilder(sql.Length + 16);
            // (paren depth of the SELECT, limit expression) for each open SELECT TOP
            var limits = new Stack<KeyValuePair<int, string>>();
            int depth = 0;
            string statement = null;
            string lastWord = "";
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (String.Compare(sql, i, "[dbo].", 0, 6, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // SQL Server Compact has no schemas, and SQLite would read dbo as a database.
                    i += 6;
                    continue;
                }
                if (c == '\'' || c == '[')
                {
                    char close = c == '\'' ? '\'' : ']';
                    int end = i + 1;
                    while (end < sql.Length && (sql[end] != close || (end + 1 < sql.Length && sql[end + 1] == close && ++end > 0)))
                        end++;
                    output.Append(sql, i, Math.Min(end + 1, sql.Length) - i);
                    i = end + 1;
                    lastWord = "";
                    continue;
                }
                if (c == '(')
                {
                    if (String.Compare(sql, i, "(max)", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        i += 5;
                        continue;
                    }
                    depth++;
                }
                else if (c == ')')
                {
                    flushLimits(output, limits, depth);
                    depth--;
                }
                if (!(Char.IsLetter(c) || c == '_' || c == '@'))
                {
                    output.Append(c);
                    i++;
                    continue;
                }
                int start = i;
                while (i < sql.Length && (Char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@'))
                    i++;
                string word = sql.Substring(start, i - start);
                string upper = word.ToUpperInvariant();
                string next = nextText(sql, i);
                if (word == "N" && i < sql.Length && sql[i] == '\'')
                    continue;
                if (upper == "TOP" && (lastWord == "SELECT" || lastWord == "DISTINCT") && next.StartsWith("("))
                {
                    int open = sql.IndexOf('(', i);
                    int close = sql.IndexOf(')', open);
                    limits.Push(new KeyValuePair<int, string>(depth, sql.Substring(open + 1, close - open - 1)));
                    i = close + 1;
                    while (i < sql.Length && Char.IsWhiteSpace(sql[i]))
                        i++;
                    continue;
                }
                if (depth == 0 && (upper == "SELECT" || upper == "INSERT" || upper == "UPDATE" || upper == "DELETE"))
                {
                    if (statement != null && upper == "SELECT" && statement != "SELECT")
                    {
                        flushLimits(output, limits, 0);
                        output.Append(";\n");
                    }
                    if (statement == null || upper != "SELECT" || statement != "SELECT")
                        statement = upper;
                }
                if ((upper == "INSERT" || upper == "DELETE") && next.StartsWith("["))
                    word += upper == "INSERT" ? " INTO" : " FROM";
                else if (upper == "@@ROWCOUNT")
                    word = "changes()";
                else if (lastWord == "AS" && castTypes.ContainsKey(upper))
                    word = castTypes[upper];
                else if (upper == "SCOPE_IDENTITY")
                    word = "last_insert_rowid";
                else if ((upper == "SYSDATETIME" || upper == "GETDATE" || upper == "SYSUTCDATETIME" || upper == "GETUTCDATE") && next == "(")
                {
                    // DateTime.Now and UtcNow inside a query
                    i = sql.IndexOf(')', i) + 1;
                    word = upper.Contains("UTC") ? "datetime('now')" : "datetime('now', 'localtime')";
                }
                output.Append(word);
                lastWord = upper;
            }
            flushLimits(output, limits, 0);
            return output.ToString();
        }

        private static string nextText(string sql, int i)
        {
            while (i < sql.Length && Char.IsWhiteSpace(sql[i]))
                i++;
            return sql.Substring(i, Math.Min(1, sql.Length - i));
        }

        private static void flushLimits(StringBuilder output, Stack<KeyValuePair<int, string>> limits, int depth)
        {
            while (limits.Count > 0 && limits.Peek().Key >= depth)
                output.Append(" LIMIT ").Append(limits.Pop().Value);
        }
    }
}
