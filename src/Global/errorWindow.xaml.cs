/*
 * Shows an error message in a centered dialog with OK and Copy buttons. Callers set theMessage
 * before the window is activated, and the Activated handler copies it into the text box.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Caldelix.Global
{
    /// <summary>
    /// Interaction logic for errorWindow.xaml
    /// </summary>
    public partial class errorWindow : Telerik.Windows.Controls.RadWindow
    {
        public string theMessage = "";

        public errorWindow()
        {
            InitializeComponent();
                  
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        //-------------------------------------------------
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //-------------------------------------------------
        private void window_Activated(object sender, EventArgs e)
        {
            // This runs on every activation, so the box is rewritten from theMessage each time the
            // window regains focus.
            textErrorMessage.Text = theMessage;
        }

        //-------------------------------------------------
        private void buttonCopy_Click(object sender, RoutedEventArgs e)
        {
            // Selecting everything first makes Copy put the whole message on the clipboard, not
            // just the user's selection.
            textErrorMessage.SelectAll();
            textErrorMessage.Copy();
        }
    }
}
