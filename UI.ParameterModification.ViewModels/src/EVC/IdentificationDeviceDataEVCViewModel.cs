using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using System.Collections.Generic;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC
{
  #region

  #endregion

  /// <summary>
  /// Read-only view model for the pressure and temperature measuring ranges; nothing on this screen
  /// is saved or written.
  /// </summary>
  public class IdentificationDeviceDataEVCViewModel : ViewModelBase, IViewModelEVC
  {
    #region Fields

    /// <summary>
    /// The read continuous list.
    /// </summary>
    private readonly IList<string> readContinuousKeys = new List<string>();

    /// <summary>
    /// The one read once list.
    /// </summary>
    private readonly IList<string> readOnceKeys = new List<string>
      {
        RegKey.REG_P_MIN, RegKey.REG_P_MAX, RegKey.REG_TEMPERATURE_MEASRANGE_LO, RegKey.REG_TEMPERATURE_MEASRANGE_HI,RegKey.REG_PRESSURE_UNIT,RegKey.REG_TEMPERATURE_UNIT
      };

    /// <summary>
    /// The data provider.
    /// </summary>
    private readonly DataProvider dataProvider;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="IdentificationDeviceDataEVCViewModel"/> class.
    /// </summary>
    public IdentificationDeviceDataEVCViewModel()
    {
        // No meter reference is kept because this screen never writes.
        this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
        FillDataObjects();
    }

    #endregion
    #region Public Properties

    /// <summary>
    /// Gets a value indicating whether contains unwrittenchanges.
    /// </summary>
    public override bool ContainsUnwrittenChanges
    {
      get
      {
        // Always false, since no value on this screen can be edited.
        return false;
      }
    }

    /// <summary>
    /// Gets a value indicating whether contains writable values.
    /// </summary>
    public override bool ContainsWritableValues
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Gets or sets the Pmax.
    /// </summary>
    public ValueInfo Pmax { get; set; }

    /// <summary>
    /// Gets or sets the Pmin.
    /// </summary>
    public ValueInfo Pmin { get; set; }

    /// <summary>
    /// Gets or sets the Tmax.
    /// </summary>
    public ValueInfo Tmax { get; set; }

    /// <summary>
    /// Gets or sets the Tmin.
    /// </summary>
    public ValueInfo Tmin { get; set; }

    /// <summary>
    /// Gets or sets the selected user story.
    /// </summary>
    public string UserStoryName { get; set; }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// The commit changes.
    /// </summary>
    public override void CommitChanges()
    {

    }

    /// <summary>
    /// The start data binding.
    /// </summary>
    /// <param name="userStoryName">
    /// The user story name.
    /// </param>
    public override void StartDataBinding(string userStoryName)
    {
      dataProvider.StartDataBinding(userStoryName);
    }

    #endregion
    #region Methods

    /// <summary>
    /// The fill data objects.
    /// </summary>
    private void FillDataObjects()
    {
      this.Pmax = this.dataProvider.GetMeterValue(RegKey.REG_P_MAX);
      this.Pmin = this.dataProvider.GetMeterValue(RegKey.REG_P_MIN);
      // Tmax and Tmin map to the high and low ends of the temperature measuring range.
      this.Tmax = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_MEASRANGE_HI);
      this.Tmin = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_MEASRANGE_LO);
    }
  
		#endregion
	}
}
