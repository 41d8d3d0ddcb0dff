/*
 * Palette entry for the close-connection action. It uses the same resource category as the other
 * palette items here, a database-close image, and fixed display name and description text.
 */
using System.Drawing;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace DbAppUpdateActions.Designer
{
	public class CloseSqlConnectionPaletteItem : ActionPaletteItem
	{
		public CloseSqlConnectionPaletteItem()
		{
		}

		public override string Category
		{
			get { return DbAppUpdateActions.Designer.Properties.Resources.ActionCategory; }
		}

		public override string DisplayName
		{
			get { return "Close SQL Connection"; }
		}

		public override string Description
		{
			get { return "Closes a SQL database connection that is in the shared properties collection with the designated key."; }
		}

		public override Image Image
		{
			get { return DbAppUpdateActions.Designer.Properties.Resources.DatabaseClose; }
		}
	}

}
