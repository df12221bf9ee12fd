// Stand-in for Android.Gms.Common.Apis GoogleApiClient, Api, PendingResult, IResult and Statuses
// (Xamarin.GooglePlayServices.Base). Clients connect at once; results reach their callback through the UI queue.
using System;
using Android.App;
using Android.Content;

namespace Android.Gms.Common.Apis
{
    public sealed partial class Api : Java.Lang.Object
    {
        public Api(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public partial class GoogleApiClient : Java.Lang.Object
    {
        protected GoogleApiClient(Context context) { Context = context; }

        public Context Context { get; }
        public bool IsConnected { get; private set; }

        /// <summary>
        /// This stub connects at once, with no connection callbacks. Android connects
        /// asynchronously and reports through those callbacks.
        /// </summary>
        public virtual void Connect() { IsConnected = true; }
        public virtual void Disconnect() { IsConnected = false; }

        public sealed partial class Builder : Java.Lang.Object
        {
            private readonly Context context;

            public Builder(Context context) { this.context = context; }

            public Builder AddApi(Api api) => this;

            public GoogleApiClient Build() => new GoogleApiClient(context);
        }
    }

    public partial interface IResult : Android.Runtime.IJavaObject
    {
        Statuses Status { get; }
    }

    public partial class PendingResult : Java.Lang.Object
    {
        private readonly IResult result;

        public PendingResult(IResult result) { this.result = result; }

        public void SetResultCallback<T>(Action<T> callback) where T : class, IResult
        {
            var value = (T)result;
            Android.OS.UiQueue.Post(() => callback(value));
        }
    }

    public sealed partial class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode) { StatusCode = statusCode; }

        public int StatusCode { get; }
        public bool IsSuccess => StatusCode == CommonStatusCodes.Success;
        /// <summary>
        /// This stub always answers false, even for ResolutionRequired. Android answers true when
        /// the status carries a resolution intent.
        /// </summary>
        public bool HasResolution => false;

        // Nothing to resolve on this device: Android does nothing when the status has no resolution.
        public void StartResolutionForResult(Activity activity, int requestCode) { }
    }

    public partial class CommonStatusCodes : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
    }
}
