// The example host: does the update engine's and package designer's part for the two plug-in
// assemblies, and no more. It lists the palette, validates and builds an update project, opens an
// action's editor in a window, and runs a built update with rollback on failure.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Kjs.AppLife.Update.Engine.Core;
using Kjs.AppLife.Update.Engine.Core.Design;

namespace UpdateHost
{
    public static class Host
    {
        /// <summary>The file that a build writes into the build folder and that run reads.</summary>
        public const string BuiltActionsFile = "update.xml";

        [STAThread]
        public static int Main(string[] args)
        {
            // The first argument picks the command, and a missing one falls to the usage text.
            // Build and edit read two more arguments; run reads the build folder and then any
            // Name=Value pairs.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "palette":
                    foreach (Type type in ActionTypes)
                    {
                        // The ActionPaletteItemAttribute on each action type names a palette item
                        // type, which is created with no arguments. The last field of each line is
                        // the image's width by height.
                        var item = CreateFromAttribute<ActionPaletteItemAttribute, ActionPaletteItem>(type, a => a.TypeName);
                        Console.WriteLine("{0} | {1} | {2} | {3}x{4}", item.Category, item.DisplayName, item.Description, item.Image.Width, item.Image.Height);
                    }
                    return 0;
                case "build":
                    return Build(args[1], args[2], Console.Out);
                case "edit":
                    return Edit(args[1], int.Parse(args[2]));
                case "run":
                    // Each pair is split at its first '=' only, so Path=C:\a=b gives the key Path
                    // and the value C:\a=b. Values stay strings, and a name given twice makes
                    // ToDictionary throw.
                    var shared = args.Skip(2).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
                    return Run(args[1], shared, Console.Out);
                default:
                    Console.Error.WriteLine("usage: UpdateHost palette | build <project.xml> <build folder> | edit <project.xml> <n> | run <build folder> [Name=Value ...]");
                    return 2;
            }
        }

        /// <summary>Every action type in the actions assembly.</summary>
        public static IEnumerable<Type> ActionTypes
        {
            // Lists every type in the assembly that holds OpenSqlConnection and derives from
            // UpdateAction, abstract ones included.
            get { return typeof(DbAppUpdateActions.OpenSqlConnection).Assembly.GetTypes().Where(t => typeof(UpdateAction).IsAssignableFrom(t)); }
        }

        /// <summary>Creates the designer type that an action's attribute names.</summary>
        public static TResult CreateFromAttribute<TAttribute, TResult>(Type actionType, Func<TAttribute, string> typeName) where TAttribute : Attribute
        {
            // Single throws when the type lacks the attribute. Because inherit is false, an
            // attribute on a base class does not count. Type.GetType with true throws for a name
            // it cannot resolve, and types outside this assembly and the core library need an
            // assembly-qualified name.
            var attribute = (TAttribute)actionType.GetCustomAttributes(typeof(TAttribute), false).Single();
            return (TResult)Activator.CreateInstance(Type.GetType(typeName(attribute), true));
        }

        /// <summary>Creates an action's builder and attaches the action to it as an existing one.</summary>
        public static ActionBuilder AttachBuilder(UpdateAction action, string description)
        {
            var builder = CreateFromAttribute<ActionBuilderAttribute, ActionBuilder>(action.GetType(), a => a.TypeName);
            builder.InitializeExisting(action);
            builder.Description = description;
            return builder;
        }

        /// <summary>Reads a project: each action's type, description and property values by name.</summary>
        public static List<ActionBuilder> Load(string projectFile)
        {
            return XDocument.Load(projectFile).Root.Elements("Action").Select(e =>
            {
                // The Type attribute must resolve through Type.GetType. Save writes it as the full
                // name plus the assembly name, so a saved project loads again.
                var action = (UpdateAction)Activator.CreateInstance(Type.GetType((string)e.Attribute("Type"), true));
                foreach (var p in e.Elements("Property"))
                {
                    // Each property is found by its public name and its text is converted with
                    // Convert.ChangeType under the current culture, matching Save. An unknown name
                    // gives a null property, and SetValue then throws.
                    var property = action.GetType().GetProperty((string)p.Attribute("Name"));
                    property.SetValue(action, Convert.ChangeType(p.Value, property.PropertyType));
                }
                return AttachBuilder(action, (string)e.Attribute("Description"));
            }).ToList();
        }

