using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    ///     Represents the arguments needed to determine the active step of the report wizard.
    /// </summary>
    public class ReportWizardStepArgs
    {
        /// <summary>
        ///     Gets or sets the total number of steps in the wizard.
        /// </summary>
        public int TotalSteps { get; set; }

        /// <summary>
        ///     Gets or sets the index of the active step.
        /// </summary>
        public int ActiveStepIndex { get; set; }

        /// <summary>
        ///     Gets or sets the name of the currently selected report type.
        /// </summary>
        public string SelectedTypeName { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the report is for a comp analysis.
        /// </summary>
        public bool IsCompAnalysis { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the report is for a buyer tour.
        /// </summary>
        public bool IsBuyerTour { get; set; }

        /// <summary>
        ///     Gets or sets the total number of properties in the report.
        /// </summary>
        public int PropertyCount { get; set; }

        /// <summary>
        ///     Gets the title of the first step in the report wizard.
        ///     Returns a string indicating the selected report type or a prompt to choose one.
        /// </summary>
        public string Step1
        {
            get
            {
                // description of step 1
                if (string.IsNullOrEmpty(SelectedTypeName))
                {
                    return "Pick a{0}Report...".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
                }

                // format differently for tablet
                return ScreenHelper.IsTablet ? SelectedTypeName.Replace(" ", "\n") : SelectedTypeName;
            }
        }

        /// <summary>
        ///     Gets the title of the second step in the report wizard.
        ///     Returns a string indicating the current selection and step for the report type.
        /// </summary>
        public string Step2
        {
            get
            {
                // description of step 2 based on whether or not it's a comp analysis
                if (IsCompAnalysis)
                {
                    return "Confirm{0}Home Facts".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
                }

                // description of step 2 based on whether or not it's a buyer tour
                if (IsBuyerTour)
                {
                    // show either step one or two
                    return ActiveStepIndex >= 2 ? "{0} Properties Added".WithFormat(PropertyCount) : "Add{0}Properties".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
                }

                return ActiveStepIndex <= 2 ? "Pick data\nto include..." : "Data{0}Selected".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
            }
        }

        /// <summary>
        ///     Gets the title of the third step in the report wizard.
        ///     Returns a string indicating the current selection or ordering, depending on the report type.
        /// </summary>
        public string Step3
        {
            get
            {
                // description of step 3 based on whether or not it's a comp analysis
                if (IsCompAnalysis)
                {
                    return ActiveStepIndex >= 3 ? "{0} Comps Added".WithFormat(PropertyCount) : "Add{0}Comps".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
                }

                // description of step 3 based on whether or not it's a buyer tour
                if (IsBuyerTour)
                {
                    return "Confirm{0}Properties".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
                }

                return "Report{0}Delivery".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
            }
        }

        /// <summary>
        ///     Gets the title of the fourth step in the report wizard.
        ///     Returns a string indicating the final confirmation for comp analysis or data selection for buyer tours.
        /// </summary>
        public string Step4
        {
            get
            {
                if (IsCompAnalysis)
                {
                    return "Confirm{0}Comps".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
                }

                // description of step 4 based on whether or not it's a buyer tour
                if (IsBuyerTour)
                {
                    return ActiveStepIndex <= 4 ? "Pick data\nto include..." : "Data{0}Selected".WithFormat(ScreenHelper.IsTablet ? "\n" : " ");
                }

                return "";
            }
        }

        /// <summary>
        ///     Gets the title of the fifth step in the report wizard.
        ///     Returns a string indicating the report delivery method for comp analyses and buyer tours.
        /// </summary>
        public string Step5 => IsCompAnalysis || IsBuyerTour ? "Report{0}Delivery".WithFormat(ScreenHelper.IsTablet ? "\n" : " ") : "";

        /// <summary>
        ///     Gets the title of the currently active step in the report wizard.
        ///     Returns the active step's title based on the current step index.
        /// </summary>
        public string ActiveStep
        {
            get
            {
                return ActiveStepIndex switch
                {
                    1 => Step1,
                    2 => Step2,
                    3 => Step3,
                    4 => Step4,
                    5 => Step5,
                    _ => ""
                };
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the first step in the report wizard is visible.
        ///     Returns true if the total number of steps is greater than or equal to 1.
        /// </summary>
        public bool Step1IsVisible => TotalSteps >= 1;

        /// <summary>
        ///     Gets a value indicating whether the first step text is visible.
        ///     Returns true if the screen is a tablet and the screen is in landscape mode or the step is active.
        /// </summary>
        public bool Step1TextIsVisible => ScreenHelper.IsTablet && (ActiveStepIndex == 1 || ScreenHelper.IsLandscape);

        /// <summary>
        ///     Gets a value indicating whether the second step in the report wizard is visible.
        ///     Returns true if the total number of steps is greater than or equal to 2.
        /// </summary>
        public bool Step2IsVisible => TotalSteps >= 2;

        /// <summary>
        ///     Gets a value indicating whether the second step text is visible.
        ///     Returns true if the screen is a tablet and the step is either the active step or the screen is in landscape mode.
        /// </summary>
        public bool Step2TextIsVisible => ScreenHelper.IsTablet && ActiveStepIndex != 1 && (ActiveStepIndex == 2 || ScreenHelper.IsLandscape);

        /// <summary>
        ///     Gets a value indicating whether the third step in the report wizard is visible.
        ///     Returns true if the total number of steps is greater than or equal to 3.
        /// </summary>
        public bool Step3IsVisible => TotalSteps >= 3;

        /// <summary>
        ///     Gets a value indicating whether the third step text is visible.
        ///     Returns true if the screen is a tablet and the step is either the active step or the screen is in landscape mode.
        /// </summary>
        public bool Step3TextIsVisible => ScreenHelper.IsTablet && ActiveStepIndex != 1 && (ActiveStepIndex == 3 || ScreenHelper.IsLandscape);

        /// <summary>
        ///     Gets a value indicating whether the fourth step in the report wizard is visible.
        ///     Returns true if the total number of steps is greater than or equal to 4.
        /// </summary>
        public bool Step4IsVisible => TotalSteps >= 4;

        /// <summary>
        ///     Gets a value indicating whether the fourth step text is visible.
        ///     Returns true if the screen is a tablet and the step is either the active step or the screen is in landscape mode.
        /// </summary>
        public bool Step4TextIsVisible => ScreenHelper.IsTablet && ActiveStepIndex != 1 && (ActiveStepIndex == 4 || ScreenHelper.IsLandscape);

        /// <summary>
        ///     Gets a value indicating whether the fifth step in the report wizard is visible.
        ///     Returns true if the total number of steps is greater than or equal to 5.
        /// </summary>
        public bool Step5IsVisible => TotalSteps >= 5;

        /// <summary>
        ///     Gets a value indicating whether the fifth step text is visible.
        ///     Returns true if the screen is a tablet and the step is either the active step or the screen is in landscape mode.
        /// </summary>
        public bool Step5TextIsVisible => ScreenHelper.IsTablet && ActiveStepIndex != 1 && (ActiveStepIndex == 5 || ScreenHelper.IsLandscape);
    }
}
