/*
 * Edits two risk settings held in global.g_userSetting: a preferred-return value in a text box and
 * a drawdown value on a slider. The constructor loads both from the shared settings; any change
 * sets the dirty flag, which also enables Save. Saving writes both through global.appDB and, only
 * on success, copies them into g_userSetting and closes the window; a close with pending edits is
 * cancelled and a Telerik confirm dialog offers to save first, closing from its callback.
 */
using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for WindowSettingRiskOption.xaml
    /// </summary>
    public partial class WindowSettingRiskOption
    {
        private bool isDataChanged
        {
            get
            {
                return _isDataChanged;
            }
            set
            {
                if (value == true)
                    btnSave.IsEnabled = true;
                else
                    btnSave.IsEnabled = false;

                _isDataChanged = value;
            }
        }

        private bool _isDataChanged = false;

        public WindowSettingRiskOption()
        {
            InitializeComponent();

            txtPreferredReturn.Text = global.g_userSetting.dblPreferredReturnPct.ToString();
            // The drawdown is stored as a fraction and shown as a percentage, so 0.25 puts the
            // slider at 25; the preferred return is shown unscaled.
            theSlider.Value = global.g_userSetting.dblDrawnDownPct * 100;

            // Reset after loading, since the assignments above may raise the change handlers that
            // set the flag.
            isDataChanged = false;
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed save, already shown by the error window, keeps the window open with
                // the edits.
                if (!saveRiskOptionData()) return;

                isDataChanged = false;
                this.Close();
            }
            catch (Exception error) { global.logError("btnSave_Click", error); }
        }
        private bool saveRiskOptionData()
        {
            try
            {
                // Reverses the scaling from the constructor: a slider value of 25 saves 0.25.
                double dblDrawnDownPct = theSlider.Value / 100;

                // Text that anyToDouble cannot convert saves as 0, with no alert.
                double dblPreferredReturnPct = 0;
                if (global.anyToDouble(txtPreferredReturn.Text) is not null)
                    dblPreferredReturnPct = global.anyToDouble(txtPreferredReturn.Text) ?? 0;

                if (global.appDB.saveSettingRiskMetricBlend(dblDrawnDownPct, dblPreferredReturnPct))
                {
                    // The shared settings change only after the database accepts the values, so
                    // the two stay in step.
                    global.g_userSetting.dblDrawnDownPct = dblDrawnDownPct;
                    global.g_userSetting.dblPreferredReturnPct = dblPreferredReturnPct;
                    return true;
                }
            }
            catch (Exception error) { global.logError("saveRiskOptionData", error); }
            return false;
        }
        private void txtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            isDataChanged = true;
        }
        private void theSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            isDataChanged = true;
        }
        private void window_previewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            if (isDataChanged)
            {
                // Stops this close; the dialog callback closes the window once it has been
                // answered.
                e.Cancel = true;

                Telerik.Windows.Controls.DialogParameters parms = new Telerik.Windows.Controls.DialogParameters();

                parms.Content = "The risk settings have changed.\n\rDo you want to save these changes?";
                parms.DefaultFocusedButton = Telerik.Windows.Controls.ResponseButton.Save;
                parms.Closed += OnWarningDialogWindowClosed;
                Telerik.Windows.Controls.RadWindow.Confirm(parms);
            }
        }
        /// <summary>
        /// Clearing the flag before Close stops preview-close from prompting again. A failed save
        /// keeps the window open with the edits.
        /// </summary>
        private void OnWarningDialogWindowClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                if (!saveRiskOptionData()) return;
            }

            isDataChanged = false;
            this.Close();
        }
    }
}
