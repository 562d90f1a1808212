/*
 * Supplies 16 by 16 explorer icons by key from the named image manager, and substitutes the
 * "Warning" image when a key has no image at that size.
 */
namespace milavan.BIMDesign.UI
{
    using System.Drawing;
    using Bentley.CifNET.ResourceManager;
    using KSJ.SDK.UI.Explorer;

    public class NavImageProvider : IImageProvider
    {
        Image IImageProvider.GetImageFromKey(string imageKey)
        {
            Size size = new Size(16, 16);
            Image image = NamedImageManager.Instance.GetImageBySize(imageKey, size);
            if (image == null)
            {
                image = NamedImageManager.Instance.GetImageBySize("Warning", size);
            }

            return image;
        }
    }
}
