using IxneNia.Utilities;
using IxneNia.ViewModels;
using System.Windows;

namespace IxneNia.Views
{
    /// <summary>
    /// Board configuration, held by ConfigVM. On load it offers to read the attached board's
    /// config; ConfigVM closes the window after a write.
    /// </summary>
    public partial class ConfigDialog : Window, IClosable
    {
        public ConfigDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((ConfigVM)DataContext).AskUserToReadConfig();
        }
    }
}
