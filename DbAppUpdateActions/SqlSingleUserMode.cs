/*
 * Puts the database behind a shared open connection into single-user mode, and switches it back to
 * multi-user when the update rolls back. WITH ROLLBACK IMMEDIATE ends other sessions and rolls
 * back their open work instead of waiting for them. The connection that issued the command becomes
 * the single user, so later actions must use this same shared connection. Rollback runs the
 * matching MULTI_USER WITH NO_WAIT statement with the same bracket quoting, and it also logs and
 * rethrows on failure.
 */
using System;
using System.ComponentModel;
using Kjs.AppLife.Update.Engine.Core;
using System.Data.SqlClient;
using System.Data;

namespace DbAppUpdateActions
{
    [ActionBuilder("DbAppUpdateActions.Designer.SqlSingleUserModeBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionPaletteItem("DbAppUpdateActions.Designer.SqlSingleUserModePaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class SqlSingleUserMode : UpdateAction
    {
        private string mConnectionSharedPropertyKey;

        [Description("Gets the database connection object from the shared properties collection using this key. Places the connected database in single user mode.")]
        public string ConnectionSharedPropertyKey
        {
            get { return mConnectionSharedPropertyKey; }
            set { mConnectionSharedPropertyKey = value; }
        }
        
        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Entering database single user mode..."));
            context.Log.WriteLine("Enter single user mode");
            // Looked up as given, without expansion, here and in RollbackExecute.
            SqlConnection conn = (SqlConnection)context.SharedProperties[mConnectionSharedPropertyKey];
            try
            {
                // Doubling the closing bracket keeps a name like x]y as one identifier: [x]]y].
                string setConnSingleUser = string.Format("ALTER Database [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE", conn.Database.Replace("]", "]]"));
                using (SqlCommand dcmd = new SqlCommand())
                {
                    dcmd.Connection = conn;
                    dcmd.CommandType = CommandType.Text;
                    dcmd.CommandText = setConnSingleUser;
                    dcmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                context.Log.WriteLine("Failed to enter single user mode.");
                throw;
            }
            OnProgressChanged(new UpdateProgressChangedEventArgs(100, "In single user mode."));
            context.Log.WriteLine("In single user mode.");
        }

        public override void RollbackExecute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Entering database multi user mode..."));
            context.Log.WriteLine("Enter multi user mode");
            // Rollback needs this connection still open. If CloseSqlConnection has already
            // disposed it, the command throws, and the error is logged and rethrown.
            SqlConnection conn = (SqlConnection)context.SharedProperties[mConnectionSharedPropertyKey];
            try
            {
                string setConnMulti = string.Format("ALTER Database [{0}] SET MULTI_USER WITH NO_WAIT", conn.Database.Replace("]", "]]"));
                using (SqlCommand dcmd = new SqlCommand())
                {
                    dcmd.Connection = conn;
                    dcmd.CommandType = CommandType.Text;
                    dcmd.CommandText = setConnMulti;
                    dcmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                context.Log.WriteLine("Failed to enter multi user mode.");
                // Rethrowing reports that the database could not be returned to multi-user mode
                // instead of hiding it.
                throw;
            }
            OnProgressChanged(new UpdateProgressChangedEventArgs(100, "In multi user mode."));
            context.Log.WriteLine("In multi user mode.");
        }
    }
}
