/*
 * Exposes the hosting activity's VideoView, so the media controller can read the playback
 * position.
 */
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Activities
{
    public interface IVideoActivity
    {
        VideoView VideoView { get; }
    }
}
