namespace ZENDENIX.Mobile.Droid
{
	public static class StringFormatExtensions
	{
		/// <summary>
		/// string.Format with this string as the format
		/// </summary>
		public static string WithFormat(this string format, params object[] args)
		{
			// string.Format throws FormatException when a placeholder index exceeds the number of
			// arguments.
			return string.Format(format, args);
		}
	}
}
