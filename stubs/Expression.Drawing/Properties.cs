// Stand-in for Blend's Microsoft.Expression.Drawing: its XAML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/drawing", "ed")]
