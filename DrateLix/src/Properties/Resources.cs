/*
 * Loads the program's PNG images from the assembly's embedded resources by name.
 */
using System.Drawing;

namespace DrateLix.Properties
{
    /// <summary>
    /// The program's images, embedded as DrateLix.Images.&lt;name&gt;.png. They are blank
    /// placeholders until the product's art is added.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each property access opens the resource and builds a new Bitmap. A name that is not
        /// embedded gives a null stream, which the Bitmap constructor rejects by throwing.
        /// </summary>
        private static Bitmap Image(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("DrateLix.Images." + name + ".png"))
                return new Bitmap(stream);
        }

        /// <summary>
        /// nameof ties each resource name to its property name: connect_16x16 loads
        /// "DrateLix.Images.connect_16x16.png".
        /// </summary>
        internal static Bitmap connect_16x16 => Image(nameof(connect_16x16));
        internal static Bitmap demo_connection_16x16 => Image(nameof(demo_connection_16x16));
        internal static Bitmap device_16x161 => Image(nameof(device_16x161));
        internal static Bitmap disconnect_16x16 => Image(nameof(disconnect_16x16));
        internal static Bitmap dratelix_logo => Image(nameof(dratelix_logo));
        internal static Bitmap exit_16x16 => Image(nameof(exit_16x16));
    }
}
