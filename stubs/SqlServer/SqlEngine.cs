// Stand-in for SQL Server: runs the T-SQL that the project sends in one in-memory SQLite database,
// after small rewrites (TOP, three-part and dbo names, IDENTITY, MAX), and keeps its procedures.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class SqlEngine
    {
        public class Argument
        {
            public string Name;
            public object Value;
            public bool Output;
            public bool UseDefault;
        }

        private class Parameter
        {
            public string Name;
            public string Type;
            public object Default;
            public bool HasDefault;
        }

        private class Procedure
        {
            public string Name;
            public List<Parameter> Parameters = new List<Parameter>();
            public string Body;
        }

        private const string NamePart = @"(?:\[[^\]]+\]|[A-Za-z_#][\w$#]*)";
        private static readonly Regex CreateProcedure = new Regex(@"^CREATE\s+PROC(?:EDURE)?\s+(?<name>" + NamePart + @"(?:\s*\.\s*" + NamePart + @")*)\s*(?<parameters>.*?)\s*\bAS\b\s*(?<body>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex ParameterDeclaration = new Regex(@"^@(?<name>\w+)\s+(?<type>.+?)(?:\s*=\s*(?<default>.+?))?(?:\s+(?:OUTPUT|OUT))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex CreateSchema = new Regex(@"^CREATE\s+SCHEMA\s+(?<name>" + NamePart + @")$", RegexOptions.IgnoreCase);
        private static readonly Regex Execute = new Regex(@"^EXEC(?:UTE)?\s+(?<name>" + NamePart + @"(?:\s*\.\s*" + NamePart + @")*)(?<arguments>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex SelectAssign = new Regex(@"^SELECT\s+(?<top>TOP\s*\(?\s*\d+\s*\)?\s+)?(?<list>@\w+\s*=.*?)(?<rest>\s+FROM\s.*)?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Assignment = new Regex(@"^@(?<name>\w+)\s*=\s*(?<expression>.+)$", RegexOptions.Singleline);
        private static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s*\(?\s*(?<count>\d+)\s*\)?\s+", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
        private static readonly Regex DatabasePart = new Regex(NamePart + @"\s*\.\s*(?=" + NamePart + @"\s*\.\s*" + NamePart + ")");
        private static readonly Regex DboPart = new Regex(@"(?:\[dbo\]|\bdbo)\s*\.\s*", RegexOptions.IgnoreCase);
        private static readonly Regex Identity = new Regex(@"\bINT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex MaxLength = new Regex(@"\(\s*MAX\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex ChangesRows = new Regex(@"^(?:INSERT|UPDATE|DELETE)\b", RegexOptions.IgnoreCase);

        /// <summary>
        /// Data and procedures live only in this in-memory SQLite database, and Rewrite drops
        /// database names, so every database a client names shares this one store. SQL Server keeps
        /// databases apart and on disk.
        /// </summary>
        private readonly SqliteConnection database = new SqliteConnection("Data Source=:memory:");
        /// <summary>
        /// Procedures are kept in this dictionary under the last part of their name only, so
        /// procedures with the same name in different schemas clash. SQL Server keeps them apart
        /// per schema.
        /// </summary>
        private readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);

        public SqlEngine()
        {
            database.Open();
        }

        /// <summary>A SQL batch: each statement ends with DONE, the batch stops at the first error.</summary>
        public void Batch(string sql, TokenWriter answer)
        {
            lock (database)
            {
                List<string> statements = Split(StripComments(sql), ';');
                // Statements are split only at semicolons, whereas SQL Server also separates
                // statements that have none. An error ends the whole batch here, whereas SQL
                // Server lets many errors end only the failing statement.
                try
                {
                    for (int i = 0; i < statements.Count; i++)
                        Run(statements[i], new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), answer, TokenWriter.DoneToken, i < statements.Count - 1 ? TokenWriter.DoneMore : (ushort)0);
                    if (statements.Count == 0)
                        answer.Done(TokenWriter.DoneToken, 0, 0, 0);
                }
                catch (Exception ex)
                {
                    answer.Error(ex.Message);
                    answer.Done(TokenWriter.DoneToken, TokenWriter.DoneError, 0, 0);
                }
            }
        }

        /// <summary>An RPC: sp_executesql (statement, declarations, values) or a kept procedure, with its output parameters.</summary>
        public void Rpc(string name, List<Argument> arguments, TokenWriter answer)
        {
            lock (database)
            {
                try
                {
                    if (name == "sp_executesql")
                    {
                        Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        // The declaration argument is ignored and values are matched to variables
                        // by name. No OUTPUT values come back, although SQL Server returns them
                        // for parameters declared OUTPUT.
                        for (int i = 2; i < arguments.Count; i++)
                            variables[arguments[i].Name] = arguments[i].Value;
                        foreach (string statement in Split(StripComments((string)arguments[0].Value), ';'))
                            Run(statement, variables, answer, TokenWriter.DoneInProcToken, TokenWriter.DoneMore);
                    }
                    else
                    {
                        Procedure procedure = Find(name);
                        Dictionary<string, object> variables = Bind(procedure, arguments);
                        RunBody(procedure, variables, answer);
                        for (int i = 0; i < arguments.Count; i++)
                            if (arguments[i].Output)
                            {
                                Parameter parameter = procedure.Parameters.Find(p => p.Name.Equals(arguments[i].Name, StringComparison.OrdinalIgnoreCase)) ?? procedure.Parameters[i];
                                answer.ReturnValue(i, parameter.Name, Kind(parameter.Type, variables[parameter.Name]), variables[parameter.Name]);
                            }
                    }
                    // No return status is sent before DONEPROC, unlike SQL Server, which sends one
                    // for each procedure call over RPC.
                    answer.Done(TokenWriter.DoneProcToken, 0, 0, 0);
                }
                catch (Exception ex)
                {
                    answer.Error(ex.Message);
                    answer.Done(TokenWriter.DoneProcToken, TokenWriter.DoneError, 0, 0);
                }
            }
        }

        private void Run(string statement, Dictionary<string, object> variables, TokenWriter answer, byte doneToken, ushort more)
        {
            Match match;
            if ((match = CreateProcedure.Match(statement)).Success)
            {
                Keep(match);
                answer.Done(doneToken, more, 0, 0);
            }
            else if ((match = CreateSchema.Match(statement)).Success)
            {
                // Attaches a new empty in-memory database under the schema name. SQL Server
                // instead creates a schema inside the current database.
                using (SqliteCommand command = new SqliteCommand("ATTACH DATABASE ':memory:' AS " + match.Groups["name"].Value, database))
                    command.ExecuteNonQuery();
                answer.Done(doneToken, more, 0, 0);
            }
            else if ((match = Execute.Match(statement)).Success)
            {
                Procedure procedure = Find(match.Groups["name"].Value);
                List<Argument> arguments = new List<Argument>();
                string text = match.Groups["arguments"].Value.Trim();
                if (text.Length > 0)
                    foreach (string argument in Split(text, ','))
                        arguments.Add(new Argument { Name = "", Value = argument.StartsWith("@") ? Variable(variables, argument.Substring(1)) : Literal(argument) });
                RunBody(procedure, Bind(procedure, arguments), answer);
                answer.Done(doneToken, more, 0, 0);
            }
            else if ((match = SelectAssign.Match(statement)).Success)
            {
                List<string> names = new List<string>();
                List<string> expressions = new List<string>();
                foreach (string item in Split(match.Groups["list"].Value, ','))
                {
                    Match assignment = Assignment.Match(item);
                    if (!assignment.Success)
                        throw new InvalidOperationException("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                    names.Add(assignment.Groups["name"].Value);
                    expressions.Add(assignment.Groups["expression"].Value);
                }
                int rows = 0;
                using (SqliteCommand command = Command("SELECT " + match.Groups["top"].Value + string.Join(", ", expressions) + match.Groups["rest"].Value, variables))
                using (SqliteDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        if (++rows == 1)
                            for (int i = 0; i < names.Count; i++)
                                variables[names[i]] = reader.GetValue(i);
                answer.Done(doneToken, (ushort)(more | TokenWriter.DoneCount), TokenWriter.CommandSelect, rows);
            }
            else
            {
                using (SqliteCommand command = Command(statement, variables))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount > 0)
                        Result(reader, answer, doneToken, more);
                    else if (ChangesRows.IsMatch(statement))
                        answer.Done(doneToken, (ushort)(more | TokenWriter.DoneCount), 0, reader.RecordsAffected);
                    else
                        answer.Done(doneToken, more, 0, 0);
                }
            }
        }

        private static void Result(SqliteDataReader reader, TokenWriter answer, byte doneToken, ushort more)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            string[] names = new string[reader.FieldCount];
            char[] kinds = new char[reader.FieldCount];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = reader.GetName(i);
                kinds[i] = Kind(reader.GetDataTypeName(i), rows.Count > 0 ? rows[0][i] : null);
            }
            answer.ColumnMetadata(names, kinds);
            foreach (object[] row in rows)
                answer.Row(kinds, row);
            answer.Done(doneToken, (ushort)(more | TokenWriter.DoneCount), TokenWriter.CommandSelect, rows.Count);
        }

        /// <summary>The TDS kind for a declared SQL type; an undeclared one (an expression) goes by its value.</summary>
        private static char Kind(string declaredType, object value)
        {
            // Only the types listed here get their own kind. Others, such as DECIMAL or
            // UNIQUEIDENTIFIER, share the default kind with VARCHAR, while SQL Server sends each
            // column with its own type.
            switch (Regex.Replace(declaredType ?? "", @"\(.*", "").Trim().ToUpperInvariant())
            {
                case "INT": case "INTEGER": return 'I';
                case "BIGINT": return 'L';
                case "BIT": return 'B';
                case "DATETIME": return 'D';
                case "FLOAT": case "REAL": return 'F';
                case "": return value is long || value is int ? 'L' : value is double ? 'F' : 'S';
                default: return 'S';
            }
        }

        private void Keep(Match match)
        {
            Procedure procedure = new Procedure { Name = Name(match.Groups["name"].Value), Body = match.Groups["body"].Value };
            if (procedures.ContainsKey(procedure.Name))
                throw new InvalidOperationException("There is already an object named '" + procedure.Name + "' in the database.");
            string declarations = match.Groups["parameters"].Value.Trim();
            if (declarations.StartsWith("(") && declarations.EndsWith(")"))
                declarations = declarations.Substring(1, declarations.Length - 2);
            if (declarations.Length > 0)
                foreach (string declaration in Split(declarations, ','))
                {
                    Match parameter = ParameterDeclaration.Match(declaration);
                    if (!parameter.Success)
                        throw new InvalidOperationException("Incorrect syntax near '" + declaration + "'.");
                    procedure.Parameters.Add(new Parameter
                    {
                        Name = parameter.Groups["name"].Value,
                        Type = parameter.Groups["type"].Value,
                        HasDefault = parameter.Groups["default"].Success,
                        Default = parameter.Groups["default"].Success ? Literal(parameter.Groups["default"].Value) : null
                    });
                }
            procedures.Add(procedure.Name, procedure);
        }

        private Procedure Find(string name)
        {
            Procedure procedure;
            if (!procedures.TryGetValue(Name(name), out procedure))
                throw new InvalidOperationException("Could not find stored procedure '" + Name(name) + "'.");
            return procedure;
        }

        /// <summary>The procedure's parameters from named or positional arguments, or else their defaults.</summary>
        private static Dictionary<string, object> Bind(Procedure procedure, List<Argument> arguments)
        {
            Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Argument argument in arguments)
                if (argument.Name.Length > 0 && !procedure.Parameters.Exists(p => p.Name.Equals(argument.Name, StringComparison.OrdinalIgnoreCase)))
                    throw new InvalidOperationException("@" + argument.Name + " is not a parameter for procedure " + procedure.Name + ".");
            if (arguments.Count > procedure.Parameters.Count)
                throw new InvalidOperationException("Procedure or function " + procedure.Name + " has too many arguments specified.");
            for (int i = 0; i < procedure.Parameters.Count; i++)
            {
                Parameter parameter = procedure.Parameters[i];
                Argument argument = arguments.Find(a => a.Name.Equals(parameter.Name, StringComparison.OrdinalIgnoreCase)) ?? (i < arguments.Count && arguments[i].Name.Length == 0 ? arguments[i] : null);
                if (argument != null && !argument.UseDefault)
                    variables[parameter.Name] = argument.Value;
                else if (parameter.HasDefault)
                    variables[parameter.Name] = parameter.Default;
                else
                    throw new InvalidOperationException("Procedure or function '" + procedure.Name + "' expects parameter '@" + parameter.Name + "', which was not supplied.");
            }
            return variables;
        }

        private void RunBody(Procedure procedure, Dictionary<string, object> variables, TokenWriter answer)
        {
            foreach (string statement in Split(StripComments(procedure.Body), ';'))
                Run(statement, variables, answer, TokenWriter.DoneInProcToken, TokenWriter.DoneMore);
        }

        private static object Variable(Dictionary<string, object> variables, string name)
        {
            object value;
            if (!variables.TryGetValue(name, out value))
                throw new InvalidOperationException("Must declare the scalar variable \"@" + name + "\".");
            return value;
        }

        private object Literal(string literal)
        {
            using (SqliteCommand command = new SqliteCommand("SELECT " + literal, database))
                return command.ExecuteScalar();
        }

        private SqliteCommand Command(string statement, Dictionary<string, object> variables)
        {
            SqliteCommand command = new SqliteCommand(Rewrite(statement), database);
            foreach (KeyValuePair<string, object> variable in variables)
                command.Parameters.AddWithValue("@" + variable.Key, variable.Value ?? DBNull.Value);
            return command;
        }

        /// <summary>T-SQL to SQLite: db.schema.table loses db, dbo goes, INT IDENTITY is INTEGER, (MAX) goes, TOP n is LIMIT n.</summary>
        private static string Rewrite(string sql)
        {
            sql = DboPart.Replace(DatabasePart.Replace(sql, ""), "");
            sql = MaxLength.Replace(Identity.Replace(sql, "INTEGER"), "");
            for (Match top; (top = Top.Match(sql)).Success; )
            {
                int start = top.Index + top.Length;
                int end = EndOfSelect(sql, start);
                sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(start, end - start).TrimEnd() + " LIMIT " + top.Groups["count"].Value + " " + sql.Substring(end);
            }
            return sql;
        }

        /// <summary>Where the SELECT that starts before start ends: its closing parenthesis, a semicolon or the end.</summary>
        private static int EndOfSelect(string sql, int start)
        {
            int depth = 0;
            for (int i = start; i < sql.Length; i = Skip(sql, i) + 1)
            {
                if (sql[i] == '(')
                    depth++;
                else if (sql[i] == ')' && depth-- == 0)
                    return i;
                else if (sql[i] == ';' && depth == 0)
                    return i;
            }
            return sql.Length;
        }

        /// <summary>The last index of the quoted string or bracketed name that starts at i, else i.</summary>
        private static int Skip(string sql, int i)
        {
            char close = sql[i] == '\'' ? '\'' : sql[i] == '[' ? ']' : '\0';
            if (close == '\0')
                return i;
            int end = sql.IndexOf(close, i + 1);
            while (close == '\'' && end >= 0 && end + 1 < sql.Length && sql[end + 1] == '\'')
                end = sql.IndexOf(close, end + 2);
            return end < 0 ? sql.Length - 1 : end;
        }

        private static string StripComments(string sql)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < sql.Length; i++)
            {
                if (sql[i] == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                    i = sql.IndexOf('\n', i) < 0 ? sql.Length : sql.IndexOf('\n', i) - 1;
                else if (sql[i] == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                    i = sql.IndexOf("*/", i + 2) < 0 ? sql.Length : sql.IndexOf("*/", i + 2) + 1;
                else
                {
                    int end = Skip(sql, i);
                    text.Append(sql, i, end - i + 1);
                    i = end;
                }
            }
            return text.ToString();
        }

        /// <summary>The trimmed, non-empty parts of text between separators outside parentheses, quotes and brackets.</summary>
        private static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i = i < text.Length ? Skip(text, i) + 1 : i + 1)
            {
                if (i < text.Length && text[i] == '(')
                    depth++;
                else if (i < text.Length && text[i] == ')')
                    depth--;
                else if (i == text.Length || (text[i] == separator && depth == 0))
                {
                    string part = text.Substring(start, i - start).Trim();
                    if (part.Length > 0)
                        parts.Add(part);
                    start = i + 1;
                }
            }
            return parts;
        }

        private static string Name(string name)
        {
            string[] parts = name.Split('.');
            return parts[parts.Length - 1].Trim().TrimStart('[').TrimEnd(']');
        }
    }
}
