/*
 * A WinForms panel that edits an add-client-update action through its builder. Assigning Builder
 * copies the description, transaction key, version, highest-version flag and build folder into the
 * controls. Each control's change handler writes back only when the value differs from what the
 * builder holds. Changes to the action's fields then call Invalidate on the builder, but
 * description changes do not. A warning panel appears whenever the build folder text names no
 * existing directory; this is checked both when Builder is set and whenever the folder text
 * changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DbAppUpdateActions.Designer
{
	public class AddClientUpdateEditor : UserControl
	{
		private TextBox txtDbTransactionKey;
		private Label label1;
		private TextBox txtDescription;
		private Label ActionDescription;
		private Button btnBrowseForBuildFolder;
		private TextBox txtClientUpdateBuildFolder;
		private Label label5;
		private CheckBox chkAddHighestVersion;
		private TextBox txtUpdateVersion;
		private Label label2;
		private FolderBrowserDialog folderBrowserDialog1;
		private Panel pnlNoFolder;
		private PictureBox pictureBox1;
		private Label label3;
		private IContainer components = null;

		public AddClientUpdateEditor()
		{
			InitializeComponent();
		}

		private AddClientUpdateBuilder mBuilder;

		public AddClientUpdateBuilder Builder
		{
			get { return mBuilder; }
			set
			{
				mBuilder = value;
				// A null builder leaves the controls as they were, and the text handlers then skip
				// writing because they test mBuilder for null.
				if (value != null)
				{
					txtDescription.Text = mBuilder.Description;
					txtDbTransactionKey.Text = mBuilder.Action.TransactionKey;
					chkAddHighestVersion.Checked = mBuilder.Action.AddHighestVersion;
					txtUpdateVersion.Text = mBuilder.Action.UpdateVersion;
					// The version box is disabled while the highest-version box is ticked, the
					// same rule the checkbox handler applies.
					txtUpdateVersion.Enabled = !chkAddHighestVersion.Checked;
					txtClientUpdateBuildFolder.Text = mBuilder.Action.ClientUpdateBuildFolder;
					// show the "not found" panel if the folder doesn't exist
					this.pnlNoFolder.Visible = !Directory.Exists(txtClientUpdateBuildFolder.Text);
				}
			}
		}

		private void txtDescription_TextChanged(object sender, EventArgs e)
		{
			// The equality test stops a needless write-back when the setter has just filled the
			// box from the builder.
			if ((mBuilder != null) && (mBuilder.Description != txtDescription.Text))
			{
				mBuilder.Description = txtDescription.Text;
			}
		}

		private void txtDbTransactionKey_TextChanged(object sender, EventArgs e)
		{
			if ((mBuilder != null) && (mBuilder.Action.TransactionKey != txtDbTransactionKey.Text))
			{
				mBuilder.Action.TransactionKey = txtDbTransactionKey.Text;
				mBuilder.Invalidate();
			}
		}

		private void chkAddHighestVersion_CheckedChanged(object sender, EventArgs e)
		{
			this.txtUpdateVersion.Enabled = !((CheckBox)sender).Checked;
			// Setting Builder ticks the box to the stored value, which keeps the stored version.
			if (Builder.Action.AddHighestVersion == chkAddHighestVersion.Checked)
				return;
			// The version text is replaced before the flag is stored. That text change runs
			// txtUpdateVersion_TextChanged, which copies the value into UpdateVersion and
			// invalidates the builder.
			this.txtUpdateVersion.Text = this.Builder.getHighestVersion(null);
			Builder.Action.AddHighestVersion = chkAddHighestVersion.Checked;
			Builder.Invalidate();
		}

		private void txtClientUpdateBuildFolder_TextChanged(object sender, EventArgs e)
		{
			if ((mBuilder != null) && (mBuilder.Action.ClientUpdateBuildFolder != txtClientUpdateBuildFolder.Text))
			{
				mBuilder.Action.ClientUpdateBuildFolder = txtClientUpdateBuildFolder.Text;
				// The warning panel is rechecked against the new path on every edit, so it appears
				// as soon as the typed folder does not exist.
				this.pnlNoFolder.Visible = !Directory.Exists(mBuilder.Action.ClientUpdateBuildFolder);
                mBuilder.Invalidate();
			}
		}

		private void txtUpdateVersion_TextChanged(object sender, EventArgs e)
		{
			if ((mBuilder != null) && (mBuilder.Action.UpdateVersion != txtUpdateVersion.Text))
			{
				mBuilder.Action.UpdateVersion = txtUpdateVersion.Text;
				mBuilder.Invalidate();
			}
		}

		private void btnBrowseForBuildFolder_Click(object sender, EventArgs e)
		{
			// Seeds the dialog with the current folder, so browsing opens there when that folder
			// exists.
			this.setInitialBrowseForFolderLocation(this.txtClientUpdateBuildFolder.Text);
			if (this.folderBrowserDialog1.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				// Assigning the text fires txtClientUpdateBuildFolder_TextChanged, which stores
				// the path and updates the warning panel.
				this.txtClientUpdateBuildFolder.Text = this.folderBrowserDialog1.SelectedPath;
			}
		}

		private void setInitialBrowseForFolderLocation(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				// A relative path is resolved against the process's current directory. An empty
				// path or a missing folder leaves the dialog's previous selection unchanged.
				string fullPath = Path.GetFullPath(path);
				if (Directory.Exists(fullPath))
				{
					this.folderBrowserDialog1.SelectedPath = fullPath;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.txtDbTransactionKey = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.btnBrowseForBuildFolder = new System.Windows.Forms.Button();
			this.txtClientUpdateBuildFolder = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.chkAddHighestVersion = new System.Windows.Forms.CheckBox();
			this.txtUpdateVersion = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.pnlNoFolder = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pnlNoFolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// txtDbTransactionKey
			// 
			this.txtDbTransactionKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtDbTransactionKey.Location = new System.Drawing.Point(0, 55);
			this.txtDbTransactionKey.Name = "txtDbTransactionKey";
			this.txtDbTransactionKey.Size = new System.Drawing.Size(420, 20);
			this.txtDbTransactionKey.TabIndex = 32;
			this.txtDbTransactionKey.TextChanged += new System.EventHandler(this.txtDbTransactionKey_TextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(0, 39);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 13);
			this.label1.TabIndex = 31;
			this.label1.Text = "Database Transaction Key:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// txtDescription
			// 
			this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtDescription.Location = new System.Drawing.Point(0, 16);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(420, 20);
			this.txtDescription.TabIndex = 30;
			this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
			// 
			// ActionDescription
			// 
			this.ActionDescription.AutoSize = true;
			this.ActionDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ActionDescription.Location = new System.Drawing.Point(0, 0);
			this.ActionDescription.Name = "ActionDescription";
			this.ActionDescription.Size = new System.Drawing.Size(94, 13);
			this.ActionDescription.TabIndex = 29;
			this.ActionDescription.Text = "Action description:";
			// 
			// btnBrowseForBuildFolder
			// 
			this.btnBrowseForBuildFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseForBuildFolder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnBrowseForBuildFolder.Location = new System.Drawing.Point(393, 94);
			this.btnBrowseForBuildFolder.Name = "btnBrowseForBuildFolder";
			this.btnBrowseForBuildFolder.Size = new System.Drawing.Size(27, 23);
			this.btnBrowseForBuildFolder.TabIndex = 35;
			this.btnBrowseForBuildFolder.Text = "...";
			this.btnBrowseForBuildFolder.UseVisualStyleBackColor = true;
			this.btnBrowseForBuildFolder.Click += new System.EventHandler(this.btnBrowseForBuildFolder_Click);
			// 
			// txtClientUpdateBuildFolder
			// 
			this.txtClientUpdateBuildFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtClientUpdateBuildFolder.Location = new System.Drawing.Point(0, 95);
			this.txtClientUpdateBuildFolder.Name = "txtClientUpdateBuildFolder";
			this.txtClientUpdateBuildFolder.Size = new System.Drawing.Size(393, 20);
			this.txtClientUpdateBuildFolder.TabIndex = 34;
			this.txtClientUpdateBuildFolder.TextChanged += new System.EventHandler(this.txtClientUpdateBuildFolder_TextChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label5.Location = new System.Drawing.Point(0, 79);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(132, 13);
			this.label5.TabIndex = 33;
			this.label5.Text = "Client Update Build Folder:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// chkAddHighestVersion
			// 
			this.chkAddHighestVersion.AutoSize = true;
			this.chkAddHighestVersion.Location = new System.Drawing.Point(0, 203);
			this.chkAddHighestVersion.Name = "chkAddHighestVersion";
			this.chkAddHighestVersion.Size = new System.Drawing.Size(248, 17);
			this.chkAddHighestVersion.TabIndex = 36;
			this.chkAddHighestVersion.Text = "Add the highest version in the client build folder";
			this.chkAddHighestVersion.UseVisualStyleBackColor = true;
			this.chkAddHighestVersion.CheckedChanged += new System.EventHandler(this.chkAddHighestVersion_CheckedChanged);
			// 
			// txtUpdateVersion
			// 
			this.txtUpdateVersion.Location = new System.Drawing.Point(0, 170);
			this.txtUpdateVersion.Name = "txtUpdateVersion";
			this.txtUpdateVersion.Size = new System.Drawing.Size(153, 20);
			this.txtUpdateVersion.TabIndex = 38;
			this.txtUpdateVersion.TextChanged += new System.EventHandler(this.txtUpdateVersion_TextChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label2.Location = new System.Drawing.Point(-3, 154);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 13);
			this.label2.TabIndex = 37;
			this.label2.Text = "Version:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// pnlNoFolder
			// 
			this.pnlNoFolder.Controls.Add(this.pictureBox1);
			this.pnlNoFolder.Controls.Add(this.label3);
			this.pnlNoFolder.Location = new System.Drawing.Point(0, 116);
			this.pnlNoFolder.Name = "pnlNoFolder";
			this.pnlNoFolder.Size = new System.Drawing.Size(290, 29);
			this.pnlNoFolder.TabIndex = 39;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = DbAppUpdateActions.Designer.Properties.Resources.stop_16;
			this.pictureBox1.Location = new System.Drawing.Point(3, 6);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(21, 19);
			this.pictureBox1.TabIndex = 29;
			this.pictureBox1.TabStop = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(25, 9);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(194, 13);
			this.label3.TabIndex = 30;
			this.label3.Text = "Client update build folder does not exist.";
			// 
			// AddClientUpdateEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlNoFolder);
			this.Controls.Add(this.txtUpdateVersion);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.chkAddHighestVersion);
			this.Controls.Add(this.btnBrowseForBuildFolder);
			this.Controls.Add(this.txtClientUpdateBuildFolder);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.txtDbTransactionKey);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.ActionDescription);
			this.MinimumSize = new System.Drawing.Size(420, 250);
			this.Name = "AddClientUpdateEditor";
			this.Size = new System.Drawing.Size(420, 250);
			this.pnlNoFolder.ResumeLayout(false);
			this.pnlNoFolder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}


}
