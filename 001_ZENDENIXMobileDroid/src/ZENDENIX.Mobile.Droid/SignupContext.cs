namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// What the user entered in the sign-up wizard, step by step
    /// </summary>
    public class SignupContext
    {
        public SignupStep1Model Step1 { get; set; } = new SignupStep1Model();

        public SignupStep2Model Step2 { get; set; } = new SignupStep2Model();

        public SignupStep3Model Step3 { get; set; } = new SignupStep3Model();

        public SignupStep4Model Step4 { get; set; } = new SignupStep4Model();

        /// <summary>
        /// Takes over the steps passed in again (e.g. by a new intent)
        /// </summary>
        public void Update(SignupContext data)
        {
            // Null data leaves all steps as they are.
            if (data == null)
            {
                return;
            }

            // A null step keeps the current model, so the steps are never null after Update.
            Step1 = data.Step1 ?? Step1;
            Step2 = data.Step2 ?? Step2;
            Step3 = data.Step3 ?? Step3;
            Step4 = data.Step4 ?? Step4;
        }
    }
}
