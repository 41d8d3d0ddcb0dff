/*
 * Supports the add-client-update action in the designer. It checks the action's settings. At build
 * time it copies Director.Xml and the chosen version's zip from the configured folder into a
 * "ClientUpdate" folder under the build directory. PrepareForBuild saves the folder setting in a
 * field and rewrites it to "ClientUpdate", and CleanupAfterBuild writes the saved value back, so
 * the two must run in that order. When AddHighestVersion is set, the version number is read from
 * Director.Xml by getHighestVersion. Invalidate refreshes the display text, reruns validation and
 * raises the change event after an edit.
 */
using System;
using System.Drawing.Design;
using Kjs.AppLife.Update.Engine.Core.Design;
using System.IO;
using DbAppUpdateActions.Designer.Properties;
using System.Xml;

namespace DbAppUpdateActions.Designer
{
	public class AddClientUpdateBuilder:ActionBuilder
	{
		/// <summary>
		/// Keeps the folder value as it was before PrepareForBuild rewrote it, so CleanupAfterBuild
		/// can restore it.
		/// </summary>
		private string mOriginalClientUpdateBuildFolder;

		public AddClientUpdateBuilder() { }

		public AddClientUpdate Action{ get { return (AddClientUpdate)base.Action;} }

		/// <summary>
		/// Every check runs, so one action can report up to three errors. A version is required
		/// only when AddHighestVersion is off, because otherwise it is read from Director.Xml at
		/// build time.
		/// </summary>
		protected override void ValidateActionCore (ValidationErrorCollection errors)
		{
			bool isValid = !string.IsNullOrEmpty(Action.TransactionKey);
			if(!isValid)
			{
				errors.AddError("Transaction Shared Property Key must be provided.");
			}
			isValid = Action.AddHighestVersion || !string.IsNullOrEmpty(Action.UpdateVersion);
			if(!isValid)
			{
				errors.AddError("No update version specified");
			}
			// A relative folder resolves against the current directory, the same base
			// PrepareForBuild uses. A null or empty folder also fails this check.
			isValid = Directory.Exists(Action.ClientUpdateBuildFolder);
			if(!isValid)
			{
				errors.AddError("Client update build folder does not exist.");
			}
		}

