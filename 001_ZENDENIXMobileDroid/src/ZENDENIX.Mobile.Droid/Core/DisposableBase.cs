using System;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Base of the disposable classes: Dispose(bool) runs once, from Dispose() or the finalizer
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        ~DisposableBase()
        {
            Dispose(false);
        }

        protected bool Disposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            Disposed = true;
        }
    }
}
