using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The app as it runs: the settings of this run.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// A single instance is created for the app. BuildEnvironment is read anew on each access,
        /// so signing in or out changes it at once.
        /// </summary>
        public static ProgramSettings Settings { get; } = new ProgramSettings();
    }

    /// <summary>
    /// The settings the app runs with.
    /// </summary>
    public class ProgramSettings
    {
        /// <summary>
        /// The environment whose API the app calls: the signed-in user's choice, else production.
        /// </summary>
        public BuildEnvironment BuildEnvironment => AuthContext.HasSettings ? AuthContext.Settings.ApiEnvironment : BuildEnvironment.Prod;
    }
}