		public override void PrepareForBuild(BuildContext context)
		{
			if(context.Log != null) context.Log.Indent();
			// Saved before anything else changes, so the catch block can restore it after any
			// failure below.
			mOriginalClientUpdateBuildFolder = Action.ClientUpdateBuildFolder;
			try
			{
				string sourcePath = "";
				// Example: with the folder "Updates" and a current directory of "C:\work",
				// sourcePath becomes "C:\work\Updates".
				if(Path.IsPathRooted(Action.ClientUpdateBuildFolder))
				{
					sourcePath = Action.ClientUpdateBuildFolder;
				}
				else
				{
					sourcePath = Path.Combine(
						Directory.GetCurrentDirectory(),
						Action.ClientUpdateBuildFolder);
				}
				
				// From here on the action names the folder relative to the build directory,
				// matching where the files are copied below.
				Action.ClientUpdateBuildFolder = "ClientUpdate";
				if(context.Log != null) context.Log.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Copying {0}\\Director.Xml to build folder",sourcePath));
				string destinationDirectory = Path.Combine(context.BuildDirectory,"ClientUpdate");
				Directory.CreateDirectory(destinationDirectory);
				// The final true overwrites a Director.Xml left in the destination by an earlier
				// build.
				File.Copy(Path.Combine(sourcePath,"Director.Xml"),Path.Combine(destinationDirectory,"Director.Xml"),true);
				if(Action.AddHighestVersion)
				{
					// Passes the source path explicitly because the folder property now reads
					// "ClientUpdate". If no version qualifies, UpdateVersion becomes "" and the
					// next copy looks for a file named ".zip".
					Action.UpdateVersion = getHighestVersion(Path.Combine(sourcePath,"Director.Xml"));
				}
				if(context.Log != null) context.Log.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Copying {0}\\{1}.zip to build folder",sourcePath,Action.UpdateVersion));

				// Example: with version "1.2", sourcePath\1.2.zip is copied to
				// BuildDirectory\ClientUpdate\1.2.zip.
				File.Copy(Path.Combine(sourcePath,string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"{0}.zip",Action.UpdateVersion)),Path.Combine(destinationDirectory, 
						 string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"{0}.zip",Action.UpdateVersion)),true);
			}
			catch(Exception)
			{
				// Puts the original folder back before rethrowing, so a failed build does not
				// leave the action pointing at "ClientUpdate". A bare throw keeps the original
				// stack trace.
				CleanupAfterBuild(context);
				throw;
			}
			if(context.Log != null) context.Log.Unindent();
		}
		public override void CleanupAfterBuild(BuildContext context)
		{
			Action.ClientUpdateBuildFolder = mOriginalClientUpdateBuildFolder;
		}

		protected override void InitializeExistingAction()
		{
			resetDisplayText();
		}

		protected override void InitializeNewAction()
		{
			resetDisplayText();
		}

        /// <summary>
        /// Does nothing when there is no provider or the host offers no editor service. Otherwise
        /// the editor gets this builder so it can write changes into Action.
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
                AddClientUpdateEditor editor = new AddClientUpdateEditor();
                editor.Builder = this;
                svc.ShowControl(editor);
            }
        }

        /// <summary>
        /// Order matters: the display text is refreshed before validation runs and before listeners
        /// hear of the change.
        /// </summary>
        public void Invalidate()
		{
			resetDisplayText();
			base.ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Returns the number attribute of the first Version element, in document order, whose
		/// isTest is not exactly "true". Numbers are not compared. Example: versions 2.0
		/// (isTest="true"), 1.5, 1.0 give "1.5". An empty path falls back to the action's folder
		/// plus Director.Xml. The result is "" when the file is missing or no version qualifies.
		/// </summary>
		internal string getHighestVersion(string directorLocation)
		{
			if(string.IsNullOrEmpty(directorLocation))
			{
				if(!string.IsNullOrEmpty(Action.ClientUpdateBuildFolder))
				{
					directorLocation = Path.Combine(Action.ClientUpdateBuildFolder,"Director.Xml");
				}
			}
			// A path that is still null or empty fails this test and yields "".
			if(!File.Exists(directorLocation))
			{
				return "";
			}
			//read contents
			XmlDocument updateDoc = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities.
			updateDoc.XmlResolver = null;
			updateDoc.Load(directorLocation);

			XmlNamespaceManager manager = new XmlNamespaceManager(updateDoc.NameTable);
            //These are the namespaces create by the schema
			manager.AddNamespace("dir", "http://www.kineticjump.com/AppLifeUpdate/DirectorSchema");
			XmlNodeList versionNodes =
				updateDoc.SelectNodes("/dir:AppLifeUpdate/dir:Application/dir:Versions/dir:Version", manager);
			string highestVersion = "";
			if(versionNodes.Count > 0)
			{
				for(int versionIndex = 0; versionIndex < versionNodes.Count; versionIndex++)
				{
					// The comparison is case-sensitive, so isTest="True" counts as a non-test
					// version.
					if(versionNodes[versionIndex].Attributes["isTest"] == null
						|| versionNodes[versionIndex].Attributes["isTest"].Value != "true")
					{
						highestVersion = versionNodes[versionIndex].Attributes["number"].Value;
						// Jumping the index to Count stops the loop at the first match.
						versionIndex = versionNodes.Count;
					}
				}
			}
			return highestVersion;
		}

		/// <summary>
		/// Only the part after the last path separator is shown. Example: version "1.2" gives "Add
		/// client update version '1.2'.".
		/// </summary>
		private void resetDisplayText()
		{
			if(!string.IsNullOrEmpty(Action.UpdateVersion))
			{
                DisplayText = string.Format(System.Globalization.CultureInfo.CurrentCulture,
					"Add client update version '{0}'.",Path.GetFileName(Action.UpdateVersion));
			}
			else
			{
				DisplayText	= "Add client update.";
			}
		}
    }
}
