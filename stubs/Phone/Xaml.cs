// Stand-in for Silverlight's XAML parser: builds a view from the .xaml that the app embeds.
// Elements are made by type name and plain attributes set by property name; property elements,
// markup extensions, attached properties and attributes with no such property are passed over.
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class Xaml
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] Presentation = { "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes" };

        // The app embeds each file under its own name, as "/Page.xaml" or "/App;component/Page.xaml" names it.
        public static XElement Read(Assembly assembly, Uri uri)
        {
            using var stream = assembly.GetManifestResourceStream(uri.OriginalString.Split('/').Last())
                ?? throw new InvalidOperationException("No such page: " + uri);
            return XElement.Load(stream);
        }

        public static void Load(object component, Uri uri)
        {
            Fill(component, Read(component.GetType().Assembly, uri), (FrameworkElement)component);
        }

        private static void Fill(object element, XElement xml, FrameworkElement root)
        {
            foreach (var attribute in xml.Attributes())
            {
                if (attribute.Name == X + "Name")
                    root.names[attribute.Value] = element;
                var property = element.GetType().GetProperty(attribute.Name.LocalName);
                var type = property?.PropertyType;
                if (attribute.Name.Namespace != XNamespace.None || attribute.Value.StartsWith("{") || property?.CanWrite != true)
                    continue;
                if (type.IsEnum)
                    property.SetValue(element, Enum.Parse(type, attribute.Value));
                else if (type == typeof(string) || type.IsPrimitive)
                    property.SetValue(element, Convert.ChangeType(attribute.Value, type, CultureInfo.InvariantCulture));
            }
            foreach (var child in xml.Elements().Where(e => !e.Name.LocalName.Contains('.')))
            {
                var created = (UIElement)Activator.CreateInstance(TypeOf(child.Name));
                Fill(created, child, root);
                if (element is Panel panel)
                    panel.Children.Add(created);
                else if (element is Popup popup)
                    popup.Child = created;
                else
                    ((UserControl)element).Content = created;
            }
        }

        private static Type TypeOf(XName name)
        {
            var ns = name.NamespaceName;
            var spaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : Presentation;
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => spaces.Select(s => a.GetType(s + "." + name.LocalName)))
                .First(t => t != null);
        }
    }
}
