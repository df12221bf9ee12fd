using Android.App;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The running application's state: the activity on top and whether the signed-in host is shown
    /// </summary>
    public class ApplicationContext
    {
        public static ApplicationContext Current { get; } = new ApplicationContext();

        public static Activity Activity
        {
            get { return ServiceLocator.Get<ICurrentTopActivity>()?.Activity; }
        }

        public bool IsSecureActivityActive { get; set; }
    }
}
