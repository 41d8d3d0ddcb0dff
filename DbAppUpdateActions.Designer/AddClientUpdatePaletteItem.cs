/*
 * Describes the add-client-update action for the designer palette. Its category and image come
 * from project resources, while its display name and description are fixed strings.
 */
using System.Drawing;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace DbAppUpdateActions.Designer
{
	public class AddClientUpdatePaletteItem : ActionPaletteItem
	{
		public AddClientUpdatePaletteItem()
		{

		}

		public override string Category
		{
			get { return DbAppUpdateActions.Designer.Properties.Resources.ActionCategory; }
		}

		public override string DisplayName
		{
			get { return "Add Client Update Package"; }
		}


		public override string Description
		{
			get { return "Adds the designated client update package to the ClientUpdates database table"; }
		}

		public override Image Image
		{
			get { return DbAppUpdateActions.Designer.Properties.Resources.DatabaseClientPackage; }
		}
	}

}
