// Stand-in for the package designer's part of the engine assembly (not the real designer): the
// design-time types that the builders, palette items and the example host call.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Kjs.AppLife.Update.Engine.Core.Design
{
    public abstract class ActionBuilder
    {
        public UpdateAction Action { get; private set; }

        public string Description { get; set; }

        public string DisplayText { get; protected set; }

        public ValidationErrorCollection Errors { get; } = new ValidationErrorCollection();

        public event EventHandler ActionChanged;

        /// <summary>Attaches an action that already exists in a project.</summary>
        public void InitializeExisting(UpdateAction action)
        {
            Action = action;
            InitializeExistingAction();
        }

        public void ValidateAction()
        {
            Errors.Clear();
            ValidateActionCore(Errors);
        }

        protected abstract void ValidateActionCore(ValidationErrorCollection errors);

        public virtual void PrepareForBuild(BuildContext context) { }

        public virtual void CleanupAfterBuild(BuildContext context) { }

        protected virtual void InitializeNewAction() { }

        protected virtual void InitializeExistingAction() { }

        public virtual void StartEditingAction(IServiceProvider provider) { }

        protected virtual void OnActionChanged(EventArgs e)
        {
            ActionChanged?.Invoke(this, e);
        }
    }

    public abstract class ActionPaletteItem
    {
        public abstract string Category { get; }

        public abstract string DisplayName { get; }

        public abstract string Description { get; }

        public abstract Image Image { get; }
    }

    public class ValidationErrorCollection : Collection<string>
    {
        public void AddError(string message)
        {
            Add(message);
        }
    }

    public class BuildContext
    {
        public BuildContext(string buildDirectory, BuildLog log)
        {
            BuildDirectory = buildDirectory;
            Log = log;
        }

        public string BuildDirectory { get; }

        public BuildLog Log { get; }
    }

    /// <summary>The build's log: lines written with the current indentation.</summary>
    public class BuildLog
    {
        private readonly TextWriter mWriter;
        private int mIndent;

        public BuildLog(TextWriter writer) { mWriter = writer; }

        public void Indent() { mIndent++; }

        public void Unindent() { mIndent--; }

        public void WriteLine(string text)
        {
            mWriter.WriteLine(new string(' ', 2 * mIndent) + text);
        }
    }

    /// <summary>Given by the designer to a builder's StartEditingAction: shows an action's editor.</summary>
    public interface IWindowsFormsActionEditorService
    {
        void ShowControl(Control control);
    }
}
