using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace WelriLix.Properties
{
    /// <summary>
    /// 强类型资源类
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("WelriLix.Properties.Resources", typeof(Resources).Assembly);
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

        internal static System.Drawing.Icon busy
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("busy", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap busyStatus
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("busyStatus", resourceCulture);
            }
        }

        internal static System.Drawing.Icon disturb
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("disturb", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap disturbStatus
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("disturbStatus", resourceCulture);
            }
        }

        internal static System.Drawing.Icon leaveing
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("leaveing", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap leaveingStatus
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("leaveingStatus", resourceCulture);
            }
        }

        internal static System.Drawing.Icon offline
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("offline", resourceCulture);
            }
        }

        internal static System.Drawing.Icon online
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("online", resourceCulture);
            }
        }

        internal static System.Drawing.Icon shadeImg
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("shadeImg", resourceCulture);
            }
        }
    }
}
