// Stand-in for the Android host (the device): its screen, printed as text (activity, view tree with
// id names, texts, states and list rows, open dialogs, the last toast).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Device
{
    /// <summary>
    /// Where Android draws views as pixels, this prints each visible view of an activity or dialog
    /// window as one indented text line: the window's own frame layouts are flattened, list rows
    /// are numbered by position, and each text is clipped to 300 characters with line breaks and
    /// quotes escaped; rows are laid out before the tree is walked.
    /// </summary>
    public sealed class ScreenPrinter
    {
        private const int MaxText = 300;
        private readonly AppResources resources;

        public ScreenPrinter(AppResources resources)
        {
            this.resources = resources;
        }

        // Told what a list's adapter threw while the rows were made (the rest of the screen still prints).
        public Action<Exception> Failed { get; set; }

        // ViewGroup.LayoutRows on each list of the tree, one at a time, so one failing adapter spoils only its own list.
        public void LayoutRows(View view)
        {
            if (!(view is ViewGroup group) || view.Visibility == ViewStates.Gone)
            {
                return;
            }
            if (view.GetType().GetMethod("LayoutRows", Type.EmptyTypes).DeclaringType != typeof(ViewGroup))
            {
                // Unlike a device, where an adapter's exception during layout crashes the app, the
                // exception is caught here and handed to Failed, or dropped when Failed is null.
                try
                {
                    group.LayoutRows();
                }
                catch (Exception e)
                {
                    Failed?.Invoke(e);
                }
                return;
            }
            for (int i = 0; i < group.ChildCount; i++)
            {
                LayoutRows(group.GetChildAt(i));
            }
        }

        // The visible views of a tree, in print order (Gone subtrees skipped; Invisible ones too if shownOnly: they take no touch).
        public static IEnumerable<View> Visible(View root, bool shownOnly = false)
        {
            if (root == null || root.Visibility == ViewStates.Gone || shownOnly && root.Visibility == ViewStates.Invisible)
            {
                yield break;
            }
            yield return root;
            if (root is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    foreach (View view in Visible(group.GetChildAt(i), shownOnly))
                    {
                        yield return view;
                    }
                }
            }
        }

        public void PrintActivity(StringBuilder output, Activity activity)
        {
            output.Append("== ").Append(activity.GetType().Name);
            if (!string.IsNullOrEmpty(activity.Title))
            {
                output.Append(" \"").Append(Clip(activity.Title)).Append('"');
            }
            output.AppendLine(" ==");
            if (activity.ActionBar.IsShowing && !string.IsNullOrEmpty(activity.ActionBar.Title))
            {
                output.Append("action bar: \"").Append(Clip(activity.ActionBar.Title)).AppendLine("\"");
            }
            List<string> shown = new List<string>();
            VisibleFragments(activity.FragmentManager, shown);
            if (shown.Count > 0)
            {
                output.Append("fragments: ").AppendLine(string.Join(", ", shown));
            }
            ViewGroup decor = (ViewGroup)activity.Window.DecorView;
            LayoutRows(decor);
            PrintChildren(output, decor, 0);
        }

        // The fragments on the screen (added, shown, with a view), each before its child fragments.
        private static void VisibleFragments(FragmentManager manager, List<string> names)
        {
            foreach (Fragment fragment in manager.Fragments.Where(f => f.IsVisible))
            {
                names.Add(fragment.GetType().Name);
                VisibleFragments(fragment.ChildFragmentManager, names);
            }
        }

        public void PrintDialog(StringBuilder output, Dialog dialog)
        {
            output.Append("-- dialog ").Append(dialog.GetType().Name);
            string title = StringProperty(dialog, "Title");
            if (!string.IsNullOrEmpty(title))
            {
                output.Append(" title=\"").Append(Clip(title)).Append('"');
            }
            string message = StringProperty(dialog, "Message");
            if (!string.IsNullOrEmpty(message))
            {
                output.Append(" message=\"").Append(Clip(message)).Append('"');
            }
            output.AppendLine(" --");
            List<string> buttons = new List<string>();
            foreach (string which in new[] { "Positive", "Negative", "Neutral" })
            {
                string label = StringProperty(dialog, which + "ButtonText") ?? StringProperty(dialog, which + "Text") ?? ButtonText(dialog, which);
                if (label != null)
                {
                    buttons.Add(which.ToLowerInvariant() + " \"" + Clip(label) + "\"");
                }
            }
            if (buttons.Count > 0)
            {
                output.Append("  buttons: ").AppendLine(string.Join(", ", buttons));
            }
            if (Property(dialog, "Items") is IEnumerable items && !(items is string))
            {
                int index = 0;
                foreach (object item in items)
                {
                    output.Append("  item ").Append(index++).Append(": \"").Append(Clip(item?.ToString() ?? string.Empty)).AppendLine("\"");
                }
            }
            ViewGroup decor = (ViewGroup)dialog.Window.DecorView;
            LayoutRows(decor);
            PrintChildren(output, decor, 1);
        }

        private void PrintChildren(StringBuilder output, ViewGroup group, int depth)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                PrintView(output, group.GetChildAt(i), depth);
            }
        }

        private void PrintView(StringBuilder output, View view, int depth)
        {
            if (view == null || view.Visibility == ViewStates.Gone)
            {
                return;
            }
            // The window's own frames (content, action bar holder) add nothing: print what they hold.
            if (IsWindowFrame(view))
            {
                PrintChildren(output, (ViewGroup)view, depth);
                return;
            }
            output.Append(' ', depth * 2).Append(Describe(view)).AppendLine();
            if (view is Android.Gms.Maps.MapView map)
            {
                PrintMap(output, map.Map, depth + 1);
            }
            if (!(view is ViewGroup group))
            {
                return;
            }
            for (int i = 0; i < group.ChildCount; i++)
            {
                View child = group.GetChildAt(i);
                int row = child == null || child.Visibility == ViewStates.Gone ? -1 : RowOf(view, child);
                if (row >= 0)
                {
                    output.Append(' ', (depth + 1) * 2).Append("row ").Append(row.ToString(CultureInfo.InvariantCulture)).AppendLine(":");
                    PrintView(output, child, depth + 2);
                }
                else
                {
                    PrintView(output, child, depth + 1);
                }
            }
        }

        // The position of a list's row view (headers count, as item positions do); -1 for other children.
        private static int RowOf(View list, View child)
        {
            switch (list)
            {
                case AdapterView adapterView:
                    return adapterView.GetPositionForView(child);
                case AndroidX.RecyclerView.Widget.RecyclerView recycler:
                    IReadOnlyList<AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder> holders = recycler.RowHolders;
                    for (int i = 0; i < holders.Count; i++)
                    {
                        if (holders[i].ItemView == child)
                        {
                            return i;
                        }
                    }
                    return -1;
                default:
                    return -1;
            }
        }

        private static bool IsWindowFrame(View view)
        {
            return view.GetType() == typeof(FrameLayout) && (view.Id == 0 || view.Id == Android.Resource.Id.Content) && view.Parent is FrameLayout parent && parent.Parent == null;
        }

        public string Describe(View view)
        {
            StringBuilder line = new StringBuilder(view.GetType().Name);
            string id = resources.IdName(view.Id);
            if (id != null)
            {
                line.Append(" #").Append(id);
            }
            if (view is TextView text)
            {
                if (!string.IsNullOrEmpty(text.Text))
                {
                    line.Append(" \"").Append(Clip(text.Text)).Append('"');
                }
                if (!string.IsNullOrEmpty(text.Hint))
                {
                    line.Append(" hint=\"").Append(Clip(text.Hint)).Append('"');
                }
                if (!string.IsNullOrEmpty(text.Error))
                {
                    line.Append(" error=\"").Append(Clip(text.Error)).Append('"');
                }
            }
            if (Property(view, "Checked") is bool isChecked)
            {
                line.Append(isChecked ? " [x]" : " [ ]");
            }
            switch (view)
            {
                case SeekBar seek:
                    line.Append(" progress=").Append(seek.Progress.ToString(CultureInfo.InvariantCulture)).Append('/').Append(seek.Max.ToString(CultureInfo.InvariantCulture));
                    break;
                case Spinner spinner:
                    line.Append(" selected=").Append(spinner.SelectedItemPosition.ToString(CultureInfo.InvariantCulture));
                    break;
                case NumberPicker picker:
                    line.Append(" value=").Append(picker.Value.ToString(CultureInfo.InvariantCulture));
                    break;
                case Android.Webkit.WebView web when web.Url != null:
                    line.Append(" url=").Append(web.Url);
                    if (web.Data != null)
                    {
                        // the page's text, as a reader sees it
                        string page = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(web.Data, "<(style|script)[^>]*>.*?</\\1>|<[^>]*>", " ", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                        line.Append(" text=\"").Append(Clip(System.Text.RegularExpressions.Regex.Replace(page, "\\s+", " ").Trim())).Append('"');
                    }
                    break;
                case ImageView image when image.ImageBitmap != null:
                    line.Append(" image=").Append(image.ImageBitmap.Width.ToString(CultureInfo.InvariantCulture)).Append('x').Append(image.ImageBitmap.Height.ToString(CultureInfo.InvariantCulture));
                    break;
                case AndroidX.ViewPager.Widget.ViewPager pager when pager.Adapter != null:
                    line.Append(" page ").Append(pager.CurrentItem.ToString(CultureInfo.InvariantCulture)).Append(" of ").Append(pager.Adapter.Count.ToString(CultureInfo.InvariantCulture));
                    break;
                case AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout refresh when refresh.Refreshing:
                    line.Append(" (refreshing)");
                    break;
                case ListView list when list.ScrolledTo != null:
                    line.Append(" scrolled to row ").Append(list.ScrolledTo.Value.ToString(CultureInfo.InvariantCulture));
                    break;
            }
            if (view.Visibility == ViewStates.Invisible)
            {
                line.Append(" (invisible)");
            }
            if (!view.Enabled)
            {
                line.Append(" (disabled)");
            }
            if (view.IsFocused)
            {
                line.Append(" (focused)");
            }
            return line.ToString();
        }

        private static void PrintMap(StringBuilder output, Android.Gms.Maps.GoogleMap map, int depth)
        {
            Android.Gms.Maps.Model.CameraPosition camera = map.CameraPosition;
            output.Append(' ', depth * 2).Append("map: camera ").Append(LatLng(camera.Target)).Append(" zoom ").Append(camera.Zoom.ToString("0.##", CultureInfo.InvariantCulture));
            if (camera.Bearing != 0)
            {
                output.Append(" bearing ").Append(camera.Bearing.ToString("0.#", CultureInfo.InvariantCulture));
            }
            output.Append(", ").Append(map.Markers.Count).Append(" markers, ").Append(map.Polygons.Count).Append(" polygons, ").Append(map.Circles.Count).Append(" circles, ")
                .Append(map.Polylines.Count).Append(" polylines")
                .Append(map.MapType switch { Android.Gms.Maps.GoogleMap.MapTypeSatellite => ", satellite", Android.Gms.Maps.GoogleMap.MapTypeHybrid => ", hybrid", Android.Gms.Maps.GoogleMap.MapTypeTerrain => ", terrain", _ => string.Empty })
                .AppendLine(map.TrafficEnabled ? ", traffic" : string.Empty);
            IList<Android.Gms.Maps.Model.Marker> markers = map.Markers;
            for (int i = 0; i < markers.Count && i < 50; i++)
            {
                output.Append(' ', depth * 2 + 2).Append("marker ").Append(i).Append(' ').Append(LatLng(markers[i].Position));
                string title = StringProperty(markers[i], "Title");
                if (!string.IsNullOrEmpty(title))
                {
                    output.Append(" \"").Append(Clip(title)).Append('"');
                }
                output.AppendLine();
            }
            if (markers.Count > 50)
            {
                output.Append(' ', depth * 2 + 2).Append("… ").Append(markers.Count - 50).AppendLine(" more markers");
            }
        }

        private static string LatLng(Android.Gms.Maps.Model.LatLng point)
        {
            return point == null ? "?" : point.Latitude.ToString("0.######", CultureInfo.InvariantCulture) + "," + point.Longitude.ToString("0.######", CultureInfo.InvariantCulture);
        }

        public static string Clip(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            text = text.Replace("\r", string.Empty).Replace("\n", "\\n").Replace("\"", "\\\"");
            return text.Length > MaxText ? text.Substring(0, MaxText) + "…" : text;
        }

        // AlertDialog.GetButton(Dialog.ButtonPositive …): the button's text when it is shown.
        private static string ButtonText(Dialog dialog, string which)
        {
            MethodInfo getButton = dialog.GetType().GetMethod("GetButton", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(int) }, null);
            int code = which == "Positive" ? Dialog.ButtonPositive : which == "Negative" ? Dialog.ButtonNegative : Dialog.ButtonNeutral;
            return getButton?.Invoke(dialog, new object[] { code }) is TextView button && button.Visibility == ViewStates.Visible && !string.IsNullOrEmpty(button.Text) ? button.Text : null;
        }

        private static object Property(object target, string name)
        {
            PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || property.GetIndexParameters().Length > 0)
            {
                return null;
            }
            try
            {
                return property.GetValue(target);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        private static string StringProperty(object target, string name)
        {
            object value = Property(target, name);
            return value is string || value is Java.Lang.ICharSequence ? value.ToString() : null;
        }
    }
}
