/*
 * Defines the palette entry for the backup action: a fixed name and description, the
 * DatabaseBackup image, and the shared ActionCategory resource string.
 */
using System.Drawing.Design;
using Kjs.AppLife.Update.Engine.Core.Design;
using System.Drawing;
using DbAppUpdateActions.Designer.Properties;
using System.Windows.Forms;

namespace DbAppUpdateActions.Designer
{
    public class BackupSqlDatabasePaletteItem : ActionPaletteItem
    {
        public BackupSqlDatabasePaletteItem() { }

        /// <summary>
        /// Every palette item here returns this same resource string, so the database actions
        /// appear together under one category.
        /// </summary>
        public override string Category { get { return Resources.ActionCategory; } }

        public override string DisplayName { get { return "Backup SQL Database"; } }

        public override string Description { get { return "Backs up a SQL database to the designated device."; } }

        public override Image Image { get { return Resources.DatabaseBackup; } }

    }
}
