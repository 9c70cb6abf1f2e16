// Stand-in for Telerik UI for WPF: the input and layout controls, each the WPF control it is
// nearest to, plus the view-model base class.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
  public class Label : System.Windows.Controls.Label { }

  public class RadButton : Button { }

  public class RadToggleSwitchButton : ToggleButton
  {
    public static readonly DependencyProperty OnContentProperty = DependencyProperty.Register(nameof(OnContent), typeof(object), typeof(RadToggleSwitchButton));
    public static readonly DependencyProperty OffContentProperty = DependencyProperty.Register(nameof(OffContent), typeof(object), typeof(RadToggleSwitchButton));
    public static readonly DependencyProperty OnContentTemplateProperty = DependencyProperty.Register(nameof(OnContentTemplate), typeof(DataTemplate), typeof(RadToggleSwitchButton));
    public static readonly DependencyProperty OffContentTemplateProperty = DependencyProperty.Register(nameof(OffContentTemplate), typeof(DataTemplate), typeof(RadToggleSwitchButton));
    public static readonly DependencyProperty OnContentStringFormatProperty = DependencyProperty.Register(nameof(OnContentStringFormat), typeof(string), typeof(RadToggleSwitchButton));
    public static readonly DependencyProperty OffContentStringFormatProperty = DependencyProperty.Register(nameof(OffContentStringFormat), typeof(string), typeof(RadToggleSwitchButton));
    public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register(nameof(IconMargin), typeof(Thickness), typeof(RadToggleSwitchButton));

    public object OnContent { get => GetValue(OnContentProperty); set => SetValue(OnContentProperty, value); }
    public object OffContent { get => GetValue(OffContentProperty); set => SetValue(OffContentProperty, value); }
    public DataTemplate OnContentTemplate { get => (DataTemplate)GetValue(OnContentTemplateProperty); set => SetValue(OnContentTemplateProperty, value); }
    public DataTemplate OffContentTemplate { get => (DataTemplate)GetValue(OffContentTemplateProperty); set => SetValue(OffContentTemplateProperty, value); }
    public string OnContentStringFormat { get => (string)GetValue(OnContentStringFormatProperty); set => SetValue(OnContentStringFormatProperty, value); }
    public string OffContentStringFormat { get => (string)GetValue(OffContentStringFormatProperty); set => SetValue(OffContentStringFormatProperty, value); }
    public Thickness IconMargin { get => (Thickness)GetValue(IconMarginProperty); set => SetValue(IconMarginProperty, value); }
  }

  public class RadWatermarkTextBox : TextBox
  {
    /// <summary>
    /// The watermark is stored but never shown. Telerik shows it while the text is empty.
    /// </summary>
    public object WatermarkContent { get; set; }
    public ControlTemplate WatermarkTemplate { get; set; }
  }

  public class RadComboBox : ComboBox { }

  public class RadComboBoxItem : ComboBoxItem { }

  public class RadListBox : ListBox { }

  public class RadSlider : Slider { }

  /// <summary>
  /// This picks a date only, with no time of day, unlike Telerik's picker, which also picks the
  /// time.
  /// </summary>
  public class RadDateTimePicker : DatePicker
  {
    public event SelectionChangedEventHandler SelectionChanged;

    protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
    {
      base.OnSelectedDateChanged(e);
      SelectionChanged?.Invoke(this, e);
    }
  }

  // Shows its glyph (a character, or a string of them) as text.
  public class RadGlyph : TextBlock
  {
    public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
      nameof(Glyph), typeof(object), typeof(RadGlyph),
      new PropertyMetadata(null, (d, e) => ((TextBlock)d).Text = Convert.ToString(e.NewValue)));

    public object Glyph { get => GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
  }

  public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);

  public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
  {
    internal RadSelectionChangedEventArgs(SelectionChangedEventArgs e) : base(e.RoutedEvent, e.RemovedItems, e.AddedItems) { }
  }

  public class RadTabControl : TabControl
  {
    public new event RadSelectionChangedEventHandler SelectionChanged;

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      base.OnSelectionChanged(e);
      SelectionChanged?.Invoke(this, new RadSelectionChangedEventArgs(e));
    }
  }

  public class RadTabItem : TabItem
  {
    public TextAlignment HeaderTextAlignment { get; set; }
    public double HeaderFontSize { get; set; } = 12d;
  }

  public class ViewModelBase : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName) =>
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
  }
}
