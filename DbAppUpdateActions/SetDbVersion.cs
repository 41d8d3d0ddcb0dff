using System;
using Kjs.AppLife.Update.Engine.Core;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

namespace DbAppUpdateActions
{

    [ActionPaletteItem("DbAppUpdateActions.Designer.SetDbVersionPaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionBuilder("DbAppUpdateActions.Designer.SetDbVersionBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class SetDbVersion : UpdateAction
    {
        private string mVersion;
        /// <summary>
        /// Used as given, without expansion, to fetch the SqlTransaction.
        /// </summary>
        private string mTransactionSharedPropertyKey;

        [Description("The version number placed in the DbVersion database table. Shared Properties are supported in the value.")]
        public string Version
        {
            get { return mVersion; }
            set { mVersion = value; }
        }

        [Description("Gets the transaction object from the shared properties collection using this key.")]
        public string TransactionSharedPropertyKey
        {
            get { return mTransactionSharedPropertyKey; }
            set { mTransactionSharedPropertyKey = value; }
        }

        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Updating the database version stamp..."));
            context.Log.WriteLine("Updating the database version stamp...");
            string version = context.ExpandSharedProperties(mVersion);
            Version v;
            try
            {
                // Parsing acts only as validation, so a malformed stamp stops the action here.
                v = new Version(version);
            }
            catch (Exception)
            {
                context.Log.WriteLine("DbVersion stamp could not be parsed.");
                throw;
            }
            SqlTransaction tr = (SqlTransaction)context.SharedProperties[mTransactionSharedPropertyKey];
            using (SqlCommand dCmd = new SqlCommand())
            {
                dCmd.Transaction = tr;
                dCmd.Connection = tr.Connection;
                dCmd.CommandType = CommandType.Text;
                // With no WHERE clause, every row in DBVersion receives the new value.
                dCmd.CommandText = "UPDATE DBVersion SET Version = @UpdateVersion";
                dCmd.Parameters.AddWithValue("@UpdateVersion", version);
                context.Log.WriteLine("Updating db version stamp...");
                dCmd.ExecuteNonQuery();
            }
        }

        public override void RollbackExecute(UpdateContext context)
        {
        }
    }

}
