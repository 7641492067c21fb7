namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC
{
    using System.Collections.Generic;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel of <see cref="VolumeCorrectionEVCPreviewView"/>
    /// </summary>
    public class VolumeCorrectionEVCPreviewViewModel : ViewModelBase, IViewModelEVC
    {
        #region Fields

        private readonly DataProvider dataProvider;

        /// <summary>
        /// Defines the object that contains the keys of the values which should be read continuously.
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// Defines the object that contains the keys of the values which should be read just one time.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
                                                          {
                                                              RegKey.REG_EVC_ALGORITHM
                                                          };

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeCorrectionEVCPreviewViewModel"/> class.
        /// </summary>
        public VolumeCorrectionEVCPreviewViewModel()
        {
            // init the data provider
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);

            this.FillDataObjects();
        }

        #endregion Constructors and Destructors

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether ViewModel contains uncommited changes.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // This is a read-only preview, so nothing is ever reported as changed.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether ViewModel contains writeable values.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                // No writable values means the screen offers no commit buttons.
                return false;
            }
        }

        /// <summary>
        /// Gets or sets EVCAlgorithm.
        /// </summary>
        public ValueInfo EVCAlgorithm { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Commits all unwritten changes into meter.
        /// </summary>
        public override void CommitChanges()
        {
        }

        /// <summary>
        /// Forces the viewmodel to load all data from meter again.
        /// </summary>
        /// <param name="userStoryName">
        /// Username UserStory is started with.
        /// </param>
        public override void StartDataBinding(string userStoryName)
        {
            // Rebinding refetches the algorithm value. Nothing is added to any list, so repeated
            // calls do not accumulate.
            this.dataProvider.StartDataBinding(userStoryName);
            this.FillDataObjects();
        }

        #endregion Public Methods

        #region Methods

        /// <summary>
        /// Fills the dataobjects with meterobjects.
        /// </summary>
        private void FillDataObjects()
        {
            // The single read-once key. The value is only displayed and never written back.
            this.EVCAlgorithm = this.dataProvider.GetMeterValue(RegKey.REG_EVC_ALGORITHM);
        }

        #endregion Methods
    }
}
