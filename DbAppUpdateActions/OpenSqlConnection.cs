/*
 * Opens a SqlConnection from an expanded connection string and publishes it under an expanded key.
 * Later actions reuse that one session for transactions, backups and mode changes. Several of them
 * look the key up without expanding it, so they must be given the stored, expanded name.
 */
using System;
using Kjs.AppLife.Update.Engine.Core;
using System.ComponentModel;
using System.Data.SqlClient;

namespace DbAppUpdateActions
{

    [ActionBuilder("DbAppUpdateActions.Designer.OpenSqlConnectionBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionPaletteItem("DbAppUpdateActions.Designer.OpenSqlConnectionPaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class OpenSqlConnection : UpdateAction
    {
        private string mDbConnStr;
        private string mSharedPropertyName;

        [Description("The connection string used to open a connection with.  Shared properties are supported in this value.")]
        public string DbConnectionString
        {
            get { return mDbConnStr; }
            set { mDbConnStr = value; }
        }

        [Description("Adds the newly created connection object to the shared properties collection with this value as the key. Shared properties are supported in this value.")]
        public string SharedPropertyName
        {
            get { return mSharedPropertyName; }
            set { mSharedPropertyName = value; }
        }


        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Opening database connection..."));
            context.Log.WriteLine("Opening database connection...");
            // Placeholders in the connection string are filled first. Open throws on an
            // unreachable server, before anything is published.
            SqlConnection conn = new SqlConnection(context.ExpandSharedProperties(mDbConnStr));
            conn.Open();
            // Publishing only after a successful Open keeps a connection that failed to open out
            // of the shared properties.
            context.SharedProperties.Add(context.ExpandSharedProperties(mSharedPropertyName), conn);
        }

        public override void RollbackExecute(UpdateContext context)
        {
            // The as-cast leaves conn null when nothing usable is stored, so disposing is skipped.
            SqlConnection conn = context.SharedProperties[context.ExpandSharedProperties(mSharedPropertyName)] as SqlConnection;
            if (conn != null)
                conn.Dispose();
        }

    }

}
