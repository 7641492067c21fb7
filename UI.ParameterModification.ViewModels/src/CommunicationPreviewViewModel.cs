namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel for the CommunicationPreview-View
    /// The preview contains all values which have no representation in the other parameter views.
    /// </summary>
    public class CommunicationPreviewViewModel : ViewModelContainerBase
    {
        /// <summary>
        /// DataProvider for all data of the view
        /// </summary>
        private DataProvider dataProvider;

        //// store all continuous keys which value must be read continuously
        private IList<string> readContinuousKeys = new List<string>();

        //// store all keys which value must only be read once
        private IList<string> readOnceKeys = new List<string>
                                                {
                                                    RegKey.REG_DIGITALIO_FAKTOR_AKT
                                                };

        /// <summary>
        /// Initializes a new instance of the CommunicationPreviewViewModel class.
        /// </summary>
        public CommunicationPreviewViewModel()
        {
            // This view has no write list; it only reads the current factor for display.
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.FillDataObjects();
        }

        /// <summary>
        /// Gets or sets a RegisterAndValuesInfo for the Value for MeterFactor
        /// </summary>
        public ValueInfo MeterFactor { get; set; }

        /// <summary>
        /// <para>
        /// Starts the dataprovider for the user story.
        /// Start the data binding for all read only values.
        /// </para>
        /// </summary>
        /// <param name="userStoryName">
        /// <para>
        /// Name of the user story.
        /// </para>
        /// </param>
        public override void StartDataBinding(string userStoryName)
        {
            // The base binding runs first so the refreshed value is fetched through a started
            // provider, then FinalizeDataBinding completes the container's binding.
            base.StartDataBinding(userStoryName);
            this.FillDataObjects();
            this.FinalizeDataBinding();
        }

        /// <summary>
        /// Replaces the cached value on each call; nothing is accumulated.
        /// </summary>
        private void FillDataObjects()
        {
            // cache all value objects
            this.MeterFactor = this.dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_FAKTOR_AKT, false, false);
        }
    }
}
