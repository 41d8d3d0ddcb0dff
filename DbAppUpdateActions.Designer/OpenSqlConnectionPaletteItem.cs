/*
 * Defines the palette entry for the open-connection action. It uses the shared ActionCategory
 * category, fixed text and the Database image.
 */
using Kjs.AppLife.Update.Engine.Core.Design;
using System.Drawing;
using DbAppUpdateActions.Designer.Properties;

namespace DbAppUpdateActions.Designer
{
	public class OpenSqlConnectionPaletteItem:ActionPaletteItem
	{
		public OpenSqlConnectionPaletteItem() { }

		public override string Category { get { return Resources.ActionCategory; } }

		public override string DisplayName { get { return "Open SQL Connection"; } }

		/// <summary>
		/// The Shared Property named here is where other actions look up the connection by key.
		/// </summary>
		public override string Description { get { return "Creates and opens a SQL database connection and places the connection into the designated Shared Property."; } }

		public override Image Image { get { return Resources.Database; } }

	}
}
