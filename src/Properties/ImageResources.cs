using System.CodeDom.Compiler;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace QuadaBex.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), CompilerGenerated, DebuggerNonUserCode]
    internal class ImageResources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ImageResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("QuadaBex.Properties.ImageResources", typeof(ImageResources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Icon Company
        {
            get
            {
                object obj = ResourceManager.GetObject(@"Company", resourceCulture);
                return ((Icon)(obj));
            }
        }

        internal static Bitmap Error
        {
            get
            {
                object obj = ResourceManager.GetObject(@"Error", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        internal static Bitmap Good
        {
            get
            {
                object obj = ResourceManager.GetObject(@"Good", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
    }
}
