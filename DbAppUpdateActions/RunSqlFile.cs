/*
 * Runs a T-SQL script from the update package inside a shared transaction, splitting it into
 * batches at lines that read GO. Execute resolves the script path and the transaction.
 * runQueryBatch gathers lines into a buffer and passes each non-empty batch to runQuery, which
 * executes it on the transaction's connection. A missing script file is skipped without error.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using Kjs.AppLife.Update.Engine.Core;
using System.Data.SqlClient;
using System.Data;

namespace DbAppUpdateActions
{
    [ActionBuilder("DbAppUpdateActions.Designer.RunSqlFileBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionPaletteItem("DbAppUpdateActions.Designer.RunSqlFilePaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class RunSqlFile : UpdateAction
    {
        /// <summary>
        /// Path relative to the update package directory.
        /// </summary>
        private string mSqlScript;
        /// <summary>
        /// Used as given, without shared-property expansion, to fetch the SqlTransaction.
        /// </summary>
        private string mTransactionSharedPropertyKey;

        #region Properties

        public string SqlScript
        {
            get { return mSqlScript; }
            set { mSqlScript = value; }
        }

        public string TransactionSharedPropertyKey
        {
            get { return mTransactionSharedPropertyKey; }
            set { mTransactionSharedPropertyKey = value; }
        }

        #endregion

        #region Execute/Rollback overrides

        public override void Execute(UpdateContext context)
        {
            string scriptPath = Path.Combine(context.UpdatePackageDirectory, mSqlScript);
            SqlTransaction tr = (SqlTransaction)context.SharedProperties[mTransactionSharedPropertyKey];
            // No file means no work and no exception.
            if (File.Exists(scriptPath))
            {
                using (StreamReader scriptStream = new StreamReader(scriptPath))
                {
                    runQueryBatch(tr, scriptStream);
                }
            }
        }

        public override void RollbackExecute(UpdateContext context)
        {
        }

        #endregion

        #region Private Methods -- File/SQL Helpers

        private void runQueryBatch(SqlTransaction transaction, TextReader tSqlReader)
        {
            StringBuilder sb  = new StringBuilder();
            string line;
            while ((line = tSqlReader.ReadLine()) != null)
            {
                // A separator must stand alone on its line, apart from surrounding whitespace, and
                // the match is case-sensitive. Lines such as "go" or "GO -- done" stay part of the
                // batch text.
                if (line.Trim() == "GO")
                {
                    string batch = sb.ToString().Trim();
                    // Blank batches, such as the one between two GO lines in a row, are skipped.
                    if (batch.Length > 0)
                    {
                        runQuery(transaction, batch);
                    }
                    sb = new StringBuilder();
                }
                else
                {
                    // Lines are rejoined with the platform newline so the batch keeps its line
                    // structure.
                    sb.Append(line);
                    sb.Append(Environment.NewLine);
                }
            }

            // Text after the final GO, or a whole script with no GO at all, runs as the last
            // batch.
            string lastBatch = sb.ToString().Trim();
            if (lastBatch.Length > 0)
            {
                runQuery(transaction, lastBatch);
            }
        }

        private void runQuery(SqlTransaction tr, string tSql)
        {
            using (SqlCommand tCmd = new SqlCommand())
            {
                tCmd.Connection = tr.Connection;
                tCmd.Transaction = tr;
                tCmd.CommandType = CommandType.Text;
                tCmd.CommandText = tSql;
                // Each batch runs as its own command. An error throws out of Execute, and the
                // batches that already ran are kept or undone along with the shared transaction.
                tCmd.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
