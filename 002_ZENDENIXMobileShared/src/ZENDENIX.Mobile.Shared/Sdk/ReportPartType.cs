/*
 * Report part kinds numbered 1 through 4, with no zero member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ReportPartType
    {
        Section = 1,
        Element = 2,
        SubElement = 3,
        PdfMergeFile = 4
    }
}
