// Stand-in for the Google Analytics HitBuilders (Xamarin.GooglePlayServices.Analytics): each builder
// makes the parameter map of one hit.
using System.Collections.Generic;

namespace Android.Gms.Analytics.HitBuilders
{
    public partial class HitBuilders : Java.Lang.Object
    {
        public abstract partial class HitBuilder<T> : Java.Lang.Object where T : HitBuilder<T>
        {
            private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

            protected HitBuilder(string hitType)
            {
                parameters["&t"] = hitType;
            }

            public T Set(string paramName, string paramValue)
            {
                // A null paramName makes this Dictionary throw ArgumentNullException in this stub,
                // unlike Google Analytics, which logs a warning and skips the value.
                parameters[paramName] = paramValue;
                return (T)this;
            }

            public T SetNewSession() => Set("&sc", "start");

            public IDictionary<string, string> Build() => new Dictionary<string, string>(parameters);
        }

        public partial class ScreenViewBuilder : HitBuilder<ScreenViewBuilder>
        {
            public ScreenViewBuilder() : base("screenview") { }
        }

        public partial class EventBuilder : HitBuilder<EventBuilder>
        {
            public EventBuilder(string category, string action) : base("event")
            {
                Set("&ec", category);
                Set("&ea", action);
            }
        }

        public partial class ExceptionBuilder : HitBuilder<ExceptionBuilder>
        {
            public ExceptionBuilder() : base("exception") { }

            public ExceptionBuilder SetDescription(string description) => Set("&exd", description);

            public ExceptionBuilder SetFatal(bool fatal) => Set("&exf", fatal ? "1" : "0");
        }
    }
}
