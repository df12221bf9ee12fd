/*
 * Numbering starts at 1, so default(ContentType), which is 0, matches no named member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ContentType
    {
        Text = 1,
        AudioMp3 = 2,
        ImageJpg = 3,
        ImageGif = 4,
        ImagePng = 5,
        AudioMp4 = 6,
        AudioWav = 7,
        AudioThreeGpp = 8,
        MultiPartFormData = 9,
    }
}
