/*
 * Exposes two PNG images embedded in the assembly. Each one is loaded by its manifest resource
 * name whenever its property is read.
 */
using System.Drawing;

namespace SoundControl.Properties
{
    /// <summary>
    /// 嵌入程序集的图片资源
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// 通知窗口的背景皮肤
        /// </summary>
        internal static Bitmap bk2
        {
            get { return Load("bk2"); }
        }

        /// <summary>
        /// 通知窗口的关闭按钮
        /// </summary>
        internal static Bitmap close
        {
            get { return Load("close"); }
        }

        private static Bitmap Load(string name)
        {
            // Each read creates a new Bitmap; the resource name is SoundControl.Resources, then
            // the key, then .png.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("SoundControl.Resources." + name + ".png"));
        }
    }
}
