// Stand-in for FirstFloor.ModernUI (not served): maps the XAML namespace the program's files use
// (xmlns:mui="http://firstfloorsoftware.com/ModernUI") to the CLR namespaces of the stand-in types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]
[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Presentation")]
