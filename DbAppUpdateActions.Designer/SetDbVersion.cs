/*
 * Defines both the palette entry and the designer checks for the set-version action. The palette
 * item returns fixed text, the shared ActionCategory category and the DatabaseVersion image, using
 * fully qualified resource names instead of a using directive. The builder requires a transaction
 * Shared Property key and a version value.
 */
using System;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace DbAppUpdateActions.Designer
{
    public class SetDbVersionPaletteItem : ActionPaletteItem
    {
        public SetDbVersionPaletteItem() { }

        /// <summary>
        /// This is the same category string the other palette items return, so the action is
        /// grouped with them.
        /// </summary>
        public override string Category { get { return DbAppUpdateActions.Designer.Properties.Resources.ActionCategory; } }

        public override string DisplayName { get { return "Set Db Version"; } }

        public override string Description { get { return "Sets the Database version in the DbVersion table."; } }

        public override System.Drawing.Image Image { get { return DbAppUpdateActions.Designer.Properties.Resources.DatabaseVersion; } }



    }

	public class SetDbVersionBuilder:ActionBuilder
	{
        public SetDbVersionBuilder() { }

		public SetDbVersion Action{ get { return (SetDbVersion)base.Action;} }


        /// <summary>
        /// Each check runs independently. A null or empty key and a null or empty version each add
        /// one error, so up to two errors are reported.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            bool isValid = !string.IsNullOrEmpty(Action.TransactionSharedPropertyKey);
            if (!isValid)
            {
                errors.AddError("Transaction Shared Property Key must be provided.");
            }
            isValid = !string.IsNullOrEmpty(Action.Version);
            if (!isValid)
            {
                errors.AddError("The version must be specified.");
            }
        }

        
    }

}
