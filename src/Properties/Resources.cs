/*
 * Gives typed access to the assembly's embedded icon and bitmaps. One ResourceManager is created
 * on first use. Every property then looks up its entry by name, using the optional Culture
 * override, and casts the result to Icon or Bitmap.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace TelroVex.Properties
{
    /// <summary>
    /// Typed access to the program's images (Properties/Resources.resx; blank placeholders),
    /// in the shape Visual Studio generates.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The manager is built on first access and reused for every later lookup. Its base
                // name must match the embedded resource name, or the lookups below cannot find
                // their entries.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("TelroVex.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// A null Culture, which is the initial value, makes lookups use the current UI culture.
        /// Setting it changes the lookup for every property below.
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Each property calls GetObject on every access. The cast throws if the stored entry has
        /// another type, and a missing entry comes back as null.
        /// </summary>
        internal static Icon favicon => (Icon)ResourceManager.GetObject("favicon", resourceCulture);
        internal static Bitmap down => (Bitmap)ResourceManager.GetObject("down", resourceCulture);
        internal static Bitmap dwg_add => (Bitmap)ResourceManager.GetObject("dwg_add", resourceCulture);
        internal static Bitmap dwg_delete => (Bitmap)ResourceManager.GetObject("dwg_delete", resourceCulture);
        internal static Bitmap er_p => (Bitmap)ResourceManager.GetObject("er_p", resourceCulture);
        internal static Bitmap er_v => (Bitmap)ResourceManager.GetObject("er_v", resourceCulture);
        internal static Bitmap fav_like => (Bitmap)ResourceManager.GetObject("fav_like", resourceCulture);
        internal static Bitmap fav_unlike => (Bitmap)ResourceManager.GetObject("fav_unlike", resourceCulture);
        internal static Bitmap folder_add => (Bitmap)ResourceManager.GetObject("folder_add", resourceCulture);
        internal static Bitmap freeze3 => (Bitmap)ResourceManager.GetObject("freeze3", resourceCulture);
        internal static Bitmap UGOAdd => (Bitmap)ResourceManager.GetObject("UGOAdd", resourceCulture);
        internal static Bitmap unfreeze3 => (Bitmap)ResourceManager.GetObject("unfreeze3", resourceCulture);
        internal static Bitmap up => (Bitmap)ResourceManager.GetObject("up", resourceCulture);
        internal static Bitmap YGO_lost_img => (Bitmap)ResourceManager.GetObject("YGO_lost_img", resourceCulture);
    }
}