        public static void Save(IEnumerable<ActionBuilder> builders, string file)
        {
            // Every public writable property is written with Convert.ToString. A null value
            // becomes an empty string, so a null string property loads back as empty, just as a
            // null Description does.
            new XElement("UpdateProject", builders.Select(b => new XElement("Action",
                new XAttribute("Type", b.Action.GetType().FullName + ", " + b.Action.GetType().Assembly.GetName().Name),
                new XAttribute("Description", b.Description ?? ""),
                b.Action.GetType().GetProperties().Where(p => p.CanWrite)
                    .Select(p => new XElement("Property", new XAttribute("Name", p.Name), Convert.ToString(p.GetValue(b.Action))))))).Save(file);
        }

        /// <summary>Validates each action, then prepares each for the build, writes them, and cleans up.</summary>
        public static int Build(string projectFile, string buildFolder, TextWriter log)
        {
            // Both paths are made absolute before the working folder changes, so relative
            // arguments keep meaning relative to the caller's folder. After the change, relative
            // paths used during the build resolve against the project's folder.
            buildFolder = Path.GetFullPath(buildFolder);
            projectFile = Path.GetFullPath(projectFile);
            Environment.CurrentDirectory = Path.GetDirectoryName(projectFile);
            var builders = Load(projectFile);
            bool valid = true;
            foreach (var builder in builders)
            {
                // Every builder is validated and logged even after one fails, so a single run
                // reports all errors. ValidateAction clears the earlier errors first.
                builder.ValidateAction();
                log.WriteLine(builder.DisplayText ?? builder.Action.GetType().Name);
                foreach (string error in builder.Errors)
                    log.WriteLine("  error: " + error);
                valid &= builder.Errors.Count == 0;
            }
            if (!valid)
                return 1;
            Directory.CreateDirectory(buildFolder);
            var context = new BuildContext(buildFolder, new BuildLog(log));
            foreach (var builder in builders)
                builder.PrepareForBuild(context);
            // The file is saved after every PrepareForBuild, so values a builder sets on its
            // action while preparing are included. It is saved before any CleanupAfterBuild, so
            // cleanup runs only once the file exists.
            Save(builders, Path.Combine(buildFolder, BuiltActionsFile));
            foreach (var builder in builders)
                builder.CleanupAfterBuild(context);
            return 0;
        }

        /// <summary>Opens the nth action's editor in a window; when it closes, the project is saved.</summary>
        public static int Edit(string projectFile, int n)
        {
            projectFile = Path.GetFullPath(projectFile);
            Environment.CurrentDirectory = Path.GetDirectoryName(projectFile);
            var builders = Load(projectFile);
            // n counts from 1. Save runs when StartEditingAction returns, and ShowControl's modal
            // window holds that return back while it is open.
            builders[n - 1].StartEditingAction(new EditorService());
            Save(builders, projectFile);
            return 0;
        }

        /// <summary>Executes the built actions in order; when one fails, rolls back those that completed, newest first.</summary>
        public static int Run(string buildFolder, IDictionary sharedProperties, TextWriter log)
        {
            var context = new UpdateContext(Path.GetFullPath(buildFolder), log);
            foreach (DictionaryEntry entry in sharedProperties)
                context.SharedProperties.Add(entry.Key, entry.Value);
            // Only actions whose Execute returned are pushed, so the failing action's own
            // RollbackExecute is not called. If A and B finish and C throws, B is rolled back
            // first, then A.
            var completed = new Stack<UpdateAction>();
            foreach (var builder in Load(Path.Combine(buildFolder, BuiltActionsFile)))
            {
                var action = builder.Action;
                action.ProgressChanged += (s, e) => log.WriteLine("[{0}%] {1}", e.ProgressPercentage, e.Message);
                try
                {
                    action.Execute(context);
                    completed.Push(action);
                }
                catch (Exception ex)
                {
                    log.WriteLine("Update failed: " + ex.Message);
                    while (completed.Count > 0)
                        completed.Pop().RollbackExecute(context);
                    return 1;
                }
            }
            return 0;
        }

        private class EditorService : IServiceProvider, IWindowsFormsActionEditorService
        {
            public object GetService(Type serviceType)
            {
                // Any other service type gives null.
                return serviceType == typeof(IWindowsFormsActionEditorService) ? this : null;
            }

            public void ShowControl(Control control)
            {
                // The client area is the control's size plus 30 pixels of height for the button.
                // Disposing the form also disposes its child controls, including the passed
                // control.
                using (var form = new Form { Text = "Edit action", ClientSize = control.Size + new System.Drawing.Size(0, 30) })
                {
                    var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                    // The fill control is added before the button so the bottom-docked button is
                    // laid out first, and the control fills only the space that is left.
                    control.Dock = DockStyle.Fill;
                    form.Controls.Add(control);
                    form.Controls.Add(close);
                    // Clicking the button closes the dialog through its DialogResult, and as
                    // CancelButton it also closes it on Esc.
                    form.CancelButton = close;
                    form.ShowDialog();
                }
            }
        }
    }
}
