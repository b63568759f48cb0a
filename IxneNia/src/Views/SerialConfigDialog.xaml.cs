using System.Windows;

namespace IxneNia.Views
{
    /// <summary>
    /// Port picker: Connect opens the selected port through SerialConfigVM and closes the dialog.
    /// </summary>
    public partial class SerialConfigDialog : Window
    {
        public SerialConfigDialog()
        {
            InitializeComponent();
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // The button's command runs right after this handler, before ShowDialog returns.
            Close();
        }
    }
}
