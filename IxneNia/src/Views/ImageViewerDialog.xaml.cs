using System.Windows;
using System.Windows.Media.Imaging;

namespace IxneNia.Views
{
    /// <summary>
    /// Shows an image at the given width, with a text under it.
    /// </summary>
    public partial class ImageViewerDialog : Window
    {
        public ImageViewerDialog(string imageUri, string text, int width)
        {
            InitializeComponent();
            image.Source = new BitmapImage(new Uri(imageUri));
            image.Width = width;
            caption.Text = text;
            caption.Width = width;
        }
    }
}
