/*
 * Names an option by Id and OptionType; ToString gives, for example, "12: Section".
 */
namespace ZENDENIX.Mobile.Shared
{
    public class ReportConfigurationVisibilityDependency
    {
        public int Id { get; set; }
        public ReportConfigurationOptionType OptionType { get; set; }

        public override string ToString()
        {
            return Id + ": " + OptionType;
        }
    }
}
