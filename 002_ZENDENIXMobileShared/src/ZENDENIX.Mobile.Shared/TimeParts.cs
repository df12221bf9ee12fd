namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// A time of day as written in an open house time range ("1", "1pm", "1:30PM", "13:30").
    /// </summary>
    public class TimeParts
    {
        public int Hour { get; set; }

        public int Minute { get; set; }

        /// <summary>
        /// "am", "pm", or empty when the text did not say.
        /// </summary>
        public string TimeOfDay { get; set; }

        public bool IsValid { get; set; }

        public override string ToString()
        {
            // The minute is padded to two digits: Hour 1, Minute 5 and TimeOfDay "pm" give
            // "1:05pm".
            return $"{Hour}:{Minute:00}{TimeOfDay}";
        }
    }
}
