using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC
{
  #region

  #endregion

  /// <summary>
  /// View model for base conditions, calculation interval, units and pressure offset; unit and
  /// offset changes set RequiresRestart.
  /// </summary>
  public class VolumeCorrectionGeneralEVCViewModel : ViewModelBase, IViewModelEVC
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
      RegKey.REG_EVC_NORM_PRESSURE,
      RegKey.REG_EVC_NORM_TEMPERATURE,
      RegKey.REG_EVC_UPDATERATE,
      RegKey.REG_PRESSURE_UNIT,
      RegKey.REG_TEMPERATURE_UNIT,       
      RegKey.REG_EVC_UNIT_ENERGY,
      RegKey.REG_PRESSURE_OFFSET
    };

    /// <summary>
    /// The data provider.
    /// </summary>
    private readonly DataProvider dataProvider;

    /// <summary>
    /// The meter.
    /// </summary>
    private IMeter meter;

    /// <summary>
    /// The write list.
    /// </summary>
    private IList<ValueInfo> writeValues = new List<ValueInfo>();

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="VolumeCorrectionGeneralEVCViewModel"/> class.
    /// </summary>
    public VolumeCorrectionGeneralEVCViewModel()
    {
        this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
        this.meter = this.dataProvider.GetMeter();
        FillDataObjects();
    }

    #endregion
    #region Public Properties

    /// <summary>
    /// Gets or sets the base pressure.
    /// </summary>
    public ValueInfo BasePressure { get; set; }

    /// <summary>
    /// Gets or sets the base temperature.
    /// </summary>
    public ValueInfo BaseTemperature { get; set; }

    /// <summary>
    /// Gets or sets the calculation interval.
    /// </summary>
    public ValueInfo CalculationInterval { get; set; }

    /// <summary>
    /// Gets a value indicating whether contains unwrittenchanges.
    /// </summary>
    public override bool ContainsUnwrittenChanges
    {
      get
      {
        return this.writeValues.Any(x => x.HasChanged());
      }
    }

    /// <summary>
    /// Gets a value indicating whether contains writable values.
    /// </summary>
    public override bool ContainsWritableValues
    {
      get
      {
        return this.writeValues.Any(x => x.IsWritable);
      }
    }

    public ValueInfo EVCUnitEnergy { get; set; }

    /// <summary>
    /// Gets or sets the Pressure Offset.
    /// </summary>
    public ValueInfo PressureOffset { get; set; }

    /// <summary>
    /// Gets or sets the pressure unit.
    /// </summary>
    public ValueInfo PressureUnit { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a restart is needed or not.
    /// </summary>
    public bool RequiresRestart { get; set; }

    /// <summary>
    /// Gets or sets the temperature unit.
    /// </summary>
    public ValueInfo TemperatureUnit { get; set; }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// The commit changes.
    /// </summary>
    public override void CommitChanges()
    {
      // Taken before Save runs so the changed flags still hold the user's edits.
      var valueToWrite = this.writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();

      // Handle requires restart flag, do not notify here about a restart (is done by PM already)
      if (this.PressureUnit.HasChanged()
          || this.TemperatureUnit.HasChanged()  || this.EVCUnitEnergy.HasChanged() || this.PressureOffset.HasChanged())
      {
        // Only sets the flag; the restart notice itself is not raised in this method.
        this.RequiresRestart = true;
      }

      foreach (var valueInfo in this.writeValues)
      {
        valueInfo.Save();
      }

      // Values are saved locally first, then the changed keys are sent to the meter.
      this.meter.WriteValues(valueToWrite);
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
      // Each key fetched here is also in readOnceKeys; a new setting needs both entries plus a
      // writeValues entry.
      this.BasePressure = this.dataProvider.GetMeterValue(RegKey.REG_EVC_NORM_PRESSURE);
      this.PressureOffset = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_OFFSET);
      this.BaseTemperature = this.dataProvider.GetMeterValue(RegKey.REG_EVC_NORM_TEMPERATURE);
      this.CalculationInterval = this.dataProvider.GetMeterValue(RegKey.REG_EVC_UPDATERATE);
      this.PressureUnit = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_UNIT);
      this.TemperatureUnit = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_UNIT);
      this.EVCUnitEnergy = this.dataProvider.GetMeterValue(RegKey.REG_EVC_UNIT_ENERGY);

     // Base pressure, base temperature and calculation interval are written but do not trigger a
     // restart.
     this.writeValues.Add(this.BasePressure);
     this.writeValues.Add(this.PressureOffset);
     this.writeValues.Add(this.BaseTemperature);
     this.writeValues.Add(this.CalculationInterval);
     this.writeValues.Add(this.PressureUnit);
     this.writeValues.Add(this.TemperatureUnit);
     this.writeValues.Add(this.EVCUnitEnergy);

    }

    #endregion
  }
}
