namespace ZENDENIX.Mobile.Droid
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// A new array: the first bytes followed by the second.
        /// </summary>
        public static byte[] Concat(this byte[] first, byte[] second)
        {
            // Neither array may be null. Three bytes followed by two give a five-byte result.
            var result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }
    }
}
