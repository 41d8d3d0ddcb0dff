/*
 * Builds the sample update project into a fresh temporary folder, runs it against the server from
 * the shared SQL fixture, then checks the database rows and the backup file it leaves. The "sql"
 * collection shares one server instance with other tests in that collection and keeps them from
 * running in parallel.
 */
using System;
using System.Collections;
using System.IO;
using UpdateHost;
using Xunit;

namespace DbAppUpdateActions.Tests
{
    /// <summary>The sample update, built and run by the example host against the SQL stand-in.</summary>
    [Collection("sql")]
    public class HostTests
    {
        private readonly SqlServerFixture mSql;
        private readonly string mBuild = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public HostTests(SqlServerFixture sql)
        {
            mSql = sql;
        }

        [Fact]
        public void SampleUpdateBuildsAndRunsAllTenActions()
        {
            string project = Path.Combine(ActionTests.Root, "examples", "UpdateHost", "sample", "update.xml");
            string backup = Path.Combine(mBuild, "SampleDb.bak");
            // Both calls return 0 on success. The Hashtable hands the fixture's port and the
            // backup path to the running update.
            Assert.Equal(0, Host.Build(project, mBuild, TextWriter.Null));
            Assert.Equal(0, Host.Run(mBuild, new Hashtable { { "SqlPort", mSql.Port }, { "BackupFile", backup } }, TextWriter.Null));

            Assert.Equal("2.0.0.0", mSql.Scalar("SampleDb", "SELECT Version FROM DBVersion"));
            Assert.Equal(2, mSql.Scalar("SampleDb", "SELECT COUNT(*) FROM ClientUpdates WHERE FileName IN ('Director.Xml', '2.0.0.0.zip')"));
            Assert.True(File.Exists(backup));
        }
    }
}
