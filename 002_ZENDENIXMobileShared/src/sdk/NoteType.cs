namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum NoteType
    {
        Photo = 1,
        TextNote = 2,
        VoiceMemo = 3,
        Device = 4,
        Server = 5,
        Local = 6,
        PVAssessment = 7,
        Loan = 8,
        Other = 9
    }
}
