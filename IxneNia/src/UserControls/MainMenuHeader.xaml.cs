/*
 * Code-behind for a header control bound to itself, showing HeaderText and ImageUri, which default
 * to a fallback image and fixed text.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxneNia.UserControls
{
    public partial class MainMenuHeader : UserControl
    {
        public string HeaderText { get; set; }
        public string ImageUri { get; set; }

        public MainMenuHeader()
        {
            InitializeComponent();
            DataContext = this;
            ImageUri = "pack://application:,,,/IxneNia;component/Images/fallback_image.png";
            HeaderText = "Menu Header";
        }
    }
}
