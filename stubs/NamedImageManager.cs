// Stand-in for the CAD host's named image set (Bentley.CifNET.ResourceManager). The host's icons
// are missing art: an image asked for by name is a blank placeholder of the size asked for, tagged
// with that name; a request without a name finds nothing.
namespace Bentley.CifNET.ResourceManager
{
    using System.Drawing;

    public sealed class NamedImageManager
    {
        public static NamedImageManager Instance { get; } = new NamedImageManager();

        public Image GetImageBySize(string name, Size size)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return new Bitmap(size.Width, size.Height) { Tag = name };
        }
    }
}
