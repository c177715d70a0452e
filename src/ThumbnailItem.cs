/*
 * Holds a name and a WPF Image thumbnail, the name through a property and the image through a get
 * and set method pair.
 */
using System.Windows.Controls;

namespace Fokonyv
{
    public sealed class ThumbnailItem
    {

        private string name;
        private Image thumbnail;

        public ThumbnailItem()
        {

        }

        public string Name
        {
            get { return name; }
            set { (name) = (value); }
        }

        public Image GetThumbnail()
        {
            return thumbnail;
        }

        public void SetThumbnail(Image b)
        {
            (thumbnail) = (b);
        }
    }
}
