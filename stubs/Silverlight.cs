// Stand-in for the phone's Silverlight (System.Windows, Microsoft.Phone) and its settings store:
// only what the game page uses, plus a frame that navigates to a page and lays it out as the phone does.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
        }

        /// <summary>Builds a component from its embedded XAML, e.g. "/Chapayev;component/GamePage.xaml".</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Build(ReadXaml(Assembly.Load(parts[0]), parts[1]), component, (FrameworkElement)component);
        }

        internal static XElement ReadXaml(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path))
                return XElement.Load(stream);
        }

        // Elements of a clr-namespace are created and their attributes set as properties; x:Name
        // registers them with the root for FindName. Other elements (layout panels) only hold children.
        static void Build(XElement element, object target, FrameworkElement root)
        {
            if (target != null)
            {
                foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
                {
                    PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
                    if (attribute.Name.LocalName == "Name")
                        root.names[attribute.Value] = target;
                    else if (property != null)
                        property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string ns = child.Name.NamespaceName;
                string typeName = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] + "." + child.Name.LocalName : null;
                Type type = typeName == null ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
                Build(child, type == null ? null : Activator.CreateInstance(type), root);
            }
        }
    }

    public class UIElement
    {
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public double Width { get; set; }
        public double Height { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public double ActualWidth { get; private set; }
        public double ActualHeight { get; private set; }

        public event EventHandler LayoutUpdated;

        public object FindName(string name)
        {
            return names.TryGetValue(name, out object element) ? element : null;
        }

        internal void Layout(double width, double height)
        {
            ActualWidth = width;
            ActualHeight = height;
            LayoutUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
}

namespace System.Windows.Controls
{
    public class Page : FrameworkElement
    {
        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }
}

namespace System.Windows.Navigation
{
    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; internal set; }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
    }

    /// <summary>
    /// The phone's frame: Navigate creates the page that the XAML at the uri names, hands it the query
    /// string, calls OnNavigatedTo and lays it out at 480x800; GoBack leaves it.
    /// </summary>
    public class PhoneApplicationFrame
    {
        public Page Content { get; private set; }

        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.TrimStart('/').Split('?');
            Assembly app = Application.Current.GetType().Assembly;
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            Content = (Page)Activator.CreateInstance(app.GetType(Application.ReadXaml(app, parts[0]).Attribute(x + "Class").Value));
            Content.NavigationContext = new NavigationContext
            {
                QueryString = parts.Skip(1).SelectMany(q => q.Split('&')).Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1])
            };
            Content.OnNavigatedTo(new NavigationEventArgs(source));
            Content.Layout(480, 800);
            return true;
        }

        public void GoBack()
        {
            Content?.OnNavigatedFrom(new NavigationEventArgs(null));
            Content = null;
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The phone's settings store, kept in memory.</summary>
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();
    }
}

// Namespaces that the page's using lines name, with nothing in them that it uses.
namespace System.Windows.Documents { internal class NamespaceMarker { } }
namespace System.Windows.Ink { internal class NamespaceMarker { } }
namespace System.Windows.Media.Animation { internal class NamespaceMarker { } }
