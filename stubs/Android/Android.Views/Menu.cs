// Stand-in for Android.Views.IMenu, IMenuItem and MenuInflater (Mono.Android), with the plain menu the host fills.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public interface IMenu : IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        string Title { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
    }

    // The options menu of a screen: the items a menu resource (or the code) adds.
    public partial class SimpleMenu : Java.Lang.Object, IMenu
    {
        private readonly List<IMenuItem> items = new List<IMenuItem>();

        /// <summary>
        /// The order argument is dropped, so items stay in the order they were added, while
        /// Android's menu sorts them by it.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            SimpleMenuItem item = new SimpleMenuItem(groupId, itemId, title);
            items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id)
        {
            return items.Find(i => i.ItemId == id);
        }

        public IMenuItem GetItem(int index)
        {
            return items[index];
        }

        public int Size()
        {
            return items.Count;
        }

        public void Clear()
        {
            items.Clear();
        }
    }

    public partial class SimpleMenuItem : Java.Lang.Object, IMenuItem
    {
        public SimpleMenuItem(int groupId, int itemId, string title)
        {
            GroupId = groupId;
            ItemId = itemId;
            Title = title;
        }

        public int ItemId { get; }
        public int GroupId { get; }
        public string Title { get; set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        // Set by the host: fills a menu from a menu resource.
        public static Action<int, IMenu> InflateHook;

        public MenuInflater(Context context)
        {
        }

        public virtual void Inflate(int menuRes, IMenu menu)
        {
            // With no hook set, the menu is left unchanged; Android parses the menu resource into
            // it.
            InflateHook?.Invoke(menuRes, menu);
        }
    }
}
