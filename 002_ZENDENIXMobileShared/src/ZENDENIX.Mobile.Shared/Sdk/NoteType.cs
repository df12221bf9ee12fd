/*
 * Note kinds numbered 1 through 6, with no zero member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum NoteType
    {
        Photo = 1,
        TextNote = 2,
        VoiceMemo = 3,
        Device = 4,
        Server = 5,
        Local = 6
    }
}
