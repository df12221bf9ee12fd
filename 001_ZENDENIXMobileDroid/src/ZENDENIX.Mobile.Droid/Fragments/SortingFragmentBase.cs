/*
 * Base for data fragments that offer a sort dialog. Subclasses open the dialog and apply the
 * chosen option, and changes arrive as SortOptionChangedMessage. The ListLayoutAppliedButton opens
 * the dialog and shows whether a non-default sort is active.
 */
using Android.OS;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public abstract class SortingFragmentBase<T> : DataFragmentBase<T>
        where T : FragmentBundle
    {
        protected const string SORT_DIALOG = "zendenix:dialog-sort";

        protected abstract void OpenSortDialog();
        protected abstract void OnSortChanged(SortColumnViewModel sortOption);

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            Subscriptions.Add<SortOptionChangedMessage>(m =>
            {
                // Only messages that carry content and are correlated with this fragment's
                // InstanceId reach OnSortChanged, so sort changes meant for other fragments are
                // ignored.
                if (m.Content != null && m.CorrelationId == InstanceId)
                    OnSortChanged(m.Content);
            });
        }

        protected virtual void SetupBottomButtonEvents()
        {
            var sortButton = layoutView.FindViewById<AppliedButton>(Resource.Id.ListLayoutAppliedButton);

            // Layouts without the button are skipped.
            if (sortButton != null)
            {
                sortButton.Button.Click += (sender, e) =>
                {
                    OpenSortDialog();
                };
            }
        }

        protected void UpdateSortButton(bool isDefaultSort)
        {
            var sortButton = layoutView.FindViewById<AppliedButton>(Resource.Id.ListLayoutAppliedButton);

            if (sortButton != null)
            {
                // The button shows as applied whenever the sort is not the default.
                sortButton.Applied = !isDefaultSort;
            }
        }
    }
}
