/*
 * Builder for the multi-user-mode action: Action casts the base action to SqlMultiUserMode, and
 * validation adds one error when ConnectionSharedPropertyKey is null or empty.
 */
using Kjs.AppLife.Update.Engine.Core.Design;
namespace DbAppUpdateActions.Designer
{
	public class SqlMultiUserModeBuilder : ActionBuilder
	{
		public SqlMultiUserModeBuilder()
		{

		}

		public SqlMultiUserMode Action
		{
			get { return (SqlMultiUserMode)base.Action; }
		}
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (string.IsNullOrEmpty(this.Action.ConnectionSharedPropertyKey))
			{
				errors.AddError("Connection Shared Property Key must be provided.");
			}
		}
	}
}
