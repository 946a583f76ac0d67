// Stand-in for SQL Server: the schema's tables and stored procedures, run on SQLite. Procedure
// bodies are split into statements and each runs as SQLite SQL, with these T-SQL forms turned:
// "SELECT @var = expr FROM ...", "IF <condition> RETURN n", "RETURN n" and @@ROWCOUNT.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    enum SqlType { TinyInt, Int, BigInt, Bit, Float, DateTime, NVarChar }

    class Parameter
    {
        public string Name;
        public bool IsOutput;
        public SqlType Type;
        public object Value;
    }

    class ResultSet
    {
        public List<string> Names = new List<string>();
        public List<SqlType> Types = new List<SqlType>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>What one request produced: result sets and row counts in order, then the
    /// procedure's return status and output parameters.</summary>
    class Outcome
    {
        public List<object> Items = new List<object>();
        public int ReturnStatus;
        public List<Parameter> Outputs = new List<Parameter>();
    }

    class SqlError : Exception
    {
        public SqlError(string message) : base(message) { }
    }

    class Procedure
    {
        public string Name;
        public List<Parameter> Parameters = new List<Parameter>();
        public List<string> Statements;
    }

    class Database
    {
        static readonly Regex CreateProcedure = new Regex(@"^CREATE\s+PROCEDURE\s+(\w+)(.*?)\bAS\s+BEGIN\b(.*)\bEND\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex ParameterDeclaration = new Regex(@"@(\w+)\s+(\w+)(\s*\([^)]*\))?(\s+OUTPUT)?", RegexOptions.IgnoreCase);
        static readonly Regex IfReturn = new Regex(@"^IF\s+(.*)\s+RETURN\s+(-?\d+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex Return = new Regex(@"^RETURN\s+(-?\d+)$", RegexOptions.IgnoreCase);
        static readonly Regex Assignment = new Regex(@"^SELECT\s+@(\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex Variable = new Regex(@"(?<![@\w])@(\w+)");
        static readonly Regex RowCount = new Regex(@"@@ROWCOUNT", RegexOptions.IgnoreCase);

        readonly SqliteConnection connection;
        readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);

        public Database(string file, string schema)
        {
            bool isNew = !File.Exists(file);
            connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            var comment = new Regex(@"--[^\n]*");
            foreach (string batch in Regex.Split(schema, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                string text = comment.Replace(batch, "").Trim();
                Match m = CreateProcedure.Match(text);
                if (m.Success)
                {
                    var procedure = new Procedure { Name = m.Groups[1].Value, Statements = SplitStatements(m.Groups[3].Value) };
                    foreach (Match p in ParameterDeclaration.Matches(m.Groups[2].Value))
                    {
                        procedure.Parameters.Add(new Parameter { Name = p.Groups[1].Value, Type = TypeOf(p.Groups[2].Value), IsOutput = p.Groups[4].Success });
                    }
                    procedures[procedure.Name] = procedure;
                }
                else if (isNew && text.StartsWith("CREATE TABLE", StringComparison.OrdinalIgnoreCase))
                {
                    // Tables are created only when the SQLite file is new, so a changed table in
                    // the script never reaches an existing file; IDENTITY(1,1) is removed, and
                    // SQLite numbers a column by itself only when it is declared INTEGER PRIMARY
                    // KEY.
                    NonQuery(Regex.Replace(text, @"IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "", RegexOptions.IgnoreCase), new Dictionary<string, object>());
                }
            }
        }

        /// <summary>Runs a stored procedure with the parameters the client sent.</summary>
        public Outcome Call(string name, List<Parameter> arguments)
        {
            Procedure procedure;
            if (!procedures.TryGetValue(name, out procedure))
            {
                throw new SqlError("Could not find stored procedure '" + name + "'.");
            }
            var variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Parameter argument in arguments)
            {
                if (!procedure.Parameters.Any(p => p.Name.Equals(argument.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new SqlError("Procedure " + name + " has no parameter named @" + argument.Name + ".");
                }
                variables[argument.Name] = argument.Value;
            }
            // Default values in the declaration are not read, so every declared parameter must be
            // sent, unlike SQL Server, where a parameter with a default may be left out.
            foreach (Parameter declared in procedure.Parameters)
            {
                if (!variables.ContainsKey(declared.Name))
                {
                    throw new SqlError("Procedure " + name + " expects parameter '@" + declared.Name + "', which was not supplied.");
                }
            }

            var outcome = new Outcome();
            outcome.ReturnStatus = Run(procedure.Statements, variables, outcome);
            // An argument that the client marks as output comes back even when the procedure does
            // not declare it OUTPUT, a call that SQL Server refuses.
            foreach (Parameter argument in arguments.Where(a => a.IsOutput))
            {
                Parameter declared = procedure.Parameters.First(p => p.Name.Equals(argument.Name, StringComparison.OrdinalIgnoreCase));
                outcome.Outputs.Add(new Parameter { Name = argument.Name, Type = declared.Type, Value = variables[argument.Name] });
            }
            return outcome;
        }

        /// <summary>Runs SQL text with parameters, as sp_executesql does.</summary>
        public Outcome Execute(string sql, List<Parameter> arguments)
        {
            var variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Parameter argument in arguments)
            {
                variables[argument.Name] = argument.Value;
            }
            var outcome = new Outcome();
            outcome.ReturnStatus = Run(SplitStatements(sql), variables, outcome);
            return outcome;
        }

        int Run(List<string> statements, Dictionary<string, object> variables, Outcome outcome)
        {
            int rowCount = 0;
            foreach (string statement in statements)
            {
                string text = RowCount.Replace(statement, rowCount.ToString(CultureInfo.InvariantCulture));
                Match m;
                // Statements outside these forms go to SQLite unchanged, so T-SQL that SQLite
                // lacks, such as DECLARE, SET @var or IF with BEGIN, fails there instead of
                // running as it would in SQL Server.
                if ((m = IfReturn.Match(text)).Success)
                {
                    ResultSet test = Query("SELECT CASE WHEN " + m.Groups[1].Value + " THEN 1 ELSE 0 END", variables);
                    if (Convert.ToInt64(test.Rows[0][0]) == 1)
                    {
                        return int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                    }
                }
                else if ((m = Return.Match(text)).Success)
                {
                    return int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                }
                else if ((m = Assignment.Match(text)).Success)
                {
                    // As in T-SQL, the variable takes the value of the last row, and keeps its
                    // value when there is none.
                    ResultSet result = Query("SELECT " + m.Groups[2].Value, variables);
                    if (result.Rows.Count > 0)
                    {
                        variables[m.Groups[1].Value] = result.Rows[result.Rows.Count - 1][0];
                    }
                    rowCount = result.Rows.Count;
                }
                else if (text.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                {
                    ResultSet result = Query(text, variables);
                    outcome.Items.Add(result);
                    rowCount = result.Rows.Count;
                }
                else
                {
                    rowCount = NonQuery(text, variables);
                    outcome.Items.Add(rowCount);
                }
            }
            return 0;
        }

        /// <summary>Splits on semicolons outside string literals; empty statements are dropped.</summary>
        static List<string> SplitStatements(string body)
        {
            var statements = new List<string>();
            int start = 0;
            bool quoted = false;
            for (int i = 0; i <= body.Length; i++)
            {
                if (i < body.Length && body[i] == '\'')
                {
                    quoted = !quoted;
                }
                else if (i == body.Length || (body[i] == ';' && !quoted))
                {
                    string statement = body.Substring(start, i - start).Trim();
                    if (statement.Length > 0)
                    {
                        statements.Add(statement);
                    }
                    start = i + 1;
                }
            }
            return statements;
        }

        SqliteCommand Command(string sql, Dictionary<string, object> variables)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (string name in Variable.Matches(sql).Select(m => m.Groups[1].Value).Distinct())
            {
                object value;
                if (!variables.TryGetValue(name, out value))
                {
                    throw new SqlError("Must declare the scalar variable \"@" + name + "\".");
                }
                command.Parameters.AddWithValue("@" + name, value ?? DBNull.Value);
            }
            return command;
        }

        int NonQuery(string sql, Dictionary<string, object> variables)
        {
            using (SqliteCommand command = Command(sql, variables))
            {
                return command.ExecuteNonQuery();
            }
        }

        ResultSet Query(string sql, Dictionary<string, object> variables)
        {
            var result = new ResultSet();
            using (SqliteCommand command = Command(sql, variables))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                    {
                        row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    result.Rows.Add(row);
                    if (result.Rows.Count == 1)
                    {
                        // The declared type of the column, or for an expression the type of its
                        // value in the first row.
                        for (int i = 0; i < row.Length; i++)
                        {
                            result.Types.Add(TypeOf(reader.GetDataTypeName(i)));
                        }
                    }
                }
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    result.Names.Add(reader.GetName(i));
                    if (result.Rows.Count == 0)
                    {
                        // With no rows, every column is sent as NVARCHAR whatever its declared
                        // type, unlike SQL Server.
                        result.Types.Add(SqlType.NVarChar);
                    }
                }
            }
            return result;
        }

        /// <summary>Maps a declared SQL type to the type sent to the client.</summary>
        public static SqlType TypeOf(string declared)
        {
            // Types with no match here, such as DECIMAL or UNIQUEIDENTIFIER, go out as NVARCHAR
            // text, and SMALLINT goes out as a four-byte INT.
            string type = (declared ?? "").ToUpperInvariant();
            if (type.Contains("TINYINT")) return SqlType.TinyInt;
            if (type.Contains("BIGINT")) return SqlType.BigInt;
            if (type.Contains("INT")) return SqlType.Int;
            if (type.Contains("BIT")) return SqlType.Bit;
            if (type.Contains("REAL") || type.Contains("FLOA") || type.Contains("DOUB")) return SqlType.Float;
            if (type.Contains("DATE")) return SqlType.DateTime;
            return SqlType.NVarChar;
        }
    }
}
