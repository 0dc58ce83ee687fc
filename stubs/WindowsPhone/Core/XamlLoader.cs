// Stand-in for the Silverlight XAML parser behind Application.LoadComponent: builds the element
// tree from the XAML embedded in the component's assembly, sets attributes with plain conversions,
// hooks event attributes to the component's methods, names x:Name elements, fills resources,
// styles and templates. An unresolved {StaticResource} of the phone theme is skipped.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal XElement Root;

        internal UIElement Build(FrameworkElement owner, Dictionary<string, object> names)
        {
            return (UIElement)Markup.XamlLoader.Create(Root, new Markup.XamlLoader.Context { Component = owner, Names = names, Scope = owner });
        }
    }
}

namespace System.Windows.Markup
{
    internal static class XamlLoader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// Presentation-namespace elements are looked up only in these six namespaces.
        /// System.Windows.Shapes and System.Windows.Documents are not among them, so elements such
        /// as Rectangle or Run do not resolve here, although Silverlight maps both namespaces.
        /// </summary>
        static readonly string[] DefaultNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging" };
        static readonly object Skip = new object();
        static readonly Dictionary<Type, Style> defaultStyles = new Dictionary<Type, Style>();

        internal class Context
        {
            public object Component;
            public Dictionary<string, object> Names = new Dictionary<string, object>();
            public FrameworkElement Scope;
        }

        /// <summary>An assembly of the app by name, loading it if it is not yet loaded.</summary>
        static Assembly Find(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.Load(name);
        }

        /// <summary>A file of an app's package: "/Asm;component/path", else a path in the app's own assembly.</summary>
        internal static Stream OpenPackageFile(string path)
        {
            path = path.Split('?')[0];
            Assembly asm = Application.Current?.GetType().Assembly;
            int c = path.IndexOf(";component/", StringComparison.Ordinal);
            if (c >= 0)
            {
                asm = Find(path.Substring(0, c).TrimStart('/'));
                path = path.Substring(c + ";component/".Length);
            }
            return asm?.GetManifestResourceStream(path.TrimStart('/'));
        }

        internal static XElement Read(string path)
        {
            using (var s = OpenPackageFile(path))
                return s == null ? null : XDocument.Load(s).Root;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var root = Read(resourceLocator.OriginalString);
            if (root == null) throw new IOException("No XAML at " + resourceLocator);
            var ctx = new Context { Component = component, Scope = component as FrameworkElement };
            if (component is FrameworkElement fe) fe.NameScope = ctx.Names;
            Populate(component, root, ctx);
        }

        /// <summary>The style in the assembly's Themes/generic.xaml whose TargetType is the key.</summary>
        internal static Style DefaultStyle(Type key)
        {
            lock (defaultStyles)
            {
                Style style;
                if (defaultStyles.TryGetValue(key, out style)) return style;
                var root = Read("/" + key.Assembly.GetName().Name + ";component/Themes/generic.xaml");
                var dictionary = new ResourceDictionary();
                if (root != null) Populate(dictionary, root, new Context());
                style = dictionary.Values.OfType<Style>().FirstOrDefault(s => s.TargetType == key);
                defaultStyles[key] = style;
                return style;
            }
        }

        internal static void ApplyStyle(FrameworkElement element, Style style)
        {
            foreach (var setter in style.Setters)
                SetProperty(element, setter.Property, setter.Value, new Context());
        }

