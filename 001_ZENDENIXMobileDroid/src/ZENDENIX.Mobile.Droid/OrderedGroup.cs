/*
 * Bundles fetch and populate callbacks, each given the group itself, with a loaded flag and data.
 */
using System;

namespace ZENDENIX.Mobile.Droid
{
    public class OrderedGroup
    {
        public Action<OrderedGroup> Get { get; set; }
        public Action<OrderedGroup> Populate { get; set; }
        public bool Loaded { get; set; }
        public object Data { get; set; }
    }
}
