// Stand-in for SQL Server (see Program.cs): runs T-SQL on SQLite. The T-SQL is run as given, but
// for these rewrites of what SQLite spells otherwise:
//   GO             splits a script into batches (Install)
//   dbo.           the owner prefix is dropped
//   IDENTITY(1,1)  "int IDENTITY(1,1) NOT NULL PRIMARY KEY" becomes "INTEGER PRIMARY KEY AUTOINCREMENT"
//   SCOPE_IDENTITY() becomes last_insert_rowid()
//   sys.tables     is the table sys_tables (name, create_date), kept as tables are created
// CREATE PROCEDURE is kept in the table sys_procedures and its body run on EXEC or RPC; EXEC takes
// its arguments as parameters of the batch (EXEC name @p0, @p1 or EXEC name @Param = @p0).
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

enum ColumnType { Int, BigInt, Float, Money, DateTime, NVarChar }

record Column(string Name, ColumnType Type);

record Result(Column[] Columns, List<object[]> Rows);

sealed class SqlError(int number, string message) : Exception(message)
{
    public int Number { get; } = number;
}

sealed class Database
{
    private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    private readonly SqliteConnection sqlite;
    private readonly object gate = new();

    public Database(string file)
    {
        sqlite = new SqliteConnection("Data Source=" + file);
        sqlite.Open();
        Run("CREATE TABLE IF NOT EXISTS sys_tables (name TEXT PRIMARY KEY, create_date DATETIME);" +
            "CREATE TABLE IF NOT EXISTS sys_procedures (name TEXT PRIMARY KEY COLLATE NOCASE, parameters TEXT, body TEXT);", [], out _);
    }

    public void Install(string script, string databaseOwner, string objectQualifier)
    {
        script = script.Replace("{databaseOwner}", databaseOwner).Replace("{objectQualifier}", objectQualifier);
        foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline))
        {
            if (!String.IsNullOrWhiteSpace(batch)) ExecuteBatch(batch, [], out _);
        }
    }

    private static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\bdbo\.", "", Options);
        sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+NOT\s+NULL\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", Options);
        sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", Options);
        return Regex.Replace(sql, @"\bsys\.tables\b", "sys_tables", Options);
    }

    /// <summary>A batch of statements, or one CREATE PROCEDURE.</summary>
    public List<Result> ExecuteBatch(string sql, IList<(string Name, object Value)> parameters, out int affected)
    {
        sql = Translate(sql);
        lock (gate)
        {
            Match procedure = Regex.Match(sql, @"^\s*(?:/\*.*?\*/\s*)*CREATE\s+PROCEDURE\s+(\S+)(.*?)\bAS\b(.*)$", Options);
            if (procedure.Success)
            {
                string names = String.Join(",", Regex.Matches(procedure.Groups[2].Value, @"@\w+").Select(m => m.Value));
                Run("INSERT INTO sys_procedures (name, parameters, body) VALUES (@name, @parameters, @body)",
                    [("@name", procedure.Groups[1].Value), ("@parameters", names), ("@body", procedure.Groups[3].Value.Trim())], out affected);
                return [];
            }
            Match exec = Regex.Match(sql, @"^\s*EXEC(?:UTE)?\s+(\S+)\s*(.*?)[\s;]*$", Options);
            if (exec.Success)
            {
                var arguments = exec.Groups[2].Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(argument => Regex.Match(argument, @"^(?:(@\w+)\s*=\s*)?(@\w+)$"))
                    .Select(argument => argument.Success
                        ? (argument.Groups[1].Value, ValueOf(parameters, argument.Groups[2].Value))
                        : throw new SqlError(102, "EXEC takes only parameters as arguments here."));
                return ExecuteProcedure(exec.Groups[1].Value, arguments.ToList(), out affected);
            }
            List<Result> results = Run(sql, parameters, out affected);
            foreach (Match table in Regex.Matches(sql, @"\bCREATE\s+TABLE\s+(\w+)", Options))
            {
                Run("INSERT OR IGNORE INTO sys_tables (name, create_date) VALUES (@name, @date)",
                    [("@name", table.Groups[1].Value), ("@date", DateTime.Now)], out _);
            }
            return results;
        }
    }

    /// <summary>
    /// Runs a stored procedure's body with its parameters bound: an argument without a name takes
    /// the parameter in its place, a named one the parameter of that name; the rest are NULL.
    /// </summary>
    public List<Result> ExecuteProcedure(string name, IList<(string Name, object Value)> arguments, out int affected)
    {
        name = Translate(name);
        lock (gate)
        {
            List<Result> found = Run("SELECT parameters, body FROM sys_procedures WHERE name = @name", [("@name", name)], out _);
            if (found[0].Rows.Count == 0) throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
            object[] procedure = found[0].Rows[0];
            string[] declared = ((string)procedure[0]).Split(',', StringSplitOptions.RemoveEmptyEntries);
            var bound = declared.Select((parameter, i) => (parameter,
                i < arguments.Count && arguments[i].Name == ""
                    ? arguments[i].Value
                    : ValueOf(arguments, parameter)));
            return Run((string)procedure[1], bound.ToList(), out affected);
        }
    }

    /// <summary>The value of the parameter or argument of that name (names ignore case), or null.</summary>
    private static object ValueOf(IEnumerable<(string Name, object Value)> values, string name)
    {
        return values.FirstOrDefault(v => String.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase)).Value;
    }

    private List<Result> Run(string sql, IEnumerable<(string Name, object Value)> parameters, out int affected)
    {
        using SqliteCommand command = sqlite.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value switch
            {
                null => DBNull.Value,
                DateTime date => date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                decimal number => (double)number,
                _ => value,
            });
        }
        var results = new List<Result>();
        using SqliteDataReader reader = command.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0) continue;
            var rows = new List<object[]>();
            var declaredTypes = new string[reader.FieldCount];
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
                for (int i = 0; i < row.Length; i++)
                {
                    if (declaredTypes[i] == null && row[i] != DBNull.Value) declaredTypes[i] = reader.GetDataTypeName(i);
                }
            }
            Column[] columns = Enumerable.Range(0, reader.FieldCount)
                .Select(i => new Column(reader.GetName(i), TypeOf(declaredTypes[i] ?? ""))).ToArray();
            results.Add(new Result(columns, rows));
        }
        while (reader.NextResult());
        affected = Math.Max(reader.RecordsAffected, 0);
        return results;
    }

    /// <summary>The SQL Server type of a column, from its declared type or its values' SQLite type.</summary>
    private static ColumnType TypeOf(string declared)
    {
        declared = declared.ToUpperInvariant();
        if (declared.Contains("DATE")) return ColumnType.DateTime;
        if (declared.Contains("MONEY")) return ColumnType.Money;
        if (declared.Contains("FLOAT") || declared.Contains("REAL") || declared.Contains("DOUBLE")) return ColumnType.Float;
        if (declared.Contains("BIGINT")) return ColumnType.BigInt;
        if (declared.Contains("INT")) return ColumnType.Int;
        return ColumnType.NVarChar;
    }
}
