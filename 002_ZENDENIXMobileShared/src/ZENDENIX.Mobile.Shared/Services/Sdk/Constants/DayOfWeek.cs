/*
 * Days are numbered implicitly, with Sunday as 0 and Saturday as 6.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum DayOfWeek
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }
}
