/*
 * Describes one swipe menu entry by resource ids, text and optional factories, with Id assigned by
 * SwipeMenu.
 */
using System;
using Android.Graphics.Drawables;
using Android.App;

namespace ZENDENIX.Mobile.Droid
{
    public class SwipeMenuItem
    {
        public int Id { get; set; }

        public int TextColorResourceId { get; set; }

        public int BackgroundResourceId { get; set; }

        public int PressedBackgroundResourceId { get; set; }

        public int IconResourceId { get; set; }

        public Func<int, int> IconResourceIdFactory { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Write-only: the string is looked up in the application's resources at once and stored in
        /// Text.
        /// </summary>
        public int TextResourceId { set { Text = Application.Context.Resources.GetString(value); } }

        public Func<int, int> TextResourceIdFactory { get; set; }

        public int WidthResourceId { get; set; }
    }
}
