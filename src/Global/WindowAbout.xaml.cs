/*
 * Shows an about dialog that displays the running assembly's version and closes when its close
 * button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Reflection;

namespace Caldelix.Global
{
    public partial class WindowAbout : RadWindow
    {
        public WindowAbout()
        {
            InitializeComponent();

            lblVersion.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            lblVersion.Content = "Version " + lblVersion.Content;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
