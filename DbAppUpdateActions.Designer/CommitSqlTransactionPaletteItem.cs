/*
 * Palette entry for the commit-transaction action. It uses the shared resource category, a
 * transaction-commit image from resources, and fixed display name and description strings shown in
 * the designer.
 */
using System.Drawing;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace DbAppUpdateActions.Designer
{
	public class CommitSqlTransactionPaletteItem : ActionPaletteItem
	{
		public CommitSqlTransactionPaletteItem()
		{

		}

		public override string Category
		{
			get { return DbAppUpdateActions.Designer.Properties.Resources.ActionCategory; }
		}

		public override string DisplayName
		{
			get { return "Commit SQL Transaction"; }
		}

		public override string Description
		{
			get { return "Commits a Sql database transaction object from the shared properties collection."; }
		}

		public override Image Image
		{
			get { return DbAppUpdateActions.Designer.Properties.Resources.DatabaseTransactionCommit; }
		}
	}

}
