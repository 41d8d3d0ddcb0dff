/*
 * Builder for the commit-transaction action: Action casts the base action to CommitSqlTransaction,
 * and validation adds one error when TransactionKeyName is null or empty.
 */
using Kjs.AppLife.Update.Engine.Core.Design;
namespace DbAppUpdateActions.Designer
{
	public class CommitSqlTransactionBuilder : ActionBuilder
	{
		public CommitSqlTransactionBuilder()
		{

		}

		public CommitSqlTransaction Action
		{
			get { return (CommitSqlTransaction)base.Action; }
		}
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (string.IsNullOrEmpty(this.Action.TransactionKeyName))
			{
				errors.AddError("The transaction key name must be specified.");
			}
		}
	}
}
