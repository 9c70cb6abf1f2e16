/*
 * Import dialog that exposes its status label publicly, records a Cancel click in a read-only
 * flag, and closes only when Done is clicked.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for WindowImport.xaml
    /// </summary>
    public partial class WindowImport : RadWindow
    {
        public Label theStatusLabel;
        public bool isButtonClicked { get { return _isButtonClicked; } }
        private bool _isButtonClicked = false;
        public WindowImport()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates lblStatus.
            theStatusLabel = lblStatus;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the window open; the flag never resets.
            _isButtonClicked = true;
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
