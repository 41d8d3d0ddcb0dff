/*
 * Tests the design-time side of the ten database actions by calling the Host helpers the way the
 * designer host does. Each test gets its own empty temporary build folder and a BuildContext whose
 * log discards its output. The build tests check that PrepareForBuild copies the referenced files
 * into the build folder and points the action at the copied name. They then check that
 * CleanupAfterBuild puts the original path back. The editor tests capture the control the builder
 * shows through EditorService, then set its text boxes to check that the edits reach the action
 * and the builder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DbAppUpdateActions.Designer;
using Kjs.AppLife.Update.Engine.Core;
using Kjs.AppLife.Update.Engine.Core.Design;
using UpdateHost;
using Xunit;

namespace DbAppUpdateActions.Tests
{
    /// <summary>The design-time parts: palette items and builders created from the actions' attributes, as the host does.</summary>
    public class DesignerTests
    {
        /// <summary>
        /// Both paths are built from ActionTests.Root, so they resolve against the repository tree
        /// rather than the test output folder.
        /// </summary>
        private static readonly string Sample = Path.Combine(ActionTests.Root, "examples", "UpdateHost", "sample");
        private static readonly string Schema = Path.Combine(ActionTests.Root, "DbAppUpdateActions", "Schema.sql");
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own freshly
        /// named, empty folder.
        /// </summary>
        private readonly string mBuild = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly BuildContext mContext;

        public DesignerTests()
        {
            Directory.CreateDirectory(mBuild);
            mContext = new BuildContext(mBuild, new BuildLog(TextWriter.Null));
        }

        /// <summary>Stands in for the designer's editor service and keeps the control it is asked to show.</summary>
        private class EditorService : IServiceProvider, IWindowsFormsActionEditorService
        {
            /// <summary>
            /// Stays null until a builder calls ShowControl, so the editor tests read it only after
            /// StartEditingAction.
            /// </summary>
            public Control Shown;

            public object GetService(Type serviceType)
            {
                // Returns itself for any requested type, so a builder that asks for
                // IWindowsFormsActionEditorService receives this object.
                return this;
            }

            public void ShowControl(Control control)
            {
                Shown = control;
            }
        }

        /// <summary>
        /// The search includes nested containers, and Single throws if the name is missing or
        /// appears twice, so a renamed or duplicated control fails the test. The cast also fails if
        /// the control has a different type.
        /// </summary>
        private static T Field<T>(Control editor, string name) where T : Control
        {
            return (T)editor.Controls.Find(name, true).Single();
        }

        [Fact]
        public void PaletteHasAnItemForEachOfTheTenActions()
        {
            // Each action type gets one palette item, made from that type's
            // ActionPaletteItemAttribute through the attribute's TypeName.
            var items = Host.ActionTypes.Select(t => Host.CreateFromAttribute<ActionPaletteItemAttribute, ActionPaletteItem>(t, a => a.TypeName)).ToList();

            // Counting distinct display names proves there are ten items and that no two of them
            // share a name.
            Assert.Equal(10, items.Select(i => i.DisplayName).Distinct().Count());
            Assert.All(items, i =>
            {
                Assert.Equal("Database", i.Category);
                Assert.False(string.IsNullOrEmpty(i.Description));
                Assert.Equal(16, i.Image.Width);
            });
        }

        [Fact]
        public void EachBuilderReportsAnErrorForEachEmptySetting()
        {
            // ToDictionary throws if two action types share a Name. Activator needs each action to
            // have a parameterless constructor, and each builder is attached with an empty
            // description.
            var counts = Host.ActionTypes.ToDictionary(t => t.Name, t =>
            {
                ActionBuilder builder = Host.AttachBuilder((UpdateAction)Activator.CreateInstance(t), "");
                builder.ValidateAction();
                return builder.Errors.Count;
            });

            // Each expected number is the count of errors ValidateAction records for a default
            // instance, so adding or removing a required setting changes it.
            Assert.Equal(3, counts["AddClientUpdate"]);
            Assert.Equal(2, counts["BackupSqlDatabase"]);
            Assert.Equal(1, counts["CloseSqlConnection"]);
            Assert.Equal(1, counts["CommitSqlTransaction"]);
            Assert.Equal(2, counts["CreateSqlTransaction"]);
            Assert.Equal(2, counts["OpenSqlConnection"]);
            Assert.Equal(3, counts["RunSqlFile"]);
            Assert.Equal(2, counts["SetDbVersion"]);
            Assert.Equal(1, counts["SqlMultiUserMode"]);
            Assert.Equal(1, counts["SqlSingleUserMode"]);
        }

        [Fact]
        public void AddClientUpdateBuildCopiesDirectorXmlAndTheHighestVersionZip()
        {
            string source = Path.Combine(Sample, "ClientUpdate");
            // UpdateVersion is left unset, so with AddHighestVersion the version must come from
            // the build folder, here 2.0.0.0.
            var action = new AddClientUpdate { ClientUpdateBuildFolder = source, AddHighestVersion = true, TransactionKey = "Tx" };
            var builder = (AddClientUpdateBuilder)Host.AttachBuilder(action, "");
            Assert.Equal("Add client update.", builder.DisplayText);

            // Prepare copies the folder contents to mBuild/ClientUpdate and replaces the absolute
            // folder with its relative name.
            builder.PrepareForBuild(mContext);
            Assert.Equal("ClientUpdate", action.ClientUpdateBuildFolder);
            Assert.Equal("2.0.0.0", action.UpdateVersion);
            Assert.Equal(File.ReadAllBytes(Path.Combine(source, "2.0.0.0.zip")), File.ReadAllBytes(Path.Combine(mBuild, "ClientUpdate", "2.0.0.0.zip")));
            Assert.True(File.Exists(Path.Combine(mBuild, "ClientUpdate", "Director.Xml")));

            // Cleanup restores the absolute folder. Invalidate is needed before the check so
            // DisplayText picks up the version that Prepare filled in.
            builder.CleanupAfterBuild(mContext);
            builder.Invalidate();
            Assert.Equal(source, action.ClientUpdateBuildFolder);
            Assert.Equal("Add client update version '2.0.0.0'.", builder.DisplayText);

            // A second prepare, with a null log and the copied files already present, still
            // succeeds and rewrites the folder again.
            builder.PrepareForBuild(new BuildContext(mBuild, null));
            Assert.Equal("ClientUpdate", action.ClientUpdateBuildFolder);
        }

        [Fact]
        public void HighestVersionSkipsTestEntriesAndIsEmptyForAMissingFile()
        {
            string director = Path.Combine(mBuild, "Director.Xml");
            File.WriteAllText(director, "<AppLifeUpdate xmlns='http://www.kineticjump.com/AppLifeUpdate/DirectorSchema'><Application><Versions>"
                + "<Version number='3.0.0.0' isTest='true' /><Version number='2.5.0.0' isTest='false' /><Version number='2.0.0.0' /></Versions></Application></AppLifeUpdate>");
            var builder = (AddClientUpdateBuilder)Host.AttachBuilder(new AddClientUpdate(), "");

            Assert.Equal("2.5.0.0", builder.getHighestVersion(director));
            // A missing file yields an empty string, not an exception.
            Assert.Equal("", builder.getHighestVersion(Path.Combine(mBuild, "missing.xml")));
        }

        [Fact]
        public void FailedPrepareForBuildLeavesTheActionAsItWas()
        {
            // mBuild is empty, so the files Prepare needs are missing and it throws before
            // changing the folder setting.
            var update = new AddClientUpdate { ClientUpdateBuildFolder = mBuild, UpdateVersion = "1.0.0.0" };
            Assert.Throws<FileNotFoundException>(() => Host.AttachBuilder(update, "").PrepareForBuild(mContext));
            Assert.Equal(mBuild, update.ClientUpdateBuildFolder);

            // The same rule holds for RunSqlFile: the script path stays as it was when the copy
            // fails.
            string missing = Path.Combine(mBuild, "missing.sql");
            var script = new RunSqlFile { SqlScript = missing };
            Assert.Throws<FileNotFoundException>(() => Host.AttachBuilder(script, "").PrepareForBuild(mContext));
            Assert.Equal(missing, script.SqlScript);
        }

        [Fact]
        public void RunSqlFileBuildCopiesTheScriptUnderARandomName()
        {
            var action = new RunSqlFile { SqlScript = Schema, TransactionSharedPropertyKey = "Tx" };
            ActionBuilder builder = Host.AttachBuilder(action, "");
            Assert.Equal("Run .sql file 'Schema.sql'.", builder.DisplayText);

            // The script is copied into mBuild under a new file name, and SqlScript becomes that
            // relative name.
            builder.PrepareForBuild(mContext);
            Assert.NotEqual("Schema.sql", action.SqlScript);
            Assert.Equal(File.ReadAllText(Schema), File.ReadAllText(Path.Combine(mBuild, action.SqlScript)));

            // Cleanup swaps the absolute source path back in.
            builder.CleanupAfterBuild(mContext);
            Assert.Equal(Schema, action.SqlScript);

            // Preparing again with a null log still writes the copy.
            builder.PrepareForBuild(new BuildContext(mBuild, null));
            Assert.True(File.Exists(Path.Combine(mBuild, action.SqlScript)));
        }

        [Fact]
        public void AddClientUpdateEditorWritesEditsBackAndRevalidates()
        {
            var action = new AddClientUpdate { ClientUpdateBuildFolder = Path.Combine(Sample, "ClientUpdate"), UpdateVersion = "2.0.0.0" };
            // The builder starts with the description "old", so the later check shows the editor
            // replaced it.
            var builder = (AddClientUpdateBuilder)Host.AttachBuilder(action, "old");
            var service = new EditorService();
            builder.StartEditingAction(service);
            var editor = (AddClientUpdateEditor)service.Shown;

            // The assertions come straight after the assignments, so each Text change must be
            // written back while the assignment runs.
            Field<TextBox>(editor, "txtDbTransactionKey").Text = "Tx";
            Field<TextBox>(editor, "txtDescription").Text = "new";
            Field<TextBox>(editor, "txtUpdateVersion").Text = "2.1.0.0";

            Assert.Equal("Tx", action.TransactionKey);
            Assert.Equal("new", builder.Description);
            Assert.Empty(builder.Errors);
            Assert.Equal("Add client update version '2.1.0.0'.", builder.DisplayText);
        }

        [Fact]
        public void RunSqlFileEditorWritesEditsBackAndRevalidates()
        {
            // "missing.sql" does not exist, so the editor opens with its no-file panel shown.
            var action = new RunSqlFile { SqlScript = "missing.sql", TransactionSharedPropertyKey = "Tx" };
            ActionBuilder builder = Host.AttachBuilder(action, "");
            var service = new EditorService();
            builder.StartEditingAction(service);
            var editor = (RunSqlFileEditor)service.Shown;
            Assert.True(Field<Panel>(editor, "pnlNoFile").Visible);

            // Pointing at an existing file hides the panel and clears the errors.
            Field<TextBox>(editor, "txtSqlScriptFile").Text = Schema;

            Assert.Equal(Schema, action.SqlScript);
            Assert.False(Field<Panel>(editor, "pnlNoFile").Visible);
            Assert.Empty(builder.Errors);
            Assert.Equal("Run .sql file 'Schema.sql'.", builder.DisplayText);
        }
    }
}
