/*
 * Defines the palette entry for the single-user-mode action. It uses the shared ActionCategory
 * category, a fixed name and the DatabaseSingleUser image.
 */
using System;
using System.Drawing.Design;
using Kjs.AppLife.Update.Engine.Core.Design;
using System.Drawing;
using DbAppUpdateActions.Designer.Properties;
using System.Windows.Forms;

namespace DbAppUpdateActions.Designer
{
    public class SqlSingleUserModePaletteItem : ActionPaletteItem
    {
        public SqlSingleUserModePaletteItem() { }

        public override string Category { get { return Resources.ActionCategory; } }

        public override string DisplayName { get { return "Enter SQL Single User Mode"; } }

        /// <summary>
        /// The description warns users that running this action cuts off existing connections to
        /// the database.
        /// </summary>
        public override string Description { get { return "Places a SQL database into single user mode, severing current connections."; } }

        public override Image Image { get { return Resources.DatabaseSingleUser; } }

    }

}
