// Stand-in of the restaurant's SQL Server (not SQL Server itself): each catalog is DATA/<catalog>.db in SQLite,
// made on first use from SCRIPTS/<catalog>.sql. T-SQL that SQLite lacks (isnull, CONVERT to VARCHAR with
// styles 100 and 110, RIGHT) keeps its meaning; CREATE PROCEDURE in a script stores a procedure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class SqlError : Exception
    {
        public int Number { get; private set; }

        public SqlError(int number, string message) : base(message)
        {
            Number = number;
        }
    }

    /// <summary>One statement's outcome: a result set (Columns and Rows) or a count of rows affected.</summary>
    public class Result
    {
        public List<string> Columns;
        public List<string[]> Rows = new List<string[]>();
        public long Count;
    }

    [SqliteFunction(Name = "mssql_right", Arguments = 2, FuncType = FunctionType.Scalar)]
    class RightFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
                return DBNull.Value;
            string s = Convert.ToString(args[0], CultureInfo.InvariantCulture);
            int n = Convert.ToInt32(args[1]);
            return n >= s.Length ? s : s.Substring(s.Length - n);
        }
    }

    /// <summary>CONVERT(VARCHAR(n), date, style): style 100 is "mon dd yyyy hh:miAM", style 110 is "mm-dd-yyyy".</summary>
    [SqliteFunction(Name = "mssql_convert", Arguments = 3, FuncType = FunctionType.Scalar)]
    class ConvertFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
                return DBNull.Value;
            string text = Convert.ToString(args[0], CultureInfo.InvariantCulture);
            DateTime d;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            {
                int hour = d.Hour % 12 == 0 ? 12 : d.Hour % 12;
                text = Convert.ToInt32(args[1]) == 110 ? d.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture)
                    : d.ToString("MMM", CultureInfo.InvariantCulture) + " " + d.Day.ToString().PadLeft(2) + " " + d.Year + " "
                      + hour.ToString().PadLeft(2) + ":" + d.ToString("mm") + (d.Hour < 12 ? "AM" : "PM");
            }
            int n = Convert.ToInt32(args[2]);
            return text.Length > n ? text.Substring(0, n) : text;
        }
    }

    public class Catalogs
    {
        readonly string scripts, data;
        readonly Dictionary<string, SqliteConnection> open = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
        readonly object gate = new object();

        static Catalogs()
        {
            SqliteFunction.RegisterFunction(typeof(RightFunction));
            SqliteFunction.RegisterFunction(typeof(ConvertFunction));
        }

        public Catalogs(string scripts, string data)
        {
            this.scripts = scripts;
            this.data = data;
            Directory.CreateDirectory(data);
        }

        string Script(string catalog) => Directory.GetFiles(scripts, "*.sql")
            .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), catalog, StringComparison.OrdinalIgnoreCase));

        public bool Exists(string catalog) => File.Exists(Path.Combine(data, catalog + ".db")) || Script(catalog) != null;

        SqliteConnection Open(string catalog)
        {
            SqliteConnection connection;
            if (open.TryGetValue(catalog, out connection))
                return connection;
            string file = Path.Combine(data, catalog + ".db");
            bool made = File.Exists(file);
            connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            if (!made)
                RunScript(connection, File.ReadAllText(Script(catalog)));
            open[catalog] = connection;
            return connection;
        }

        /// <summary>Batches between GO lines; CREATE PROCEDURE name @a ..., @b ... AS body stores the body.</summary>
        static void RunScript(SqliteConnection connection, string script)
        {
            Run(connection, "CREATE TABLE sys_procedures (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT)", null);
            foreach (var batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                // The parameter list in group 2 is dropped, so declared types and defaults have no
                // effect here. SQL Server applies defaults and raises error 201 for a missing
                // parameter that has none.
                var procedure = Regex.Match(Regex.Replace(batch, @"^\s*--.*$", "", RegexOptions.Multiline), @"^\s*CREATE\s+PROC(?:EDURE)?\s+(\w+)(.*?)\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (procedure.Success)
                    Run(connection, "INSERT INTO sys_procedures VALUES (@name, @body)",
                        new Dictionary<string, object> { { "@name", procedure.Groups[1].Value }, { "@body", procedure.Groups[3].Value } });
                else
                    foreach (var statement in Statements(batch))
                        Run(connection, statement, null);
            }
        }

        public List<Result> Execute(string catalog, string sql, Dictionary<string, object> parameters)
        {
            // A single lock across all catalogs runs every client's statements one at a time,
            // unlike SQL Server's concurrent sessions.
            lock (gate)
            {
                var connection = Open(catalog);
                return Statements(sql).Select(s => Run(connection, s, parameters)).ToList();
            }
        }

        /// <summary>Runs a stored procedure's body with the call's parameters bound by name; its last SELECT is the result.</summary>
        public List<Result> Call(string catalog, string procedure, Dictionary<string, object> parameters)
        {
            lock (gate)
            {
                var connection = Open(catalog);
                string body;
                using (var command = new SqliteCommand("SELECT body FROM sys_procedures WHERE name = @name", connection))
                {
                    command.Parameters.AddWithValue("@name", procedure);
                    body = command.ExecuteScalar() as string;
                }
                if (body == null)
                    throw new SqlError(2812, "Could not find stored procedure '" + procedure + "'.");
                var results = Statements(body).Select(s => Run(connection, s, parameters)).ToList();
                // SQL Server returns every result set a procedure produces; here all but the last
                // SELECT's are dropped.
                var last = results.LastOrDefault(r => r.Columns != null);
                return new List<Result> { last ?? new Result { Count = results.Sum(r => r.Count) } };
            }
        }

        /// <summary>Splits on semicolons outside quotes, leaving out comment lines.</summary>
        static IEnumerable<string> Statements(string sql)
        {
            sql = string.Join("\n", sql.Split('\n').Where(l => !l.TrimStart().StartsWith("--")));
            var current = new StringBuilder();
            bool quoted = false;
            foreach (char c in sql)
            {
                if (c == '\'')
                    quoted = !quoted;
                // Statements must end in semicolons here. SQL Server parses a batch whole, so two
                // statements split only by a line break reach SQLite as one here.
                if (c == ';' && !quoted)
                {
                    if (current.ToString().Trim() != "")
                        yield return current.ToString();
                    current.Clear();
                }
                else
                    current.Append(c);
            }
            if (current.ToString().Trim() != "")
                yield return current.ToString();
        }

        /// <summary>The T-SQL that SQLite lacks, in SQLite's words.</summary>
        static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bCONVERT\s*\(\s*VARCHAR\s*\(\s*(\d+)\s*\)\s*,\s*([^,()]+?)\s*,\s*(\d+)\s*\)", "mssql_convert($2, $3, $1)", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bRIGHT\s*\(", "mssql_right(", RegexOptions.IgnoreCase);
        }

        static Result Run(SqliteConnection connection, string sql, Dictionary<string, object> parameters)
        {
            var result = new Result();
            try
            {
                using (var command = new SqliteCommand(Translate(sql), connection))
                {
                    foreach (Match name in Regex.Matches(sql, @"@\w+"))
                    {
                        object value;
                        if (!command.Parameters.Contains(name.Value))
                            command.Parameters.AddWithValue(name.Value, parameters != null && parameters.TryGetValue(name.Value, out value) ? value : DBNull.Value);
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount > 0)
                        {
                            result.Columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                            while (reader.Read())
                                result.Rows.Add(Enumerable.Range(0, reader.FieldCount)
                                    .Select(i => reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)).ToArray());
                            result.Count = result.Rows.Count;
                        }
                        else
                            result.Count = Math.Max(reader.RecordsAffected, 0);
                    }
                }
            }
            catch (SqliteException e)
            {
                var table = Regex.Match(e.Message, @"no such table: (\S+)");
                var column = Regex.Match(e.Message, @"no such column: (\S+)");
                if (table.Success)
                    throw new SqlError(208, "Invalid object name '" + table.Groups[1].Value + "'.");
                if (column.Success)
                    throw new SqlError(207, "Invalid column name '" + column.Groups[1].Value + "'.");
                // Every other SQLite failure is reported as 102, a number SQL Server uses for
                // syntax errors.
                throw new SqlError(102, e.Message.Replace("\r\n", " "));
            }
            return result;
        }
    }
}
