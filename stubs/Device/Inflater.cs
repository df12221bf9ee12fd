// Stand-in for the Android host (the device): its layout and menu inflation (what aapt and Android's
// LayoutInflater do), building views from the layout XML embedded in the app assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Device
{
    // The app's resources as the host reads them: the generated Resource class and the embedded XML.
    public sealed class AppResources
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly Dictionary<int, string> layoutNames = new Dictionary<int, string>();
        private readonly Dictionary<int, string> menuNames = new Dictionary<int, string>();
        private readonly Dictionary<string, int> ids = new Dictionary<string, int>(StringComparer.Ordinal);
        private readonly Dictionary<int, string> idNames = new Dictionary<int, string>();
        private readonly Dictionary<string, string> embedded = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>(StringComparer.Ordinal);
        private readonly Dictionary<string, XDocument> parsed = new Dictionary<string, XDocument>(StringComparer.Ordinal);

        public AppResources(Assembly app)
        {
            App = app ?? throw new ArgumentNullException(nameof(app));
            ResourceClass = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.IsClass && t.GetNestedType("Id") != null && t.GetNestedType("Layout") != null)
                ?? throw new InvalidOperationException("The app assembly " + app.GetName().Name + " has no generated Resource class.");
            ResourceValues.ResourceClass = ResourceClass;
            Fill(ResourceClass.GetNestedType("Layout"), (id, name) => layoutNames[id] = name);
            Fill(ResourceClass.GetNestedType("Menu"), (id, name) => menuNames[id] = name);
            Fill(ResourceClass.GetNestedType("Id"), (id, name) => { ids[name] = id; idNames[id] = name; });
            Fill(typeof(Android.Resource.Id), (id, name) => { ids["android:" + name] = id; idNames.TryAdd(id, "android:" + name); });
            foreach (string name in app.GetManifestResourceNames())
            {
                embedded[name.Replace('\\', '/')] = name;
            }
        }

        public Assembly App { get; }
        public Type ResourceClass { get; }

        private static void Fill(Type holder, Action<int, string> add)
        {
            if (holder == null)
            {
                return;
            }
            foreach (FieldInfo field in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.FieldType == typeof(int))
                {
                    add((int)field.GetValue(null), field.Name);
                }
            }
        }

        // The id of a Resource.Id name ("login_email", or "android:Text1" for the framework's).
        public int IdOf(string name)
        {
            if (name == null)
            {
                return 0;
            }
            if (ids.TryGetValue(name, out int id))
            {
                return id;
            }
            if (name.StartsWith("android:", StringComparison.Ordinal))
            {
                string wanted = name.Substring(8).Replace("_", string.Empty);
                foreach (KeyValuePair<string, int> pair in ids)
                {
                    if (pair.Key.StartsWith("android:", StringComparison.Ordinal) && string.Equals(pair.Key.Substring(8), wanted, StringComparison.OrdinalIgnoreCase))
                    {
                        return pair.Value;
                    }
                }
            }
            return 0;
        }

        public string IdName(int id) => id != 0 && idNames.TryGetValue(id, out string name) ? name : null;

        public string LayoutName(int id) => layoutNames.TryGetValue(id, out string name) ? name : null;

        public XDocument Layout(string name) => Load("layout", name);

        public XDocument Menu(int id) => menuNames.TryGetValue(id, out string name) ? Load("menu", name) : null;

        private XDocument Load(string folder, string name)
        {
            string key = folder + "/" + name;
            lock (parsed)
            {
                if (parsed.TryGetValue(key, out XDocument doc))
                {
                    return doc;
                }
                string resource = null;
                foreach (string extension in new[] { ".xml", ".axml" })
                {
                    if (embedded.TryGetValue("Resources/" + key + extension, out resource))
                    {
                        break;
                    }
                }
                if (resource == null)
                {
                    return null;
                }
                using (Stream stream = App.GetManifestResourceStream(resource))
                {
                    doc = XDocument.Load(stream);
                }
                parsed[key] = doc;
                return doc;
            }
        }

        // "@+id/x", "@id/x", "@android:id/x" → the id (0 when unknown).
        public int IdOfReference(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            int slash = value.IndexOf('/');
            if (!value.StartsWith("@", StringComparison.Ordinal) || slash < 0)
            {
                return 0;
            }
            string name = value.Substring(slash + 1);
            return value.StartsWith("@android:", StringComparison.Ordinal) ? IdOf("android:" + name) : IdOf(name);
        }

        // A literal, or "@string/x" (etc.) through the app's values.
        public static string Text(string value)
        {
            if (value == null || !value.StartsWith("@", StringComparison.Ordinal))
            {
                return value?.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
            }
            return ResourceValues.Resolve(value) ?? value;
        }

        // The view class of a layout element: a framework widget by its short name, else a full type name.
        public Type ViewType(string element)
        {
            lock (viewTypes)
            {
                if (viewTypes.TryGetValue(element, out Type known))
                {
                    return known;
                }
                Type found = null;
                Assembly android = typeof(View).Assembly;
                if (element.IndexOf('.') < 0)
                {
                    foreach (string ns in new[] { "Android.Widget", "Android.Views", "Android.Webkit" })
                    {
                        found = android.GetType(ns + "." + element);
                        if (found != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    found = App.GetType(element) ?? android.GetType(element);
                    if (found == null)
                    {
                        // Xamarin's lower-case Java package names (zendenix.mobile.droid.CachedImageView).
                        found = App.GetTypes().Concat(android.GetTypes()).FirstOrDefault(t => string.Equals(t.FullName, element, StringComparison.OrdinalIgnoreCase));
                    }
                }
                if (found != null && !typeof(View).IsAssignableFrom(found))
                {
                    found = null;
                }
                viewTypes[element] = found;
                return found;
            }
        }

        public static string AndroidAttribute(XElement element, string name) => (string)element.Attribute(XName.Get(name, AndroidNs));
    }

    // The attributes of one layout element, as Android hands them to a view's constructor.
    public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

        public XmlAttributeSet(XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }
                string ns = attribute.Name.NamespaceName;
                string prefix = string.IsNullOrEmpty(ns) ? null : element.GetPrefixOfNamespace(attribute.Name.Namespace) ?? (ns.EndsWith("/android", StringComparison.Ordinal) ? "android" : "app");
                attributes.Add(new KeyValuePair<string, string>(prefix == null ? attribute.Name.LocalName : prefix + ":" + attribute.Name.LocalName, attribute.Value));
            }
        }

        public int AttributeCount => attributes.Count;
        // As Android's XML parser: the attribute's name without its namespace prefix.
        public string GetAttributeName(int index) => attributes[index].Key.Substring(attributes[index].Key.IndexOf(':') + 1);
        public string GetAttributeValue(int index) => attributes[index].Value;

        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (KeyValuePair<string, string> pair in attributes)
            {
                string local = pair.Key.Substring(pair.Key.IndexOf(':') + 1);
                if (local == name && (namespaceUri == null || pair.Key.Contains(':')))
                {
                    return pair.Value;
                }
            }
            return null;
        }
    }

    // LayoutInflater.InflateHook and MenuInflater.InflateHook: reads android:id, text, hint, visibility,
    // <include layout=…> and <merge>; nothing else.
    public sealed class Inflater
    {
        private readonly AppResources resources;

        public Inflater(AppResources resources)
        {
            this.resources = resources;
        }

        public View Inflate(LayoutInflater inflater, int layoutId, ViewGroup root, bool attachToRoot)
        {
            Context context = inflater.Context ?? root?.Context ?? Android.App.Application.Context;
            XElement top;
            if (IsFrameworkLayout(layoutId))
            {
                // simple_list_item_1, simple_spinner_item, simple_spinner_dropdown_item: one text view, android:id/text1.
                TextView text = new TextView(context, null) { Id = Android.Resource.Id.Text1 };
                return Attach(text, root, attachToRoot, null);
            }
            string name = resources.LayoutName(layoutId);
            XDocument doc = name == null ? null : resources.Layout(name);
            if (doc == null)
            {
                throw new Resources.NotFoundException("Resource ID #0x" + layoutId.ToString("x"));
            }
            top = doc.Root;
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true (layout " + name + ")");
                }
                AddChildren(inflater, context, top, root);
                return root;
            }
            View view = Build(inflater, context, top, root);
            return Attach(view, root, attachToRoot, top);
        }

        private static View Attach(View view, ViewGroup root, bool attachToRoot, XElement element)
        {
            if (root == null)
            {
                return view;
            }
            ViewGroup.LayoutParams lp = root.GenerateLayoutParams(element == null ? null : new XmlAttributeSet(element));
            if (attachToRoot)
            {
                root.AddView(view, lp);
                return root;
            }
            view.LayoutParameters = lp;
            return view;
        }

        private static bool IsFrameworkLayout(int id) => (id & unchecked((int)0xff000000)) == 0x01000000;

        public void InflateMenu(int menuId, IMenu menu)
        {
            XDocument doc = resources.Menu(menuId);
            if (doc == null)
            {
                throw new Resources.NotFoundException("Resource ID #0x" + menuId.ToString("x"));
            }
            int order = 0;
            foreach (XElement item in doc.Root.Descendants().Where(e => e.Name.LocalName == "item"))
            {
                int id = resources.IdOfReference(AppResources.AndroidAttribute(item, "id"));
                IMenuItem added = menu.Add(0, id, order++, AppResources.Text(AppResources.AndroidAttribute(item, "title")) ?? string.Empty);
                string visible = AppResources.AndroidAttribute(item, "visible");
                if (visible == "false")
                {
                    added.SetVisible(false);
                }
                string enabled = AppResources.AndroidAttribute(item, "enabled");
                if (enabled == "false")
                {
                    added.SetEnabled(false);
                }
            }
        }

        private View Build(LayoutInflater inflater, Context context, XElement element, ViewGroup parent)
        {
            string tag = element.Name.LocalName;
            XmlAttributeSet attrs = new XmlAttributeSet(element);
            View view = inflater.Factory?.OnCreateView(tag, context, attrs);
            if (view == null)
            {
                Type type = tag == "fragment" || tag == "requestFocus" ? typeof(FrameLayout) : resources.ViewType(tag);
                if (type == null)
                {
                    throw new InvalidOperationException("Binary XML: error inflating class " + tag + " (no such view class)");
                }
                view = Create(type, context, attrs, tag);
            }
            string id = AppResources.AndroidAttribute(element, "id");
            if (id != null)
            {
                view.Id = resources.IdOfReference(id);
            }
            if (view is TextView text)
            {
                string value = AppResources.AndroidAttribute(element, "text");
                if (value != null)
                {
                    text.Text = AppResources.Text(value);
                }
                string hint = AppResources.AndroidAttribute(element, "hint");
                if (hint != null)
                {
                    text.Hint = AppResources.Text(hint);
                }
            }
            ApplyVisibility(view, AppResources.AndroidAttribute(element, "visibility"));
            if (element.HasElements)
            {
                if (!(view is ViewGroup group))
                {
                    throw new InvalidOperationException("Binary XML: " + tag + " is not a ViewGroup but has children");
                }
                AddChildren(inflater, context, element, group);
            }
            MethodInfo finish = view.GetType().GetMethod("OnFinishInflate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            finish?.Invoke(view, null);
            return view;
        }

        private void AddChildren(LayoutInflater inflater, Context context, XElement element, ViewGroup group)
        {
            foreach (XElement child in element.Elements())
            {
                string tag = child.Name.LocalName;
                if (tag == "include")
                {
                    Include(inflater, context, child, group);
                    continue;
                }
                if (tag == "requestFocus")
                {
                    continue;
                }
                View view = Build(inflater, context, child, group);
                group.AddView(view, group.GenerateLayoutParams(new XmlAttributeSet(child)));
            }
        }

        private void Include(LayoutInflater inflater, Context context, XElement include, ViewGroup group)
        {
            string layout = (string)include.Attribute("layout");
            string name = layout == null ? null : layout.Substring(layout.IndexOf('/') + 1);
            XDocument doc = name == null ? null : resources.Layout(name);
            if (doc == null)
            {
                throw new InvalidOperationException("<include> names a layout that does not exist: " + layout);
            }
            if (doc.Root.Name.LocalName == "merge")
            {
                AddChildren(inflater, context, doc.Root, group);
                return;
            }
            View view = Build(inflater, context, doc.Root, group);
            string id = AppResources.AndroidAttribute(include, "id");
            if (id != null)
            {
                view.Id = resources.IdOfReference(id);
            }
            ApplyVisibility(view, AppResources.AndroidAttribute(include, "visibility"));
            group.AddView(view, group.GenerateLayoutParams(new XmlAttributeSet(doc.Root)));
        }

        private static void ApplyVisibility(View view, string value)
        {
            switch (value)
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
                case "visible":
                    view.Visibility = ViewStates.Visible;
                    break;
            }
        }

        private static View Create(Type type, Context context, IAttributeSet attrs, string tag)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo ctor = type.GetConstructor(Flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            object[] args = { context, attrs };
            if (ctor == null)
            {
                ctor = type.GetConstructor(Flags, null, new[] { typeof(Context) }, null);
                args = new object[] { context };
            }
            if (ctor == null || type.IsAbstract)
            {
                throw new InvalidOperationException("Binary XML: error inflating class " + tag + " (no (Context, IAttributeSet) constructor)");
            }
            try
            {
                return (View)ctor.Invoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
