/*
 * Checks an enter-single-user-mode action in the designer. Its only requirement is a connection
 * Shared Property key.
 */
using System;
using Kjs.AppLife.Update.Engine.Core.Design;
using System.Windows.Forms;
using DbAppUpdateActions.Designer.Properties;
using System.Drawing.Design;
using System.ComponentModel;

namespace DbAppUpdateActions.Designer
{
    public class SqlSingleUserModeBuilder : ActionBuilder
    {
        public SqlSingleUserModeBuilder() { }

        public SqlSingleUserMode Action { get { return (SqlSingleUserMode)base.Action; } }

        /// <summary>
        /// A null or empty key adds a single error, and no other property is checked.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            if (string.IsNullOrEmpty(Action.ConnectionSharedPropertyKey))
            {
                errors.AddError("Connection Shared Property Key must be provided.");
            }
        }
    }
}
