/*
 * A WinForms control that edits a run-sql-file action. Setting Builder copies the action's values
 * into the text boxes. Each text box's change handler writes its text back and, for action
 * properties, calls the builder's Invalidate. A warning panel is shown whenever the script path
 * does not name an existing file. The Browse button opens a file dialog positioned at the current
 * path.
 */
using System;
using System.Windows.Forms;

namespace DbAppUpdateActions.Designer
{
    public partial class RunSqlFileEditor : UserControl
    {
        /// <summary>
        /// Stays null until the Builder property is set, and every handler checks for null first.
        /// </summary>
        private RunSqlFileBuilder mBuilder;

        public RunSqlFileEditor()
        {

            InitializeComponent();
        }

        /// <summary>
        /// mBuilder is assigned before the text boxes are filled. The TextChanged events raised
        /// while filling therefore find values equal to the action's and write nothing back.
        /// </summary>
        public RunSqlFileBuilder Builder
        {
            get { return mBuilder; }
            set
            {
                mBuilder = value;
                if (value != null)
                {
                    txtDbTransactionKey.Text = mBuilder.Action.TransactionSharedPropertyKey;
                    txtSqlScriptFile.Text = mBuilder.Action.SqlScript;
                    txtDescription.Text = mBuilder.Description;
                    // Also shown for an empty path, because File.Exists returns false for it.
                    pnlNoFile.Visible = !System.IO.File.Exists(txtSqlScriptFile.Text);
                }
            }
        }

        /// <summary>
        /// The text box changes only when the user confirms the dialog. Its TextChanged handler
        /// then updates the action.
        /// </summary>
        private void btnSqlScriptFile_Click(object sender, EventArgs e)
        {
            setInitialOpenFileDialogLocation(txtSqlScriptFile.Text);
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                txtSqlScriptFile.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Example: "C:\sql\a.sql" gives InitialDirectory "C:\sql" and FileName "a.sql". A relative
        /// path resolves against the current directory through GetFullPath. A directory that does
        /// not exist is left out.
        /// </summary>
        private void setInitialOpenFileDialogLocation(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string parentDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
                string fileName = System.IO.Path.GetFileName(path);
                if (System.IO.Directory.Exists(parentDirectory))
                {
                    openFileDialog1.InitialDirectory = parentDirectory;
                }
                if (!string.IsNullOrEmpty(fileName))
                {
                    openFileDialog1.FileName = fileName;
                }
            }
        }

        /// <summary>
        /// Description belongs to the builder, not the action, so it is set without calling
        /// Invalidate.
        /// </summary>
        private void txtDescription_TextChanged(object sender, EventArgs e)
        {
            if (mBuilder != null && mBuilder.Description != txtDescription.Text)
            {
                mBuilder.Description = txtDescription.Text;
            }
        }

        /// <summary>
        /// The equality guard skips the write and the revalidation when the text already matches
        /// the action.
        /// </summary>
        private void txtDbTransactionKey_TextChanged(object sender, EventArgs e)
        {
            if (mBuilder != null
                && mBuilder.Action.TransactionSharedPropertyKey != txtDbTransactionKey.Text)
            {
                mBuilder.Action.TransactionSharedPropertyKey = txtDbTransactionKey.Text;
                mBuilder.Invalidate();
            }
        }

        private void txtSqlScriptFile_TextChanged(object sender, EventArgs e)
        {
            if (mBuilder != null && mBuilder.Action.SqlScript != txtSqlScriptFile.Text)
            {
                mBuilder.Action.SqlScript = txtSqlScriptFile.Text;
                // The warning panel is updated before Invalidate, so it matches the new path.
                pnlNoFile.Visible = !System.IO.File.Exists(mBuilder.Action.SqlScript);
                mBuilder.Invalidate();
            }
        }
    }
}
