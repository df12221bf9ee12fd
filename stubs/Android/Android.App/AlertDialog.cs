// Stand-in for Android.App.AlertDialog (Mono.Android): a titled dialog with a list of items; picking an item
// (PerformButton with its index) calls the builder's handler and dismisses the dialog.
using System;
using Android.Content;

namespace Android.App
{
    public partial class AlertDialog : Dialog
    {
        private EventHandler<DialogClickEventArgs> itemHandler;

        protected AlertDialog(Context context) : base(context) { }

        public string[] Items { get; private set; }

        public override bool PerformButton(int which)
        {
            if (Items == null || which < 0 || which >= Items.Length)
            {
                return false;
            }
            itemHandler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
            return true;
        }

        public partial class Builder
        {
            private readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.SetTitle(title);
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = items;
                dialog.itemHandler = handler;
                return this;
            }

            /// <summary>
            /// Every call shows and returns the one dialog made in the constructor; Android's
            /// Builder makes a new dialog on each Show.
            /// </summary>
            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}
