namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A value with the text that describes it
    /// </summary>
    public class NameValuePair<T>
    {
        /// <summary>
        /// Display text only; nothing here ties it to Value.
        /// </summary>
        public string Description { get; set; }

        public T Value { get; set; }
    }
}
