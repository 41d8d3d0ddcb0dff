/*
 * Runs the actions one after another, the way a built update would. Each action finds the
 * connection under Conn and the transaction under Tx, and results are read back through the
 * fixture's own connection. xUnit builds a new instance for each test, so each test gets a fresh
 * database name and a temporary package folder with a copy of Schema.sql. The assembly attribute
 * runs the tests one at a time, and the sql collection shares one server fixture among them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Kjs.AppLife.Update.Engine.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DbAppUpdateActions.Tests
{
    /// <summary>The run-time actions, executed in one UpdateContext against the SQL stand-in, each test on its own database.</summary>
    [Collection("sql")]
    public class ActionTests
    {
        /// <summary>
        /// Goes five folder levels up from the test binaries' folder, where
        /// DbAppUpdateActions/Schema.sql is expected.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));

        private readonly SqlServerFixture mSql;
        private readonly string mDatabase = "Db" + Guid.NewGuid().ToString("N");
        private readonly string mPackage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly UpdateContext mContext;

        public ActionTests(SqlServerFixture sql)
        {
            mSql = sql;
            Directory.CreateDirectory(Path.Combine(mPackage, "ClientUpdate"));
            File.Copy(Path.Combine(Root, "DbAppUpdateActions", "Schema.sql"), Path.Combine(mPackage, "Schema.sql"));
            mContext = new UpdateContext(mPackage, TextWriter.Null);
        }

        /// <summary>
        /// Runs the actions in argument order; the first one that throws stops the rest.
        /// </summary>
        private void Execute(params UpdateAction[] actions)
        {
            foreach (UpdateAction action in actions)
                action.Execute(mContext);
        }

        private object Scalar(string sql)
        {
            return mSql.Scalar(mDatabase, sql);
        }

        private OpenSqlConnection Open()
        {
            return new OpenSqlConnection { DbConnectionString = mSql.ConnectionString(mDatabase), SharedPropertyName = "Conn" };
        }

        private SqlConnection Connection
        {
            get { return (SqlConnection)mContext.SharedProperties["Conn"]; }
        }

        private CreateSqlTransaction Begin()
        {
            return new CreateSqlTransaction { ConnectionSharedPropertyKey = "Conn", TransactionKeyName = "Tx" };
        }

        private CommitSqlTransaction Commit()
        {
            return new CommitSqlTransaction { TransactionKeyName = "Tx" };
        }

        private RunSqlFile Script(string text)
        {
            if (text != null)
                File.WriteAllText(Path.Combine(mPackage, "script.sql"), text);
            // A null text uses the copied Schema.sql. Otherwise the text is first written as
            // script.sql. Either way the script runs in the transaction under Tx.
            return new RunSqlFile { SqlScript = text == null ? "Schema.sql" : "script.sql", TransactionSharedPropertyKey = "Tx" };
        }

        private AddClientUpdate AddClientUpdate(byte[] zip)
        {
            File.WriteAllBytes(Path.Combine(mPackage, "ClientUpdate", "2.0.0.0.zip"), zip);
            return new AddClientUpdate { ClientUpdateBuildFolder = "ClientUpdate", UpdateVersion = "2.0.0.0", TransactionKey = "Tx" };
        }

        private void WriteDirector()
        {
            File.WriteAllText(Path.Combine(mPackage, "ClientUpdate", "Director.Xml"), "<Director />");
        }

        [Fact]
        public void OpenSqlConnectionSharesAnOpenConnectionAndItsRollbackDisposesIt()
        {
            // With Env = n, the name Con$Env$ expands to Conn, the key the Connection property
            // reads, so this also checks $Name$ expansion.
            mContext.SharedProperties["Env"] = "n";
            OpenSqlConnection open = Open();
            open.SharedPropertyName = "Con$Env$";
            open.Execute(mContext);
            SqlConnection conn = Connection;
            Assert.Equal(ConnectionState.Open, conn.State);
            Assert.Equal(mDatabase, conn.Database);

            open.RollbackExecute(mContext);
            Assert.Equal(ConnectionState.Closed, conn.State);
        }

        [Fact]
        public void FailingBatchThrowsAndCreateSqlTransactionRollbackLeavesNothingBehind()
        {
            mContext.SharedProperties["Env"] = "x";
            CreateSqlTransaction begin = Begin();
            // With Env = x, T$Env$ expands to Tx, the key that Script's RunSqlFile reads.
            begin.TransactionKeyName = "T$Env$";
            Execute(Open(), begin);
            // The third batch, NOT SQL, fails, so D is never created. After the rollback, the two
            // no such table errors show that C and its row are gone too.
            RunSqlFile script = Script("CREATE TABLE C (X int)\nGO\nINSERT INTO C VALUES (1)\nGO\nNOT SQL\nGO\nCREATE TABLE D (X int)");

            Assert.Throws<SqlException>(() => script.Execute(mContext));
            begin.RollbackExecute(mContext);

            Assert.Contains("no such table", Assert.Throws<SqlException>(() => Scalar("SELECT COUNT(*) FROM C")).Message);
            Assert.Contains("no such table", Assert.Throws<SqlException>(() => Scalar("SELECT COUNT(*) FROM D")).Message);
        }

        [Fact]
        public void RunSqlFileRunsEachBatchUpToTheTextAfterTheLastGo()
        {
            // The batches are CREATE, INSERT 1, an empty one between the spaced GO and the next
            // GO, and INSERT 2 after the last GO. A count of 2 shows that the spaced GO splits,
            // the empty batch adds no row and the trailing text runs.
            Execute(Open(), Begin(), Script("CREATE TABLE A (X int)\nGO\nINSERT INTO A VALUES (1)\n  GO  \n\nGO\nINSERT INTO A VALUES (2)"), Commit());
            Assert.Equal(2, Scalar("SELECT COUNT(*) FROM A"));
        }

        [Fact]
        public void RunSqlFileKeepsLowerCaseGoInTheBatchAndSkipsAMissingScript()
        {
            Execute(Open(), Begin());
            // Lower-case go is not taken as a separator, so the whole text goes as one batch and
            // the server rejects it.
            Assert.Throws<SqlException>(() => Script("CREATE TABLE E (X int)\ngo\nCREATE TABLE F (X int)").Execute(mContext));

            // A script that is not in the package is passed over without an exception.
            new RunSqlFile { SqlScript = "missing.sql", TransactionSharedPropertyKey = "Tx" }.Execute(mContext);
        }

        [Fact]
        public void SetDbVersionStampsTheVersionInTheTransaction()
        {
            Execute(Open(), Begin(), Script(null), new SetDbVersion { Version = "2.5.0.1", TransactionSharedPropertyKey = "Tx" }, Commit());
            Assert.Equal("2.5.0.1", Scalar("SELECT Version FROM DBVersion"));
        }

        [Fact]
        public void SetDbVersionWithAVersionThatDoesNotParseThrowsAndWritesNothing()
        {
            Execute(Open(), Begin(), Script(null));
            Assert.ThrowsAny<ArgumentException>(() => new SetDbVersion { Version = "two", TransactionSharedPropertyKey = "Tx" }.Execute(mContext));
            Commit().Execute(mContext);
            Assert.Equal("0.0.0.0", Scalar("SELECT Version FROM DBVersion"));
        }

        [Fact]
        public void AddClientUpdateStoresDirectorXmlAndTheVersionZip()
        {
            WriteDirector();
            Execute(Open(), Begin(), Script(null), AddClientUpdate(new byte[] { 1, 2, 3 }), Commit());

            Assert.Equal(File.ReadAllBytes(Path.Combine(mPackage, "ClientUpdate", "Director.Xml")), Scalar("SELECT FileContent FROM ClientUpdates WHERE FileName = 'Director.Xml'"));
            Assert.Equal(new byte[] { 1, 2, 3 }, Scalar("SELECT FileContent FROM ClientUpdates WHERE FileName = '2.0.0.0.zip'"));
        }

        [Fact]
        public void AddClientUpdateOfTheSameVersionAgainUpdatesInsteadOfInserting()
        {
            WriteDirector();
            Execute(Open(), Begin(), Script(null), AddClientUpdate(new byte[] { 1 }), AddClientUpdate(new byte[] { 2 }), Commit());

            // The two rows are Director.Xml and one zip, and the zip holds the second call's
            // bytes.
            Assert.Equal(2, Scalar("SELECT COUNT(*) FROM ClientUpdates"));
            Assert.Equal(new byte[] { 2 }, Scalar("SELECT FileContent FROM ClientUpdates WHERE FileName = '2.0.0.0.zip'"));
        }

        [Fact]
        public void AddClientUpdateWithoutDirectorXmlThrowsBeforeAnyWrite()
        {
            Execute(Open(), Begin(), Script(null));
            // Without Director.Xml the action throws before any write, so the table is still empty
            // even after the commit.
            Assert.Throws<FileNotFoundException>(() => AddClientUpdate(new byte[] { 1 }).Execute(mContext));
            Commit().Execute(mContext);
            Assert.Equal(0, Scalar("SELECT COUNT(*) FROM ClientUpdates"));
        }

        [Fact]
        public void CommitSqlTransactionMakesTheWorkLastingAndEndsTheTransaction()
        {
            CreateSqlTransaction begin = Begin();
            Execute(Open(), begin, Script("CREATE TABLE G (X int)\nGO\nINSERT INTO G VALUES (7)"));
            var tr = (SqlTransaction)mContext.SharedProperties["Tx"];
            Commit().Execute(mContext);

            // A committed SqlTransaction reports a null Connection. The creating action's rollback
            // after the commit must not throw.
            Assert.Null(tr.Connection);
            begin.RollbackExecute(mContext);
            Connection.Close();
            // The row is read through the fixture's own connection after the shared one is closed,
            // so it must have been committed.
            Assert.Equal(7, Scalar("SELECT X FROM G"));
        }

        [Fact]
        public void CloseSqlConnectionClosesTheSharedConnection()
        {
            Execute(Open(), new CloseSqlConnection { SharedPropertyName = "Conn" });
            Assert.Equal(ConnectionState.Closed, Connection.State);
        }

        [Fact]
        public void BackupSqlDatabaseWritesAFileThatOpensAsTheSameDatabase()
        {
            mContext.SharedProperties.Add("Folder", mPackage);
            Execute(Open(), Begin(), Script(null), Commit(), new BackupSqlDatabase { ConnectionSharedPropertyKey = "Conn", BackupDevice = "$Folder$/backup.bak" });

            string restored = "Restored" + Guid.NewGuid().ToString("N");
            File.Copy(Path.Combine(mPackage, "backup.bak"), Path.Combine(mSql.DataFolder, restored + ".db"));
            Assert.Equal("0.0.0.0", mSql.Scalar(restored, "SELECT Version FROM DBVersion"));
        }

        [Fact]
        public void SqlSingleUserModeRefusesAnotherConnectionAndItsRollbackReturnsToMultiUser()
        {
            var single = new SqlSingleUserMode { ConnectionSharedPropertyKey = "Conn" };
            Execute(Open(), single);
            // Scalar opens a second connection, which the single-user database refuses with a
            // message containing one user.
            Assert.Contains("one user", Assert.Throws<SqlException>(() => Scalar("SELECT 1")).Message);

            single.RollbackExecute(mContext);
            Assert.Equal(1, Scalar("SELECT 1"));
        }

        [Fact]
        public void SqlMultiUserModeLetsOtherConnectionsInAgain()
        {
            Execute(Open(), new SqlSingleUserMode { ConnectionSharedPropertyKey = "Conn" }, new SqlMultiUserMode { ConnectionSharedPropertyKey = "Conn" });
            Assert.Equal(1, Scalar("SELECT 1"));
        }
    }
}
