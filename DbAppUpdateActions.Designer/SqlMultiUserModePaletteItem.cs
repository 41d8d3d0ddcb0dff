/*
 * Palette entry for the multi-user-mode action. It uses the shared resource category, a multi-user
 * image from resources, and fixed display name and description strings shown in the designer.
 */
using System.Drawing;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace DbAppUpdateActions.Designer
{
	public class SqlMultiUserModePaletteItem : ActionPaletteItem
	{
		public SqlMultiUserModePaletteItem()
		{
		}

		public override string Category
		{
			get { return DbAppUpdateActions.Designer.Properties.Resources.ActionCategory; }
		}

		public override string DisplayName
		{
			get { return "Enter SQL Multi User Mode"; }
		}

		public override string Description
		{
			get { return "Places a SQL database into multi user mode."; }
		}

		public override Image Image
		{
			get { return DbAppUpdateActions.Designer.Properties.Resources.DatabaseMultiUser; }
		}
	}

}
