namespace DbAppUpdateActions.Designer.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DbAppUpdateActions.Designer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ActionCategory
        {
            get { return ResourceManager.GetString("ActionCategory", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Database
        {
            get
            {
                object obj = ResourceManager.GetObject("Database", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseBackup
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseBackup", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseClientPackage
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseClientPackage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseClose
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseClose", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseMultiUser
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseMultiUser", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseRunSql
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseRunSql", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseSingleUser
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseSingleUser", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseTransaction
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseTransaction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseTransactionCommit
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseTransactionCommit", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseVersion
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseVersion", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap stop_16
        {
            get
            {
                object obj = ResourceManager.GetObject("stop_16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
