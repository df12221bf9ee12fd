/*
 * Category of user feedback, numbered 1 through 3 with no zero member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum MobileFeedbackType
    {
        Suggestion = 1,
        Problem = 2,
        Compliment = 3
    }
}
