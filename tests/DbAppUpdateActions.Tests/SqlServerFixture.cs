/*
 * Starts a server program with dotnet, learns its port from the first line it prints, and gives
 * tests connection strings and a single-value query helper. xUnit makes one instance for the "sql"
 * collection, and Dispose kills the process and deletes its data folder.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DbAppUpdateActions.Tests
{
    /// <summary>Starts the built SQL stand-in on a free loopback port with a fresh data folder, and stops it.</summary>
    public sealed class SqlServerFixture : IDisposable
    {
        private readonly Process mServer;

        public SqlServerFixture()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The configuration comes from the folder above the output folder; for example,
            // bin/Debug/net10.0 gives "Debug".
            string configuration = new DirectoryInfo(bin).Parent.Name;
            string server = Path.Combine(bin, "..", "..", "..", "..", "..", "stubs", "SqlServer", "bin", configuration, "net10.0", "SqlServer.dll");
            DataFolder = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Guid.NewGuid().ToString("N"));
            mServer = Process.Start(new ProcessStartInfo("dotnet", "\"" + server + "\" 0 \"" + DataFolder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            string line = mServer.StandardOutput.ReadLine();
            // The port is the text after the last comma; for example, a line ending ",51234" gives
            // 51234.
            Port = int.Parse(line.Substring(line.LastIndexOf(',') + 1));
        }

        public int Port { get; }

        public string DataFolder { get; }

        public string ConnectionString(string database)
        {
            // With pooling off, every SqlConnection opens its own physical connection, and none is
            // kept after disposal.
            return string.Format("Data Source=127.0.0.1,{0};Initial Catalog={1};User ID=sa;Password=test;Pooling=false", Port, database);
        }

        public object Scalar(string database, string sql)
        {
            using (var conn = new SqlConnection(ConnectionString(database)))
            using (var cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            mServer.Kill();
            // Waiting for exit comes before the delete so the process has stopped when its folder
            // is removed.
            mServer.WaitForExit();
            Directory.Delete(DataFolder, true);
        }
    }

    /// <summary>
    /// Binds the "sql" collection name to SqlServerFixture, so classes marked [Collection("sql")]
    /// receive it in their constructors.
    /// </summary>
    [CollectionDefinition("sql")]
    public class SqlCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
