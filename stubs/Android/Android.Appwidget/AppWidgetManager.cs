// Stand-in for Android.Appwidget (Mono.Android): the app only imports the namespace.
namespace Android.Appwidget
{
    public partial class AppWidgetManager : Java.Lang.Object
    {
        private AppWidgetManager() { }
    }
}
