/*
 * Defines the palette entry for the create-transaction action. It uses the shared ActionCategory
 * category, fixed text and the DatabaseTransaction image.
 */
using Kjs.AppLife.Update.Engine.Core.Design;
using System.Drawing;
using DbAppUpdateActions.Designer.Properties;

namespace DbAppUpdateActions.Designer
{
	public class CreateSqlTransactionPaletteItem:ActionPaletteItem
	{
		public CreateSqlTransactionPaletteItem() { }

		public override string Category { get { return Resources.ActionCategory; } }

		public override string DisplayName { get { return "Create SQL Transaction"; } }

		/// <summary>
		/// The text tells users that the transaction is placed in a Shared Property, which is the
		/// key later actions ask for.
		/// </summary>
		public override string Description { get { return "Creates a SQL transaction on the specified connection and places the transaction into the designated Shared Property."; } }

		public override Image Image { get { return Resources.DatabaseTransaction; } }

	}
}
