/*
 * Supports the run-sql-file action in the designer. It checks that a transaction key is set and
 * that the script file exists. At build time it copies the script into the build directory under a
 * random name. The save-and-restore pattern is the same as the client-update builder:
 * PrepareForBuild rewrites SqlScript to the copy's name and remembers the original, and
 * CleanupAfterBuild restores it. Invalidate keeps the display text, validation and change
 * notification in step after edits.
 */
using System;
using System.Drawing.Design;
using Kjs.AppLife.Update.Engine.Core.Design;
using DbAppUpdateActions.Designer.Properties;
using System.IO;

namespace DbAppUpdateActions.Designer
{
    public class RunSqlFileBuilder : ActionBuilder
    {
		/// <summary>
		/// Keeps the script path as it was before PrepareForBuild replaced it with the random name.
		/// </summary>
		private string mOriginalSqlScript;

		public RunSqlFileBuilder() { }

		public RunSqlFile Action{ get { return (RunSqlFile)base.Action;} }

		/// <summary>
		/// An empty script path fails both of the last two checks, so it reports "must be
		/// specified" and "cannot be found" together.
		/// </summary>
		protected override void ValidateActionCore (ValidationErrorCollection errors)
		{
			bool isValid = !string.IsNullOrEmpty(Action.TransactionSharedPropertyKey);
			if(!isValid)
			{
				errors.AddError("Transaction Shared Property Key must be provided.");
			}
			
			isValid = !string.IsNullOrEmpty(Action.SqlScript);
			if(!isValid)
			{
				errors.AddError("The sql script file must be specified.");
			}
			isValid = File.Exists(Action.SqlScript);
			if(!isValid)
			{
				errors.AddError("the sql script file cannot be found.");
			}
		}

		public override void PrepareForBuild(BuildContext context)
		{
			if(context.Log != null) context.Log.Indent();
			mOriginalSqlScript = Action.SqlScript;
			try
			{
				string sourcePath = "";
				if(Path.IsPathRooted(Action.SqlScript))
				{
					sourcePath = Action.SqlScript;
				}
				else
				{
					sourcePath = Path.Combine(
						Directory.GetCurrentDirectory(),
						Action.SqlScript);
				}
				
				// A random name keeps copies of scripts that share a file name from colliding in
				// one build directory.
				Action.SqlScript = Path.GetRandomFileName();
				if(context.Log != null) context.Log.WriteLine(string.Format("Copying {0} to build folder.",sourcePath));
				// There is no overwrite flag, so an existing destination file throws. The catch
				// block then restores the path.
				File.Copy(sourcePath,Path.Combine(context.BuildDirectory,Action.SqlScript));
			}
			catch(Exception)
			{
				// Restores the original path before rethrowing, so the designer keeps the user's
				// script path after a failed build.
				CleanupAfterBuild(context);
				throw;
			}
			if(context.Log != null) context.Log.Unindent();
		}
		public override void CleanupAfterBuild(BuildContext context)
		{
			Action.SqlScript = mOriginalSqlScript;
		}

		protected override void InitializeNewAction()
		{
			resetDisplayText();
		}

		protected override void InitializeExistingAction()
		{
			resetDisplayText();
		}

        /// <summary>
        /// Does nothing without a provider or an editor service. Otherwise it hands this builder to
        /// a new RunSqlFileEditor and shows it.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null)
                return;

            IWindowsFormsActionEditorService svc =
                provider.GetService(typeof(IWindowsFormsActionEditorService))
                as IWindowsFormsActionEditorService;

            if (svc != null)
            {
                RunSqlFileEditor editor = new RunSqlFileEditor();
                editor.Builder = this;
                svc.ShowControl(editor);
            }
        }

        /// <summary>
        /// Refreshes the display text first, then revalidates, then raises ActionChanged.
        /// </summary>
        public void Invalidate()
		{
			resetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		private void resetDisplayText()
		{
			if(!string.IsNullOrEmpty(Action.SqlScript))
			{
                DisplayText  = string.Format(System.Globalization.CultureInfo.CurrentCulture,
					"Run .sql file '{0}'.",Path.GetFileName(Action.SqlScript));
			}
			else
			{
				DisplayText	= "Run .sql file.";
			}
		}
    }
}
