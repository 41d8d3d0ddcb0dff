/*
 * Copies two files from the update package into the ClientUpdates table, inside a transaction that
 * an earlier action stored in the shared properties. Director.Xml goes in first, then the package
 * archive named after the update version with a .zip suffix. Each file is upserted the same way: a
 * count of rows with its file name picks either an UPDATE or an INSERT on one reused command, with
 * the whole file bound as an image parameter. Any failure is logged in full and rethrown.
 * RollbackExecute is empty, so undoing the rows depends on CreateSqlTransaction rolling back the
 * shared transaction.
 */
using System;
using Kjs.AppLife.Update.Engine.Core;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Globalization;

namespace DbAppUpdateActions
{
    [ActionBuilder("DbAppUpdateActions.Designer.AddClientUpdateBuilder, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    [ActionPaletteItem("DbAppUpdateActions.Designer.AddClientUpdatePaletteItem, DbAppUpdateActions.Designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0e3a21c13e62afb")]
    public class AddClientUpdate : UpdateAction
    {
        /// <summary>
        /// Folder inside the update package directory that holds both Director.Xml and the
        /// versioned .zip archive.
        /// </summary>
        private string mClientUpdateBuildFolder;
        /// <summary>
        /// Base name of the archive, used without shared-property expansion: a value of 2.1.0 makes
        /// the action read and store 2.1.0.zip.
        /// </summary>
        private string mUpdateVersion;
        /// <summary>
        /// Key of the SqlTransaction the writes enlist in. It is expanded through the shared
        /// properties before the lookup.
        /// </summary>
        private string mTransactionKey;
        private bool mAddHighestVersion;

        public AddClientUpdate()
        {
        }

        #region Properties

        public string ClientUpdateBuildFolder
        {
            get { return mClientUpdateBuildFolder; }
            set { mClientUpdateBuildFolder = value; }
        }

        public string UpdateVersion
        {
            get { return mUpdateVersion; }
            set { mUpdateVersion = value; }
        }

        public bool AddHighestVersion
        {
            get { return mAddHighestVersion; }
            set { mAddHighestVersion = value; }
        }

        public string TransactionKey
        {
            get { return mTransactionKey; }
            set { mTransactionKey = value; }
        }

        #endregion

        #region Execute/Rollback overrides

        public override void Execute(UpdateContext context)
        {
            OnProgressChanged(new UpdateProgressChangedEventArgs(0, "Posting Client Update..."));
            context.Log.WriteLine("Adding client director.xml");
            try
            {
                // These three statements pass through shared-property expansion and carry the file
                // name as fixed text. Only the later archive statements need a @FileName
                // parameter.
                string sqlCountCmd = context.ExpandSharedProperties("SELECT Count(*) FROM ClientUpdates WHERE Filename = 'Director.Xml'");
                string sqlUpdateCmd = context.ExpandSharedProperties("UPDATE ClientUpdates SET FileContent = @FileData WHERE FileName='Director.Xml'");
                string sqlInsertCmd = context.ExpandSharedProperties("INSERT INTO ClientUpdates (FileName, FileContent)Values('Director.Xml', @FileData)");
                string directorPath = Path.Combine(Path.Combine(context.UpdatePackageDirectory, mClientUpdateBuildFolder), "Director.Xml");
                byte[] directorXml = File.ReadAllBytes(directorPath);
                using (SqlCommand dbCmd = new SqlCommand())
                {
                    // The cast throws if the stored object is not a SqlTransaction. The command
                    // borrows both its connection and the transaction, so these writes commit or
                    // roll back together with the other enlisted actions.
                    SqlTransaction tr = (SqlTransaction)context.SharedProperties[context.ExpandSharedProperties(mTransactionKey)];
                    dbCmd.Connection = tr.Connection;
                    dbCmd.Transaction = tr;
                    dbCmd.CommandType = CommandType.Text;
                    dbCmd.CommandText = sqlCountCmd;
                    // The count picks the statement. A result of 0 gives a fresh INSERT; any
                    // positive count gives an UPDATE that overwrites the content of every matching
                    // row.
                    int count = (int)dbCmd.ExecuteScalar();
                    if (count > 0)
                        dbCmd.CommandText = sqlUpdateCmd;
                    else
                        dbCmd.CommandText = sqlInsertCmd;

                    // The declared size is the file's byte length, so an empty file yields a
                    // zero-length parameter.
                    SqlParameter p = new SqlParameter("@FileData", SqlDbType.Image, directorXml.Length);
                    p.Value = directorXml;

                    dbCmd.Parameters.Add(p);
                    dbCmd.ExecuteNonQuery();

                    context.Log.WriteLine("Director.Xml added to database.");
                    OnProgressChanged(new UpdateProgressChangedEventArgs(50, "Adding client update package to database."));

                    // Add the update package
                    dbCmd.Parameters.Clear();
                    // Clearing removed the old @FileData, so @FileName is bound first. It then
                    // serves both the count query and the later write, and the name is formatted
                    // with invariant culture.
                    dbCmd.Parameters.AddWithValue("@FileName", string.Format(CultureInfo.InvariantCulture, "{0}.zip", this.mUpdateVersion));
                    sqlCountCmd = "SELECT Count(*) FROM ClientUpdates WHERE Filename = @FileName";
                    sqlUpdateCmd = "UPDATE ClientUpdates SET FileContent = @FileData WHERE FileName=@FileName";
                    sqlInsertCmd = "INSERT INTO ClientUpdates (FileName, FileContent)Values(@FileName, @FileData)";

                    // The path nests as package directory, build folder, then version.zip. A
                    // missing file makes ReadAllBytes throw, and the catch logs and rethrows that.
                    string updatePackagePath = Path.Combine(context.UpdatePackageDirectory, Path.Combine(mClientUpdateBuildFolder, string.Format(CultureInfo.InvariantCulture, "{0}.zip", mUpdateVersion)));
                    byte[] updatePackage = File.ReadAllBytes(updatePackagePath);
                    dbCmd.CommandText = sqlCountCmd;
                    count = (int)dbCmd.ExecuteScalar();
                    if (count > 0)
                        dbCmd.CommandText = sqlUpdateCmd;
                    else
                        dbCmd.CommandText = sqlInsertCmd;

                    // A fresh @FileData is added beside the still-bound @FileName, giving
                    // whichever UPDATE or INSERT was chosen both of its values.
                    p = new SqlParameter("@FileData", SqlDbType.Image, updatePackage.Length);
                    p.Value = updatePackage;

                    dbCmd.Parameters.Add(p);
                    dbCmd.ExecuteNonQuery();

                    context.Log.WriteLine("Update packaged added to database.");
                    OnProgressChanged(new UpdateProgressChangedEventArgs(100, "Client update has been added."));
                }
            }
            catch (Exception ex)
            {
                // The full exception text is logged before the rethrow, so the engine still sees
                // the failure.
                context.Log.WriteLine("update package write failed");
                context.Log.WriteLine(ex.ToString());
                throw;
            }
        }

        public override void RollbackExecute(UpdateContext context)
        {
        }

        #endregion

    }
}
