// Stand-in for Bumptech.Glide: Glide, RequestManager, RequestBuilder and Priority (Xamarin.Android.Glide).
// Nothing is fetched or decoded: Into(view) remembers on the view what was loaded (see LoadedModel)
// and tells the request listener the load is done.
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;

namespace Bumptech.Glide
{
    public partial class Glide : Java.Lang.Object
    {
        private static readonly ConditionalWeakTable<View, LoadRecord> Loaded = new ConditionalWeakTable<View, LoadRecord>();

        public static RequestManager With(Context context) => new RequestManager(context);

        // What was last loaded into the view (a string, Uri, File, …), or null.
        public static object LoadedModel(View view) => view != null && Loaded.TryGetValue(view, out var record) ? record.Model : null;

        internal static void Remember(View view, object model)
        {
            Loaded.AddOrUpdate(view, new LoadRecord { Model = model });
        }

        internal static void Forget(View view)
        {
            Loaded.Remove(view);
        }

        private sealed class LoadRecord
        {
            public object Model;
        }
    }

    public partial class RequestManager : Java.Lang.Object
    {
        internal RequestManager(Context context) { Context = context; }

        public Context Context { get; }

        public RequestBuilder Load(string model) => new RequestBuilder(model);

        public RequestBuilder Load(Java.Lang.Object model) => new RequestBuilder(model);

        /// <summary>
        /// This only forgets the recorded model. Glide's clear also cancels the load and removes
        /// the image from the view.
        /// </summary>
        public void Clear(View view) => Glide.Forget(view);
    }

    public partial class RequestBuilder : Java.Lang.Object
    {
        private readonly object model;
        private IRequestListener listener;

        internal RequestBuilder(object model) { this.model = model; }

        /// <summary>
        /// Options and transitions are dropped, and the request goes on without them.
        /// </summary>
        public RequestBuilder Apply(BaseRequestOptions requestOptions) => this;

        public RequestBuilder Listener(IRequestListener requestListener)
        {
            listener = requestListener;
            return this;
        }

        public RequestBuilder Transition(TransitionOptions transitionOptions) => this;

        /// <summary>
        /// The view's drawable is never touched. The listener is called before Into returns, always
        /// with a null resource and a Remote source, and its return value is ignored. Glide loads
        /// asynchronously, and unless the listener returns true it sets the decoded image on the
        /// view.
        /// </summary>
        public ViewTarget Into(ImageView view)
        {
            var target = new ViewTarget(view);
            var javaModel = model as Java.Lang.Object ?? (model is string text ? new Java.Lang.String(text) : null);
            if (model == null)
            {
                Glide.Remember(view, null);
                listener?.OnLoadFailed(new GlideException("Received null model"), null, target, true);
            }
            else
            {
                Glide.Remember(view, model);
                listener?.OnResourceReady(null, javaModel, target, DataSource.Remote, true);
            }
            return target;
        }
    }

    public sealed partial class Priority : Java.Lang.Object
    {
        private readonly string name;
        private Priority(string name) { this.name = name; }

        public static Priority Immediate { get; } = new Priority("IMMEDIATE");
        public static Priority High { get; } = new Priority("HIGH");
        public static Priority Normal { get; } = new Priority("NORMAL");
        public static Priority Low { get; } = new Priority("LOW");

        public override string ToString() => name;
    }

    public abstract partial class TransitionOptions : Java.Lang.Object
    {
    }
}

namespace Bumptech.Glide.Load
{
    public sealed partial class DataSource : Java.Lang.Object
    {
        private readonly string name;
        private DataSource(string name) { this.name = name; }

        public static DataSource Local { get; } = new DataSource("LOCAL");
        public static DataSource Remote { get; } = new DataSource("REMOTE");

        public override string ToString() => name;
    }
}

namespace Bumptech.Glide.Load.Engine
{
    public partial class GlideException : Java.Lang.Exception
    {
        public GlideException(string message) : base(message) { }
    }

    public abstract partial class DiskCacheStrategy : Java.Lang.Object
    {
        private readonly string name;
        private DiskCacheStrategy(string name) { this.name = name; }

        public static DiskCacheStrategy All { get; } = new Named("ALL");
        public static DiskCacheStrategy None { get; } = new Named("NONE");

        public override string ToString() => name;

        private sealed class Named : DiskCacheStrategy
        {
            public Named(string name) : base(name) { }
        }
    }
}

namespace Bumptech.Glide.Load.Resource.Drawable
{
    public sealed partial class DrawableTransitionOptions : TransitionOptions
    {
        public static DrawableTransitionOptions WithCrossFade() => new DrawableTransitionOptions();
    }
}

namespace Bumptech.Glide.Request
{
    public partial interface IRequestListener : Android.Runtime.IJavaObject
    {
        bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource);
        bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target, DataSource dataSource, bool isFirstResource);
    }

    public abstract partial class BaseRequestOptions : Java.Lang.Object
    {
    }

    public partial class RequestOptions : BaseRequestOptions
    {
        /// <summary>
        /// Every option returns this same instance and changes nothing, while Glide's
        /// RequestOptions keeps each setting for the request.
        /// </summary>
        public RequestOptions SetDiskCacheStrategy(DiskCacheStrategy strategy) => this;
        public RequestOptions SetPriority(Priority priority) => this;
        public RequestOptions Timeout(int timeoutMs) => this;
        public RequestOptions Placeholder(int resourceId) => this;
        public RequestOptions Error(int resourceId) => this;
    }
}

namespace Bumptech.Glide.Request.Target
{
    public partial interface ITarget : Android.Runtime.IJavaObject
    {
    }

    public partial class ViewTarget : Java.Lang.Object, ITarget
    {
        public ViewTarget(View view) { View = view; }
        public View View { get; }
    }
}
