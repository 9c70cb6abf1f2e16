/*
 * WPF user control whose only code builds the visual content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for UserControlWebLookup.xaml
    /// </summary>
    public partial class UserControlWebLookup : UserControl
    {
        public UserControlWebLookup()
        {
            // Loads the markup so the control's named elements exist before anything uses them.
            InitializeComponent();
        }
    }
}
