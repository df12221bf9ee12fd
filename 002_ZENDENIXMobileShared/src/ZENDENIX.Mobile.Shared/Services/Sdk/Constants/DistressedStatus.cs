namespace ZENDENIX.Mobile.Shared.Sdk
{
   public enum DistressedStatus
    {
        /// <summary>
        /// The not assigned value
        /// </summary>
        NotAssigned = 0,
        /// <summary>
        /// The regular
        /// </summary>
        NonDistressed = 1,
        /// <summary>
        /// The pre-foreclosure status
        /// </summary>
        PreForeclosure = 2,
        /// <summary>
        /// The foreclosure status
        /// </summary>
        Foreclosure = 3,
        /// <summary>
        /// The foreclosed (REO) status
        /// </summary>
        Foreclosed = 4,
        /// <summary>
        /// The unknown from checking a string and couldn't check given below enum.
        /// </summary>
        Unknown = -1,
    }
}
