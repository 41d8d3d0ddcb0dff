/*
 * Checks a create-transaction action in the designer. It requires both the connection Shared
 * Property key and the name of the key that will hold the transaction.
 */
using System;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace DbAppUpdateActions.Designer
{
	public class CreateSqlTransactionBuilder:ActionBuilder
	{
        public CreateSqlTransactionBuilder() { }

		public CreateSqlTransaction Action{ get { return (CreateSqlTransaction)base.Action;} }

		/// <summary>
		/// Both checks always run, so missing values produce one error each rather than stopping at
		/// the first.
		/// </summary>
		protected override void ValidateActionCore (ValidationErrorCollection errors)
		{
            bool isValid = !string.IsNullOrEmpty(Action.ConnectionSharedPropertyKey);
            if (!isValid)
            {
                errors.AddError("Connection Shared Property Key must be provided.");
            }

            isValid = !string.IsNullOrEmpty(Action.TransactionKeyName);
            if (!isValid)
            {
                errors.AddError("The transaction key name must be specified.");
            }
		}
	}
}
