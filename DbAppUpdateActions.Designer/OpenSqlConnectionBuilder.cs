/*
 * Checks an open-connection action in the designer. It requires a connection string and the Shared
 * Property name that will hold the opened connection.
 */
using System;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace DbAppUpdateActions.Designer
{
	public class OpenSqlConnectionBuilder:ActionBuilder
	{
        public OpenSqlConnectionBuilder() { }

		public OpenSqlConnection Action{ get { return (OpenSqlConnection)base.Action;} }

		/// <summary>
		/// Both checks run every time, and each empty value (null or "") adds its own error.
		/// </summary>
		protected override void ValidateActionCore (ValidationErrorCollection errors)
		{
            bool isValid = !string.IsNullOrEmpty(Action.DbConnectionString);
            if (!isValid)
            {
                errors.AddError("Connection string must be provided.");
                
            }
            isValid = !string.IsNullOrEmpty(Action.SharedPropertyName);
            if (!isValid)
            {
                errors.AddError("Shared property name must be provided.");
            }
		}
	}
}
