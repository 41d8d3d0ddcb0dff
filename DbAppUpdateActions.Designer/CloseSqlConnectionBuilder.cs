/*
 * Builder for the close-connection action: Action casts the base action to CloseSqlConnection, and
 * validation adds one error when SharedPropertyName is null or empty.
 */
using Kjs.AppLife.Update.Engine.Core.Design;
namespace DbAppUpdateActions.Designer
{
	public class CloseSqlConnectionBuilder : ActionBuilder
	{
		public CloseSqlConnectionBuilder()
		{

		}

		public CloseSqlConnection Action
		{
			get { return (CloseSqlConnection)base.Action; }
		}
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (string.IsNullOrEmpty(this.Action.SharedPropertyName))
			{
				errors.AddError("Shared property name must be provided.");
			}
		}
	}
}
