/*
 * Defines the palette entry for the run-sql-file action. It uses the shared ActionCategory
 * category, fixed text and the DatabaseRunSql image.
 */
using Kjs.AppLife.Update.Engine.Core.Design;
using System.Drawing;
using DbAppUpdateActions.Designer.Properties;

namespace DbAppUpdateActions.Designer
{
	public class RunSqlFilePaletteItem:ActionPaletteItem
	{
		public RunSqlFilePaletteItem() { }

		public override string Category { get { return Resources.ActionCategory; } }

		public override string DisplayName { get { return "Run .sql File"; } }

		/// <summary>
		/// The description tells users that the script runs inside a transaction named by key,
		/// matching the builder's required transaction key.
		/// </summary>
		public override string Description { get { return "Runs a designated .sql file within the identified Sql transaction."; } }

		public override Image Image { get { return Resources.DatabaseRunSql; } }

	}
}
