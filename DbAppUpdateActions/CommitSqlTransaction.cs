/*
 * Commits and disposes the SqlTransaction stored under TransactionKeyName, making all work
 * enlisted in it permanent. The key is used as given, without shared-property expansion, so it
 * must equal the already-expanded key the transaction was stored under. After commit the
 * transaction's Connection is null, and CreateSqlTransaction's rollback checks exactly that to
 * skip undoing.
 */
using System;
using Kjs.AppLife.Update.Engine.Core;
using System.ComponentModel;
using System.Data.SqlClient;

namespace DbAppUpdateActions
{
    [ActionPaletteItem("DbAppUpdateActions.Designer.CommitSqlTransactionPaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionBuilder("DbAppUpdateActions.Designer.CommitSqlTransactionBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class CommitSqlTransaction : UpdateAction
    {
        private string mTransactionKeyName;

        [Description("Commits the transaction object with this shared properties collection key.")]
        public string TransactionKeyName
        {
          get { return mTransactionKeyName; }
          set { mTransactionKeyName = value; }
        }

        public override void Execute(UpdateContext context)
        {
            SqlTransaction tr = (SqlTransaction)context.SharedProperties[mTransactionKeyName];
            tr.Commit();
            tr.Dispose();
        }

        public override void RollbackExecute(UpdateContext context)
        {
        }
    }
}
