/*
 * Starts the single transaction that RunSqlFile, SetDbVersion and AddClientUpdate enlist their
 * commands in, and publishes it in the shared properties. It must run after OpenSqlConnection and
 * before those actions. CommitSqlTransaction finishes it on success, and this action's
 * RollbackExecute undoes the enlisted work otherwise.
 */
using System;
using Kjs.AppLife.Update.Engine.Core;
using System.ComponentModel;
using System.Data.SqlClient;

namespace DbAppUpdateActions
{
    /// <summary>
    /// Begins a transaction on a shared open connection and stores it under an expanded key.
    /// Rollback undoes all work enlisted in it, unless it was committed.
    /// </summary>
    [ActionBuilder("DbAppUpdateActions.Designer.CreateSqlTransactionBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionPaletteItem("DbAppUpdateActions.Designer.CreateSqlTransactionPaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class CreateSqlTransaction : UpdateAction
    {
        /// <summary>
        /// Looked up without expansion, so it must be the literal key under which OpenSqlConnection
        /// stored its expanded name.
        /// </summary>
        private string mConnectionSharedPropertyKey;
        /// <summary>
        /// Expanded both when storing and when rolling back. The two steps reach the same entry as
        /// long as the shared values it refers to do not change in between.
        /// </summary>
        private string mTransactionKeyName;

        [Description("Gets the database connection object from the shared properties collection using this key.")]
        public string ConnectionSharedPropertyKey
        {
            get { return mConnectionSharedPropertyKey; }
            set { mConnectionSharedPropertyKey = value; }
        }

        [Description("Adds the newly created transaction object to the shared properties collection with this value as the key. Shared properties are supported in this value.")]
        public string TransactionKeyName
        {
            get { return mTransactionKeyName; }
            set { mTransactionKeyName = value; }
        }

        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Creating database transaction..."));
            context.Log.WriteLine("Creating database transaction...");
            SqlConnection conn = (SqlConnection)context.SharedProperties[mConnectionSharedPropertyKey];
            // The connection must already be open, as OpenSqlConnection leaves it.
            SqlTransaction tr = conn.BeginTransaction();
            context.SharedProperties.Add(context.ExpandSharedProperties(mTransactionKeyName), tr);
        }

        public override void RollbackExecute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Rolling back database changes"));
            context.Log.WriteLine("Rolling back client update db transaction.");
            // The cast throws if the entry no longer holds a SqlTransaction.
            SqlTransaction tr = (SqlTransaction)context.SharedProperties[context.ExpandSharedProperties(mTransactionKeyName)];
            // Once committed, the transaction has completed and its Connection is null: there is
            // nothing left to undo.
            if (tr.Connection != null)
                tr.Rollback();
        }
    }
}
