using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// The layout of a composite (multi-pane) fragment: its root layout and which fragment goes in which container
    /// </summary>
    public class CompositionContext
    {
        public CompositionContext()
        {
            LayoutContext = new List<Tuple<int, string>>();
        }

        public CompositionContext(int rootLayoutResourceId) : this()
        {
            RootLayoutResourceId = rootLayoutResourceId;
        }

        public int RootLayoutResourceId { get; set; }

        /// <summary>
        /// Container view id and full type name of the fragment placed in it
        /// </summary>
        public List<Tuple<int, string>> LayoutContext { get; set; }

        /// <summary>
        /// Returns the same instance so calls chain. Each call appends an entry, even if the
        /// container id is already used.
        /// </summary>
        public CompositionContext AddFragment<TFragment>(int containerResourceId) where TFragment : FragmentBase
        {
            LayoutContext.Add(Tuple.Create(containerResourceId, typeof(TFragment).FullName));
            return this;
        }
    }
}
