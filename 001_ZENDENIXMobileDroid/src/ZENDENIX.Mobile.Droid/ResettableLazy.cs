using System;
using System.Threading;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A lazily made value that can be dropped, to be made again on next use
    /// </summary>
    public class ResettableLazy<T>
    {
        /// <summary>
        /// The factory and mode are kept so that Reset can build a new Lazy that behaves like the
        /// first one.
        /// </summary>
        private readonly Func<T> valueFactory;
        private readonly LazyThreadSafetyMode mode;
        private Lazy<T> lazy;

        public ResettableLazy(Func<T> valueFactory, LazyThreadSafetyMode mode)
        {
            this.valueFactory = valueFactory;
            this.mode = mode;
            lazy = new Lazy<T>(valueFactory, mode);
        }

        public T Value => lazy.Value;

        public void Reset()
        {
            // The next read of Value runs the factory again. Values already read from the old Lazy
            // are not affected.
            lazy = new Lazy<T>(valueFactory, mode);
        }
    }
}
