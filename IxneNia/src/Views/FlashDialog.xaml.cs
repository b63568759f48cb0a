using System.Windows;

namespace IxneNia.Views
{
    /// <summary>
    /// Firmware flashing: port and board choice, held by FlashDialogVM.
    /// </summary>
    public partial class FlashDialog : Window
    {
        public FlashDialog()
        {
            InitializeComponent();
        }
    }
}
