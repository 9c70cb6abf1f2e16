// Stand-in for Telerik UI for WPF: the XAML namespace mapping, and the namespaces that the app
// names only in using directives (a namespace exists only while it holds a type).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ChartView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.TreeMap")]

namespace Telerik.Windows.Controls.Carousel { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Data { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Charting { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.ScheduleView { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Data { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Diagrams.Core { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Documents.Core { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Documents.Spreadsheet.Model { internal static class NamespaceMarker { } }
