/*
 * Returns the database behind a shared open connection to multi-user access, the counterpart of
 * SqlSingleUserMode. The name comes from the connection, with closing brackets doubled. WITH
 * NO_WAIT makes the ALTER fail at once instead of waiting when it cannot take effect immediately.
 * Errors are logged in full and rethrown, and RollbackExecute does nothing.
 */
using System;
using Kjs.AppLife.Update.Engine.Core;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data;

namespace DbAppUpdateActions
{

    [ActionPaletteItem("DbAppUpdateActions.Designer.SqlMultiUserModePaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionBuilder("DbAppUpdateActions.Designer.SqlMultiUserModeBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class SqlMultiUserMode : UpdateAction
    {
        private string mConnectionSharedPropertyKey;

        [Description("Gets the database connection object from the shared properties collection using this key. Places the connected database in Multi user mode.")]
        public string ConnectionSharedPropertyKey
        {
            get { return mConnectionSharedPropertyKey; }
            set { mConnectionSharedPropertyKey = value; }
        }

        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Entering database multi user mode..."));
            context.Log.WriteLine("Enter multi user mode");
            // Key used as given, without expansion. A lookup or cast error here happens before the
            // try, so it skips the failure log lines.
            SqlConnection conn = (SqlConnection)context.SharedProperties[mConnectionSharedPropertyKey];
            try
            {
                // ALTER DATABASE cannot run inside a user transaction, so the command is issued
                // directly on the connection with none attached.
                string setConnMultiUser = string.Format("ALTER Database [{0}] SET MULTI_USER WITH NO_WAIT", conn.Database.Replace("]", "]]"));
                using (SqlCommand dcmd = new SqlCommand())
                {
                    dcmd.Connection = conn;
                    dcmd.CommandType = CommandType.Text;
                    dcmd.CommandText = setConnMultiUser;
                    dcmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                context.Log.WriteLine("Failed to enter multi user mode.");
                context.Log.WriteLine(ex.ToString());
                throw;
            }
            OnProgressChanged(new UpdateProgressChangedEventArgs(100, "In multi user mode."));
            context.Log.WriteLine("In multi user mode.");

        }

        public override void RollbackExecute(UpdateContext context)
        {
        }
    }
}
