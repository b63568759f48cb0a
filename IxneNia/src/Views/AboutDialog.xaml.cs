using System.Windows;

namespace IxneNia.Views
{
    /// <summary>
    /// Description, version, contact and the open source projects the program uses.
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
