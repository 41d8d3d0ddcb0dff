namespace DbAppUpdateActions.Designer
{
    partial class RunSqlFileEditor
    {
        private System.ComponentModel.IContainer components = null;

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
            this.btnSqlScriptFile = new System.Windows.Forms.Button();
            this.txtSqlScriptFile = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDbTransactionKey = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlNoFile = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlNoFile.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSqlScriptFile
            // 
            this.btnSqlScriptFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSqlScriptFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnSqlScriptFile.Location = new System.Drawing.Point(393, 97);
            this.btnSqlScriptFile.Name = "btnSqlScriptFile";
            this.btnSqlScriptFile.Size = new System.Drawing.Size(27, 23);
            this.btnSqlScriptFile.TabIndex = 26;
            this.btnSqlScriptFile.Text = "...";
            this.btnSqlScriptFile.UseVisualStyleBackColor = true;
            this.btnSqlScriptFile.Click += new System.EventHandler(this.btnSqlScriptFile_Click);
            // 
            // txtSqlScriptFile
            // 
            this.txtSqlScriptFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSqlScriptFile.Location = new System.Drawing.Point(0, 99);
            this.txtSqlScriptFile.Name = "txtSqlScriptFile";
            this.txtSqlScriptFile.Size = new System.Drawing.Size(393, 20);
            this.txtSqlScriptFile.TabIndex = 25;
            this.txtSqlScriptFile.TextChanged += new System.EventHandler(this.txtSqlScriptFile_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(0, 82);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(69, 13);
            this.label5.TabIndex = 24;
            this.label5.Text = "Sql script file:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.Location = new System.Drawing.Point(0, 20);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(420, 20);
            this.txtDescription.TabIndex = 23;
            this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
            // 
            // ActionDescription
            // 
            this.ActionDescription.AutoSize = true;
            this.ActionDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ActionDescription.Location = new System.Drawing.Point(0, 4);
            this.ActionDescription.Name = "ActionDescription";
            this.ActionDescription.Size = new System.Drawing.Size(94, 13);
            this.ActionDescription.TabIndex = 22;
            this.ActionDescription.Text = "Action description:";
            // 
            // txtDbTransactionKey
            // 
            this.txtDbTransactionKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDbTransactionKey.Location = new System.Drawing.Point(0, 59);
            this.txtDbTransactionKey.Name = "txtDbTransactionKey";
            this.txtDbTransactionKey.Size = new System.Drawing.Size(420, 20);
            this.txtDbTransactionKey.TabIndex = 28;
            this.txtDbTransactionKey.TextChanged += new System.EventHandler(this.txtDbTransactionKey_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(0, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "Database Transaction Key:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "Sql files|*.sql|Text files|*.txt|All files|*.*";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::DbAppUpdateActions.Designer.Properties.Resources.stop_16;
            this.pictureBox1.Location = new System.Drawing.Point(3, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(21, 19);
            this.pictureBox1.TabIndex = 29;
            this.pictureBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(25, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(137, 13);
            this.label2.TabIndex = 30;
            this.label2.Text = "Sql script file does not exist.";
            // 
            // pnlNoFile
            // 
            this.pnlNoFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlNoFile.Controls.Add(this.pictureBox1);
            this.pnlNoFile.Controls.Add(this.label2);
            this.pnlNoFile.Location = new System.Drawing.Point(3, 125);
            this.pnlNoFile.Name = "pnlNoFile";
            this.pnlNoFile.Size = new System.Drawing.Size(414, 46);
            this.pnlNoFile.TabIndex = 31;
            // 
            // RunSqlFileEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pnlNoFile);
            this.Controls.Add(this.txtDbTransactionKey);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnSqlScriptFile);
            this.Controls.Add(this.txtSqlScriptFile);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.MinimumSize = new System.Drawing.Size(420, 250);
            this.Name = "RunSqlFileEditor";
            this.Size = new System.Drawing.Size(420, 250);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlNoFile.ResumeLayout(false);
            this.pnlNoFile.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnSqlScriptFile;
        private System.Windows.Forms.TextBox txtSqlScriptFile;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Label ActionDescription;
        private System.Windows.Forms.TextBox txtDbTransactionKey;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pnlNoFile;
    }
}
