/*
 * Writes a full backup of the database that a shared open connection points at, to a disk location
 * taken from BackupDevice. The database name comes from the connection and is wrapped in square
 * brackets, with any closing bracket doubled. The target location travels as a parameter after
 * shared-property expansion. Failures are logged and rethrown, and RollbackExecute does nothing.
 */
using System;
using Kjs.AppLife.Update.Engine.Core;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

namespace DbAppUpdateActions
{
    [ActionPaletteItem("DbAppUpdateActions.Designer.BackupSqlDatabasePaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionBuilder("DbAppUpdateActions.Designer.BackupSqlDatabaseBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class BackupSqlDatabase : UpdateAction
    {
        /// <summary>
        /// Used as given, without expansion, to look up the SqlConnection.
        /// </summary>
        private string mConnectionSharedPropertyKey;
        private string mBackupDevice;

        [Description("Gets the database connection object from the shared properties collection using this key.")]
        public string ConnectionSharedPropertyKey
        {
            get { return mConnectionSharedPropertyKey; }
            set { mConnectionSharedPropertyKey = value; }
        }

        [Description("The name of the Disk device used to backup the database.  Shared properties are supported in this value.")]
        public string BackupDevice
        {
            get { return mBackupDevice; }
            set { mBackupDevice = value; }
        }

        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Backing up database..."));
            context.Log.WriteLine("Backing up database");
            // This lookup and cast sit outside the try, so an error here skips the "Database
            // backup failed" log line.
            SqlConnection conn = (SqlConnection)context.SharedProperties[mConnectionSharedPropertyKey];
            try
            {
                // For example, a database named a]b becomes [a]]b], which keeps the name a single
                // bracketed identifier.
                string backupDatabaseSql = String.Format("BACKUP DATABASE [{0}] TO Disk = @BackupDevice", conn.Database.Replace("]", "]]"));
                using (SqlCommand dcmd = new SqlCommand())
                {
                    dcmd.Connection = conn;
                    dcmd.CommandType = CommandType.Text;
                    dcmd.CommandText = backupDatabaseSql;
                    // The expanded path is bound as a parameter, so its text is never spliced into
                    // the SQL.
                    dcmd.Parameters.AddWithValue("@BackupDevice", context.ExpandSharedProperties(mBackupDevice));
                    dcmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                context.Log.WriteLine("Database backup failed");
                throw;
            }
            // Reached only when the backup command returned without an exception.
            OnProgressChanged(new UpdateProgressChangedEventArgs(100, "Database backup completed"));
            context.Log.WriteLine("Database backup complete.");
        }

        public override void RollbackExecute(UpdateContext context)
        {
        }
    }
}
