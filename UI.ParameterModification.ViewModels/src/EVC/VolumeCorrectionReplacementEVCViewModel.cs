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
  /// View model for the substitute pressure, temperature and compressibility values; all three are
  /// editable and written back together on commit.
  /// </summary>
  public class VolumeCorrectionReplacementEVCViewModel : ViewModelBase, IViewModelEVC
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
        RegKey.REG_PRESSURE_DEFAULT, RegKey.REG_TEMPERATURE_DEFAULT, RegKey.REG_EVC_COMPRESS_DEFAULT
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
    /// Initializes a new instance of the <see cref="VolumeCorrectionReplacementEVCViewModel"/> class.
    /// </summary>
    public VolumeCorrectionReplacementEVCViewModel()
    {
        // The read-once keys must name every register that FillDataObjects asks for, or
        // GetMeterValue has nothing loaded for that key.
        this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
        this.meter = this.dataProvider.GetMeter();
        // FillDataObjects runs only after dataProvider exists, since it reads through it.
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

    /// <summary>
    /// Gets or sets the replacement pressure.
    /// </summary>
    public ValueInfo ReplacementPressure { get; set; }

    /// <summary>
    /// Gets or sets the replacement temperature.
    /// </summary>
    public ValueInfo ReplacementTemperature { get; set; }

    /// <summary>
		/// Gets or sets the replacement compressibility.
    /// </summary>
    public ValueInfo ReplacementCompressibility { get; set; }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// The commit changes.
    /// </summary>
    public override void CommitChanges()
    {
      // The key list is taken before Save runs, because HasChanged is read here and saving may
      // reset it; reordering these steps could send an empty list to the meter.
      var valueToWrite = this.writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();

      // Every value is saved, not only the changed ones, so the whole screen's state is kept in
      // step.
      foreach (var valueInfo in this.writeValues)
      {
        valueInfo.Save();
      }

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
      this.ReplacementPressure = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_DEFAULT);
      this.ReplacementTemperature = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_DEFAULT);
      this.ReplacementCompressibility = this.dataProvider.GetMeterValue(RegKey.REG_EVC_COMPRESS_DEFAULT);

      this.writeValues.Add(this.ReplacementPressure);
      this.writeValues.Add(this.ReplacementTemperature);
      this.writeValues.Add(this.ReplacementCompressibility);
    }
		#endregion
	}
}
