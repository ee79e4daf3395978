// Stand-in for the host's data layer: SQL Server cannot be had, so each data source is the SQLite
// file <Database>.db in the settings' data folder, reached through Mono.Data.Sqlite. The T-SQL that
// the actions send and SQLite lacks is rewritten here before it runs.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Zenrolor.Basic;

namespace Zenrolor.Codd.Session
{
    public class DbSession
    {
        public DbProviderFactory ProviderFactory { get { return SqliteFactory.Instance; } }
    }

    public class DbHelper
    {
        const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        readonly string database;
        readonly List<SqliteParameter> parameters = new List<SqliteParameter>();
        SqliteConnection kept;

        /// <summary>
        /// Opens the database once, so that a file that cannot be opened fails here.
        /// </summary>
        public DbHelper(string database)
        {
            this.database = database;
            Open().Dispose();
        }

        public DbSession DbSession { get; } = new DbSession();
        public CommandType CommandType { get; set; } = CommandType.Text;
        public string CommandText { get; set; }

        public void ClearParameter() { parameters.Clear(); }

        public void AddParameter(string name, object value) { parameters.Add(new SqliteParameter(name, value)); }

        /// <summary>
        /// Keeps one connection open for the later commands of this helper.
        /// </summary>
        public void OpenConnection(bool autoClose) { kept = Open(); }

        /// <summary>
        /// The rows of the query, or null after logging when it fails.
        /// </summary>
        public DataTable ToDataTable()
        {
            try
            {
                DataTable table = new DataTable();
                Execute(command =>
                {
                    using (DbDataAdapter adapter = new SqliteDataAdapter(command)) { adapter.Fill(table); }
                });
                return table;
            }
            catch (SqliteException e)
            {
                ICSharpCode.Core.LoggingService.Error("查询失败：" + CommandText, e);
                return null;
            }
        }

        /// <summary>
        /// Runs the command; a failure throws, after a batch has been committed or rolled back as
        /// SQL Server would.
        /// </summary>
        public int ExecuteNonQuery()
        {
            int rows = 0;
            Execute(command => rows = command.ExecuteNonQuery());
            return rows;
        }

        void Execute(System.Action<SqliteCommand> run)
        {
            bool batch, abort;
            string sql = Rewrite(CommandText, out batch, out abort);
            SqliteConnection connection = kept ?? Open();
            try
            {
                if (!batch)
                {
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                    {
                        command.Parameters.AddRange(parameters.ToArray());
                        run(command);
                    }
                    return;
                }
                // A failed statement ends the batch only under XACT_ABORT; else the batch goes on,
                // and the closing IF @@ERROR sees only whether its last statement failed.
                SqliteException error = null, last = null;
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (string statement in sql.Split(';'))
                    {
                        if (string.IsNullOrWhiteSpace(statement)) { continue; }
                        using (SqliteCommand command = new SqliteCommand(statement, connection, transaction))
                        {
                            command.Parameters.AddRange(parameters.ToArray());
                            try { run(command); last = null; }
                            catch (SqliteException e) { error = last = e; }
                        }
                        if (last != null && abort) { break; }
                    }
                    if (last == null) { transaction.Commit(); }
                }
                if (error != null) { throw error; }
            }
            finally
            {
                if (connection != kept) { connection.Dispose(); }
            }
        }

        /// <summary>
        /// Opens the database and attaches every other configured database under its Database name.
        /// </summary>
        SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + FileOf(database));
            connection.Open();
            foreach (string other in HostSettings.Databases())
            {
                if (other == database) { continue; }
                using (SqliteCommand attach = new SqliteCommand("ATTACH DATABASE @file AS [" + other + "]", connection))
                {
                    attach.Parameters.AddWithValue("@file", FileOf(other));
                    attach.ExecuteNonQuery();
                }
            }
            return connection;
        }

        static string FileOf(string database)
        {
            return Path.Combine(HostSettings.DataFolder, database + ".db");
        }

        /// <summary>
        /// Rewrites the T-SQL that SQLite lacks; a [SET XACT_ABORT ON] BEGIN TRAN ... COMMIT TRAN
        /// batch comes back as its statements, to run in one transaction.
        /// </summary>
        static string Rewrite(string sql, out bool batch, out bool abort)
        {
            // server.database.dbo.table becomes database.table, and database.dbo.table database.table.
            sql = Regex.Replace(sql, @"(?:\[[^\]]*\]|\w+)\.((?:\[[^\]]*\]|\w+)\.)dbo\.", "$1", Options);
            sql = Regex.Replace(sql, @"\bdbo\.", string.Empty, Options);
            sql = Regex.Replace(sql, @"\bTRUNCATE\s+TABLE\s+(\S+)", ";DELETE FROM $1;", Options);
            // SET IDENTITY_INSERT is a statement that succeeds, as the closing IF @@ERROR sees it.
            sql = Regex.Replace(sql, @"\bSET\s+IDENTITY_INSERT\s+\S+\s+(ON|OFF)\b", ";SELECT 0;", Options);
            sql = Regex.Replace(sql, @"\bIF\s+NOT\s+EXISTS\s*(\(.*\))\s*(INSERT\s+INTO\s+[^(]+\([^)]*\))\s*VALUES\s*\((.*)\)",
                "$2 SELECT $3 WHERE NOT EXISTS$1", Options);
            Match match = Regex.Match(sql, @"^\s*(SET\s+XACT_ABORT\s+ON\s+)?BEGIN\s+TRAN\b(.*)\bIF\s+@@ERROR\s*<>\s*0\s+ROLLBACK\s+TRAN\s+ELSE\s+COMMIT\s+TRAN\s*$", Options);
            batch = match.Success;
            abort = match.Groups[1].Success;
            // T-SQL needs no separator between statements; SQLite does.
            return batch ? Regex.Replace(match.Groups[2].Value, @"\bINSERT\s+INTO\b", ";$0", Options) : sql;
        }
    }
}
