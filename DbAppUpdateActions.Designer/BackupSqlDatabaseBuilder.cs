/*
 * Checks a backup action in the designer. The action needs a connection Shared Property key and a
 * backup device.
 */
using System;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace DbAppUpdateActions.Designer
{
    public class BackupSqlDatabaseBuilder : ActionBuilder
    {
        public BackupSqlDatabaseBuilder() { }

        public BackupSqlDatabase Action { get { return (BackupSqlDatabase)base.Action; } }

        /// <summary>
        /// The two checks are independent, so an action that lacks both reports two errors.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            bool isValid = !string.IsNullOrEmpty(Action.ConnectionSharedPropertyKey);
            if (!isValid)
                errors.AddError("Connection Shared Property Key must be provided.");
            isValid = !string.IsNullOrEmpty(Action.BackupDevice);
            if (!isValid)
            {
                errors.AddError("A backup device must be specified.");
            }
        }
    }
}
