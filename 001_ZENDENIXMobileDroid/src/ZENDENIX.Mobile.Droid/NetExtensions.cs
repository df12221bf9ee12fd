/*
 * Tells whether a Uri uses the file scheme; a null Uri gives false.
 */
#region

using System;
using Uri = System.Uri;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class NetExtensions
	{
		public static bool IsFileScheme(this Uri uri)
		{
			if (uri == null)
				return false;

			return string.Equals(uri.Scheme, "file");
		}
	}
}
