using System.Drawing;

namespace DeviceMan.Management.Properties
{
    /// <summary>
    /// The images the windows show. Each one is a blank image of the size it is shown at, drawn
    /// in code.
    /// </summary>
    internal static class Resources
    {
        /// <summary>Loading banner (English), shown in a 199x60 picture box.</summary>
        internal static Bitmap MainLoading2 { get { return Blank(199, 60); } }
        /// <summary>Loading banner (Chinese).</summary>
        internal static Bitmap MainLoadingCN2 { get { return Blank(199, 60); } }
        /// <summary>Icon of the Delete button.</summary>
        internal static Bitmap cross { get { return Blank(16, 16); } }
        /// <summary>Icon of the Browse button.</summary>
        internal static Bitmap checkmark2 { get { return Blank(16, 16); } }

        private static Bitmap Blank(int width, int height)
        {
            Bitmap b = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.Transparent);
            return b;
        }
    }
}
