// Stand-in for Telerik UI for WPF: the cartesian chart, its axes, series, data points and
// palette, the tree map, and RadSolidColorBrush. The chart and the tree map are renderers; here
// they hold what the app gives them and draw nothing.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.TreeMap;

namespace Telerik.Charting
{
  public enum AxisSmartLabelsMode { TryMaximumLabels }

  public enum ChartSeriesCombineMode { None }

  public class CategoricalDataPoint
  {
    public object Category { get; set; }
    public double Value { get; set; }
  }

  public class RangeDataPoint
  {
    public object Category { get; set; }
    public double High { get; set; }
    public double Low { get; set; }
  }
}

namespace Telerik.Windows.Controls.ChartView
{
  /// <summary>
  /// The properties of these axes and series, of the chart and of the tree map are plain properties
  /// here, except LineSeries.Stroke. In Telerik they are dependency properties, so here a WPF
  /// Binding cannot target them and a style cannot set them.
  /// </summary>
  public abstract class CartesianAxis : FrameworkElement
  {
    public string LabelFormat { get; set; }
    public Style LabelStyle { get; set; }
    public Telerik.Charting.AxisSmartLabelsMode SmartLabelsMode { get; set; }
    public object Title { get; set; }
  }

  public class LinearAxis : CartesianAxis
  {
    public double Minimum { get; set; }
    public double Maximum { get; set; }
  }

  public class CategoricalAxis : CartesianAxis { }

  public class DateTimeContinuousAxis : CartesianAxis { }

  public abstract class DataPointBinding { }

  public class PropertyNameDataPointBinding : DataPointBinding
  {
    public string PropertyName { get; set; }
  }

  public class GenericDataPointBinding<TElement, TResult> : DataPointBinding
  {
    public Func<TElement, TResult> ValueSelector { get; set; }
  }

  public abstract class CartesianSeries : FrameworkElement { }

  public abstract class CategoricalSeries : CartesianSeries
  {
    public DataPointBinding CategoryBinding { get; set; }
    public DataPointBinding ValueBinding { get; set; }
    public IEnumerable ItemsSource { get; set; }
  }

  public class LineSeries : CategoricalSeries
  {
    public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(LineSeries));

    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public Collection<Telerik.Charting.CategoricalDataPoint> DataPoints { get; } = new Collection<Telerik.Charting.CategoricalDataPoint>();
  }

  public class BarSeries : CategoricalSeries
  {
    public Telerik.Charting.ChartSeriesCombineMode CombineMode { get; set; }
    public Collection<DataTemplate> PointTemplates { get; } = new Collection<DataTemplate>();
  }

  public class RangeSeries : CartesianSeries
  {
    public Brush Fill { get; set; }
    public Brush Stroke { get; set; }
    public double StrokeThickness { get; set; } = 1;
    public double PointOpacity { get; set; } = 1;
    public Collection<Telerik.Charting.RangeDataPoint> DataPoints { get; } = new Collection<Telerik.Charting.RangeDataPoint>();
  }

  public class ColorPaletteItem
  {
    public Brush Fill { get; set; }
    public Brush Stroke { get; set; }
  }

  public class ColorPalette : Collection<ColorPaletteItem> { }

  public class ChartTooltip
  {
    public Brush Background { get; set; }
    public Brush BorderBrush { get; set; }
  }
}

namespace Telerik.Windows.Controls.TreeMap
{
  public class TypeDefinition
  {
    public string TargetTypeName { get; set; }
    public string ValuePath { get; set; }
    public string LabelPath { get; set; }
  }

  public class SelectionChangedRoutedEventArgs : RoutedEventArgs
  {
    internal SelectionChangedRoutedEventArgs() { }
  }
}

namespace Telerik.Windows.Controls
{
  [ContentProperty(nameof(Series))]
  public class RadCartesianChart : Control
  {
    public CartesianAxis HorizontalAxis { get; set; }
    public CartesianAxis VerticalAxis { get; set; }
    public Collection<CartesianSeries> Series { get; } = new Collection<CartesianSeries>();
    public ColorPalette Palette { get; set; }
    public Collection<ChartTooltip> Behaviors { get; } = new Collection<ChartTooltip>();
  }

  public class RadTreeMap : Control
  {
    private object _selectedItem;

    public event EventHandler<SelectionChangedRoutedEventArgs> SelectionChanged;

    public IEnumerable ItemsSource { get; set; }
    public bool IsSelectionEnabled { get; set; }
    public Collection<TypeDefinition> TypeDefinitions { get; } = new Collection<TypeDefinition>();

    public object SelectedItem
    {
      get => _selectedItem;
      set
      {
        // Since nothing is drawn to click, only code changes the selection here. Setting a
        // different item raises SelectionChanged, while setting the same one again raises nothing.
        if (Equals(_selectedItem, value)) return;
        _selectedItem = value;
        SelectionChanged?.Invoke(this, new SelectionChangedRoutedEventArgs());
      }
    }
  }

  // Used as a resource where a Brush is expected: the XAML element yields a SolidColorBrush.
  public class RadSolidColorBrush : MarkupExtension
  {
    public Color Color { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      var brush = new SolidColorBrush(Color);
      brush.Freeze();
      return brush;
    }
  }
}
