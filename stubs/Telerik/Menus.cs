// Stand-in for Telerik UI for WPF: the menu (RadMenu raising ItemClick for a clicked leaf item)
// and the navigation view (a list of items beside a content area).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Telerik.Windows
{
  public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);

  public class RadRoutedEventArgs : RoutedEventArgs
  {
    internal RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
  }
}

namespace Telerik.Windows.Controls
{
  public class RadMenu : Menu
  {
    // Only gives the event arguments their RoutedEvent; ItemClick itself is a plain event, so
    // Source stays the clicked item.
    private static readonly RoutedEvent itemClickEvent = EventManager.RegisterRoutedEvent(
      "ItemClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenu));

    public event RadRoutedEventHandler ItemClick;

    public RadMenu()
    {
      // MenuItem.Click is raised only by items without children.
      AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((s, e) =>
      {
        if (e.OriginalSource is RadMenuItem item)
          ItemClick?.Invoke(this, new RadRoutedEventArgs(itemClickEvent, item));
      }));
    }
  }

  public class RadMenuItem : MenuItem { }

  public class RadNavigationView : ListBox
  {
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
      nameof(Content), typeof(object), typeof(RadNavigationView));

    public object Content
    {
      get => GetValue(ContentProperty);
      set => SetValue(ContentProperty, value);
    }

    static RadNavigationView()
    {
      // SelectionChanged of a selector inside Content bubbles up to here; it is not this
      // view's selection, so it stops before the view's own handlers.
      EventManager.RegisterClassHandler(typeof(RadNavigationView), Selector.SelectionChangedEvent,
        new SelectionChangedEventHandler((s, e) => { if (e.OriginalSource != s) e.Handled = true; }));
    }

    public RadNavigationView()
    {
      // the items down the left side, Content in the rest
      var items = new FrameworkElementFactory(typeof(ScrollViewer));
      items.SetValue(DockPanel.DockProperty, Dock.Left);
      items.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
      items.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
      var content = new FrameworkElementFactory(typeof(ContentPresenter));
      content.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Content)) { RelativeSource = RelativeSource.TemplatedParent });
      var root = new FrameworkElementFactory(typeof(DockPanel));
      root.AppendChild(items);
      root.AppendChild(content);
      Template = new ControlTemplate(typeof(RadNavigationView)) { VisualTree = root };
    }
  }

  public class RadNavigationViewItem : ListBoxItem { }
}
