/*
 * Closes and disposes the SqlConnection stored under an expanded shared-property key, ending its
 * use by later actions. The object is not removed from the shared properties, so any action that
 * reads it afterward gets a disposed connection. RollbackExecute does nothing.
 */
using System;
using Kjs.AppLife.Update.Engine.Core;
using System.ComponentModel;
using System.Data.SqlClient;

namespace DbAppUpdateActions
{

    [ActionPaletteItem("DbAppUpdateActions.Designer.CloseSqlConnectionPaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionBuilder("DbAppUpdateActions.Designer.CloseSqlConnectionBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class CloseSqlConnection : UpdateAction
    {
        private string mSharedPropertyName;

        [Description("Closes the connection object in the shared properties collection with this value as the key. Shared properties are supported in this value.")]
        public string SharedPropertyName
        {
            get { return mSharedPropertyName; }
            set { mSharedPropertyName = value; }
        }

        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Closing database connection..."));
            context.Log.WriteLine("Closing database connection");
            // A stored value of another type makes this cast throw before anything is closed.
            SqlConnection conn = (SqlConnection)context.SharedProperties[context.ExpandSharedProperties(mSharedPropertyName)];
            conn.Close();
            conn.Dispose();
        }

        public override void RollbackExecute(UpdateContext context)
        {
        }
    }
}