        static Type Resolve(XName name)
        {
            var ns = name.NamespaceName;
            string local = name.LocalName;
            IEnumerable<string> candidates;
            if (ns == Presentation) candidates = DefaultNamespaces.Select(n => n + "." + local);
            else if (ns.StartsWith("clr-namespace:"))
            {
                var parts = ns.Substring(14).Split(';');
                var asm = parts.FirstOrDefault(p => p.StartsWith("assembly="));
                if (asm != null) try { Find(asm.Substring(9)); } catch (IOException) { }
                candidates = new[] { parts[0] + "." + local };
            }
            else throw new InvalidOperationException("Unknown XAML namespace " + ns);
            foreach (var full in candidates)
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var t = a.GetType(full);
                    if (t != null) return t;
                }
            throw new InvalidOperationException("Unknown XAML type " + name);
        }

        static Type ResolveTypeName(string text, XElement scope)
        {
            int colon = text.IndexOf(':');
            var ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(text.Substring(0, colon));
            return Resolve(ns + text.Substring(colon + 1));
        }

        internal static object Create(XElement el, Context ctx)
        {
            var type = Resolve(el.Name);
            var obj = Activator.CreateInstance(type, true);
            if (obj is FrameworkTemplate template)
            {
                template.Root = el.Elements().FirstOrDefault();
                return obj;
            }
            if (obj is FrameworkElement fe) fe.ScopeOwner = ctx.Scope;
            if (obj is Storyboard sb) sb.Owner = ctx.Scope;
            Populate(obj, el, ctx);
            return obj;
        }

        static void Populate(object obj, XElement el, Context ctx)
        {
            foreach (var a in el.Attributes())
            {
                // Only namespace declarations, x:Class and x:Key are skipped. An attribute in
                // another namespace, such as a design-time one that Silverlight drops under
                // mc:Ignorable, is still set as a property, and SetProperty throws when the
                // element has no property of that name.
                if (a.IsNamespaceDeclaration || a.Name == X + "Class" || a.Name == X + "Key") continue;
                if (a.Name == X + "Name" || (a.Name.LocalName == "Name" && a.Name.Namespace == XNamespace.None))
                {
                    if (obj is FrameworkElement named) named.Name = a.Value;
                    ctx.Names[a.Value] = obj;
                    continue;
                }
                if (obj is Style style && a.Name.LocalName == "TargetType") { style.TargetType = ResolveTypeName(a.Value, el); continue; }
                if (obj is ControlTemplate ct && a.Name.LocalName == "TargetType") { ct.TargetType = ResolveTypeName(a.Value, el); continue; }
                var local = a.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot > 0)
                {
                    var owner = Resolve((a.Name.Namespace == XNamespace.None ? el.GetDefaultNamespace() : a.Name.Namespace) + local.Substring(0, dot));
                    SetAttached(owner, local.Substring(dot + 1), obj, a.Value, ctx);
                    continue;
                }
                var evt = obj.GetType().GetEvent(local);
                if (evt != null && ctx.Component != null)
                {
                    var method = ctx.Component.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    evt.AddEventHandler(obj, Delegate.CreateDelegate(evt.EventHandlerType, ctx.Component, method));
                    continue;
                }
                SetProperty(obj, local, a.Value, ctx);
            }
            if (obj is ResourceDictionary || obj is Application || (obj is FrameworkElement && el.Elements().Any(e => e.Name.LocalName.EndsWith(".Resources"))))
                FillResources(obj, el, ctx);
            foreach (var child in obj is ResourceDictionary ? new XElement[0] : el.Elements())
            {
                var local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot > 0)
                {
                    if (local.EndsWith(".Resources")) continue;
                    var owner = Resolve(child.Name.Namespace + local.Substring(0, dot));
                    var prop = local.Substring(dot + 1);
                    var values = child.Elements().Select(c => Create(c, ctx)).ToList();
                    if (!owner.IsAssignableFrom(obj.GetType()))
                    {
                        SetAttached(owner, prop, obj, values.FirstOrDefault(), ctx);
                        continue;
                    }
                    var pi = obj.GetType().GetProperty(prop);
                    var current = pi.GetValue(obj);
                    if (current is IList list && !(current is Array)) foreach (var v in values) list.Add(v);
                    else pi.SetValue(obj, values.FirstOrDefault());
                    continue;
                }
                AddContent(obj, Create(child, ctx), child);
            }
            var text = string.Concat(el.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (text.Length > 0)
            {
                if (obj is TextBlock tb) tb.Text = text;
                else if (obj is ContentControl cc) cc.Content = text;
            }
        }

        static void FillResources(object obj, XElement el, Context ctx)
        {
            var dictionary = obj as ResourceDictionary ?? (obj as Application)?.Resources ?? ((FrameworkElement)obj).Resources;
            var items = obj is ResourceDictionary ? el.Elements() : el.Elements().Where(e => e.Name.LocalName.EndsWith(".Resources")).SelectMany(e => e.Elements());
            foreach (var item in items)
            {
                var value = Create(item, ctx);
                var key = (string)item.Attribute(X + "Key") ?? (string)item.Attribute(X + "Name") ?? (object)(value as Style)?.TargetType;
                dictionary[key] = value;
            }
        }

        static void AddContent(object obj, object child, XElement el)
        {
            switch (obj)
            {
                case Panel p: p.Children.Add((UIElement)child); break;
                case ItemsControl i: i.Items.Add(child); break;
                case Border b: b.Child = (UIElement)child; break;
                case ContentControl c: c.Content = child; break;
                case UserControl u: u.Content = (UIElement)child; break;
                case Storyboard s: s.Children.Add((Timeline)child); break;
                case Style s: s.Setters.Add((Setter)child); break;
                case Setter s: s.Value = child; break;
                case Microsoft.Phone.Shell.ApplicationBar a: a.Buttons.Add(child); break;
                case Application app: break;
                default: throw new InvalidOperationException(obj.GetType() + " takes no content " + el.Name);
            }
        }

        static void SetAttached(Type owner, string name, object target, object value, Context ctx)
        {
            var setter = owner.GetMethod("Set" + name, BindingFlags.Static | BindingFlags.Public);
            // An attached property with no public static Set method is dropped without error,
            // where Silverlight's parser would reject the markup.
            if (setter == null) return;
            var v = value is string s ? Convert(s, setter.GetParameters()[1].ParameterType, ctx) : value;
            if (v != Skip) setter.Invoke(null, new[] { target, v });
        }

        internal static void SetProperty(object obj, string name, object value, Context ctx)
        {
            var pi = obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (pi == null || !pi.CanWrite) throw new InvalidOperationException(obj.GetType() + " has no property " + name);
            var v = value is string s ? Convert(s, pi.PropertyType, ctx) : value;
            if (v != Skip) pi.SetValue(obj, v);
        }

        static double D(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }
        static double[] Ds(string s) { return s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(D).ToArray(); }

        static object Convert(string s, Type t, Context ctx)
        {
            if (s.StartsWith("{"))
            {
                var parts = s.Trim('{', '}').Split(new[] { ' ' }, 2);
                // Only StaticResource and x:Null are understood. Any other markup extension, such
                // as Binding or TemplateBinding, yields Skip and the property stays unset;
                // Silverlight would create the binding.
                if (parts[0] != "StaticResource") return parts[0] == "x:Null" ? null : Skip;
                var key = parts[1].Trim();
                for (var e = ctx.Scope; e != null; e = e.Parent as FrameworkElement)
                    if (e.Resources.Contains(key)) return e.Resources[key];
                var app = Application.Current?.Resources;
                // A key found in no enclosing element and not in the application's resources is
                // skipped, so the property keeps its value. Silverlight fails the load instead.
                return app != null && app.Contains(key) ? app[key] : Skip;
            }
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(object) || t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(double)) return s == "Auto" ? double.NaN : D(s);
            if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t == typeof(Thickness))
            {
                var n = Ds(s);
                return n.Length == 4 ? new Thickness(n[0], n[1], n[2], n[3]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0]);
            }
            if (t == typeof(GridLength))
            {
                if (s == "Auto") return GridLength.Auto;
                if (s.EndsWith("*")) return new GridLength(s == "*" ? 1 : D(s.TrimEnd('*')), GridUnitType.Star);
                return new GridLength(D(s));
            }
            if (t == typeof(Point)) { var n = Ds(s); return new Point(n[0], n[1]); }
            if (t == typeof(Color)) return ParseColor(s);
            if (typeof(Brush).IsAssignableFrom(t)) return new SolidColorBrush(ParseColor(s));
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (typeof(ImageSource).IsAssignableFrom(t)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            // Only TimeSpan text works here: "Automatic" and "Forever", which Silverlight accepts
            // for a Duration, make TimeSpan.Parse throw.
            if (t == typeof(Duration)) return new Duration(TimeSpan.Parse(s, CultureInfo.InvariantCulture));
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(FontFamily)) return new FontFamily(s);
            if (t == typeof(PropertyPath)) return new PropertyPath(s);
            throw new InvalidOperationException("No conversion of \"" + s + "\" to " + t);
        }

        static Color ParseColor(string s)
        {
            if (!s.StartsWith("#"))
            {
                var named = typeof(Colors).GetProperty(s);
                if (named == null) throw new InvalidOperationException("Unknown colour " + s);
                return (Color)named.GetValue(null);
            }
            var hex = s.Substring(1);
            if (hex.Length == 6) hex = "FF" + hex;
            uint v = uint.Parse(hex, NumberStyles.HexNumber);
            return Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }
    }
}
