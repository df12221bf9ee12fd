using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The running application's state: the activity on top and whether the signed-in host is shown
    /// </summary>
    public class ApplicationContext
    {
        /// <summary>
        /// One shared instance for the whole process.
        /// </summary>
        public static ApplicationContext Current { get; } = new ApplicationContext();

        public static ActivityBase Activity
        {
            // Null when no top activity is registered or it is not an ActivityBase.
            get { return ServiceLocator.Get<ICurrentTopActivity>()?.Activity as ActivityBase; }
        }

        public bool IsSecureActivityActive { get; set; }
    }
}
