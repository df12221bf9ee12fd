// Stand-in for Android.Text.TextPaint and InputTypes (Mono.Android).
using System;

namespace Android.Text
{
    public partial class TextPaint : Android.Graphics.Paint
    {
    }

    [Flags]
    public enum InputTypes
    {
        /// <summary>
        /// Fewer members than Android's InputTypes; those present keep Android's values.
        /// </summary>
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        NumberFlagDecimal = 8192,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
    }
}
