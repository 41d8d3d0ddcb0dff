// Stand-in for the update engine's own assembly (not the real engine): the run-time types that the
// actions and the example host call, each doing the plain work its callers expect.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace Kjs.AppLife.Update.Engine.Core
{
    public abstract class UpdateAction
    {
        public event EventHandler<UpdateProgressChangedEventArgs> ProgressChanged;

        public abstract void Execute(UpdateContext context);

        public abstract void RollbackExecute(UpdateContext context);

        protected virtual void OnProgressChanged(UpdateProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(this, e);
        }
    }

    public class UpdateProgressChangedEventArgs : EventArgs
    {
        public UpdateProgressChangedEventArgs(int progressPercentage, string message)
        {
            ProgressPercentage = progressPercentage;
            Message = message;
        }

        public int ProgressPercentage { get; }

        public string Message { get; }
    }

    public class UpdateContext
    {
        public UpdateContext(string updatePackageDirectory, TextWriter log)
        {
            UpdatePackageDirectory = updatePackageDirectory;
            Log = log;
        }

        public string UpdatePackageDirectory { get; }

        public TextWriter Log { get; }

        /// <summary>Objects handed from one action to the next; a missing key gives null.</summary>
        public IDictionary SharedProperties { get; } = new Hashtable();

        /// <summary>Replaces each $Name$ with that shared property's value; unknown names stay as written.</summary>
        public string ExpandSharedProperties(string value)
        {
            return Regex.Replace(value, @"\$([^$]+)\$",
                m => SharedProperties.Contains(m.Groups[1].Value) ? Convert.ToString(SharedProperties[m.Groups[1].Value]) : m.Value);
        }
    }

    /// <summary>Names the designer's builder type of an action.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionBuilderAttribute : Attribute
    {
        public ActionBuilderAttribute(string typeName) { TypeName = typeName; }

        public string TypeName { get; }
    }

    /// <summary>Names the designer's palette item type of an action.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionPaletteItemAttribute : Attribute
    {
        public ActionPaletteItemAttribute(string typeName) { TypeName = typeName; }

        public string TypeName { get; }
    }
}
