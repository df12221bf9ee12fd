/*
 * Holds one report option choice as a text and value pair, shown together by ToString.
 */
namespace ZENDENIX.Mobile.Shared
{
    public class ReportConfigurationOptionChoice
    {
        public string Text { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            // A null part reads as empty, so a null Text with Value "5" gives ": 5".
            return Text + ": " + Value;
        }
    }
}
