/*
 * Code-behind for a header control bound to its own Header property, which defaults to fixed text.
 */
using System.Windows.Controls;

namespace IxneNia.UserControls
{
    public partial class PeltevanHeader : UserControl
    {
        public string Header { get; set; }
        public PeltevanHeader()
        {
            InitializeComponent();
            DataContext = this;
            Header = "TODO";
        }
    }
}
