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
  /// View model for gas composition, density, heating value, reference conditions, range check and
  /// compressibility settings, all editable.
  /// </summary>
  public class VolumeCorrectionCompressibilityEVCViewModel : ViewModelBase, IViewModelEVC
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
        RegKey.REG_EVC_ALGORITHM, RegKey.REG_EVC_XCO2, RegKey.REG_EVC_XH2, RegKey.REG_EVC_XN2, RegKey.REG_EVC_DENSITY_SOURCE ,RegKey.REG_EVC_DENSITY_BASE, RegKey.REG_EVC_RELATIVE_DENSITY, RegKey.REG_EVC_HEATVALUE, RegKey.REG_EVC_REFERENCE_CONDITIONS, RegKey.REG_EVC_COMPRESS_DEFAULT, RegKey.REG_EVC_RANGECHECK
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
    /// Initializes a new instance of the <see cref="VolumeCorrectionCompressibilityEVCViewModel"/> class.
    /// </summary>
    public VolumeCorrectionCompressibilityEVCViewModel()
    {
        // The key list here and the GetMeterValue calls in FillDataObjects must stay in step; a
        // key read but never fetched, or fetched but never read, breaks that pairing.
        this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
        this.meter = this.dataProvider.GetMeter();
        FillDataObjects();
    }

    #endregion
    #region Public Properties

    /// <summary>
    /// Gets or sets the CO2.
    /// </summary>
    public ValueInfo CO2 { get; set; }

    /// <summary>
    /// Gets or sets the CompressibilityReplacementValue.
    /// </summary>
    public ValueInfo Compressibility { get; set; }

    /// <summary>
    /// Gets or sets the CompressibilityAlgorithm.
    /// </summary>
    public ValueInfo CompressibilityAlgorithm { get; set; }

    /// <summary>
    /// Gets a value indicating whether contains unwrittenchanges.
    /// </summary>
    public override bool ContainsUnwrittenChanges
    {
      get
      {
        // True if any one of the eleven values differs from its saved state.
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
    /// Gets or sets the Densities Base.
    /// </summary>
    public ValueInfo DensityBase { get; set; }

    /// <summary>
    /// Gets or sets the Densities source.
    /// </summary>
    public ValueInfo DensitySource { get; set; }

    /// <summary>
    /// Gets or sets the H2.
    /// </summary>
    public ValueInfo H2 { get; set; }

    /// <summary>
    /// Gets or sets the HeatValue.
    /// </summary>
    public ValueInfo HeatValue { get; set; }

    /// <summary>
    /// Gets or sets the N2.
    /// </summary>
    public ValueInfo N2 { get; set; }

    /// <summary>
    /// Gets or sets the Reference Conditions.
    /// </summary>
    public ValueInfo ReferenceConditions { get; set; }

    /// <summary>
    /// Gets or sets the RelativeDensity.
    /// </summary>
    public ValueInfo RelativeDensity { get; set; }

    /// <summary>
    /// Gets or sets the RangeCheck.
    /// </summary>
    public ValueInfo RangeCheck { get; set; }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// The commit changes.
    /// </summary>
    public override void CommitChanges()
    {
      // Collected before saving so HasChanged still reflects the user's edits; values whose info
      // is not available are left out of the device write even if marked changed.
      var valueToWrite = this.writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();

      // Save runs for all entries, including ones not sent to the meter.
      foreach (var valueInfo in this.writeValues)
      {
        valueInfo.Save();
      }

      // Only keys in valueToWrite reach the device; an empty list means nothing changed.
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
      this.CompressibilityAlgorithm = this.dataProvider.GetMeterValue(RegKey.REG_EVC_ALGORITHM);
      this.RangeCheck = this.dataProvider.GetMeterValue(RegKey.REG_EVC_RANGECHECK);
      this.CO2 = this.dataProvider.GetMeterValue(RegKey.REG_EVC_XCO2);
      this.H2 = this.dataProvider.GetMeterValue(RegKey.REG_EVC_XH2);
      this.N2 = this.dataProvider.GetMeterValue(RegKey.REG_EVC_XN2);
      this.HeatValue = this.dataProvider.GetMeterValue(RegKey.REG_EVC_HEATVALUE);
      this.DensityBase = this.dataProvider.GetMeterValue(RegKey.REG_EVC_DENSITY_BASE);
      this.DensitySource = this.dataProvider.GetMeterValue(RegKey.REG_EVC_DENSITY_SOURCE);
      this.RelativeDensity = this.dataProvider.GetMeterValue(RegKey.REG_EVC_RELATIVE_DENSITY);
      this.ReferenceConditions = this.dataProvider.GetMeterValue(RegKey.REG_EVC_REFERENCE_CONDITIONS);
      this.Compressibility = this.dataProvider.GetMeterValue(RegKey.REG_EVC_COMPRESS_DEFAULT);

      // Anything not added to writeValues is shown but never saved, written or counted as a
      // change.
      this.writeValues.Add(this.CompressibilityAlgorithm);
      this.writeValues.Add(this.RangeCheck);
      this.writeValues.Add(this.CO2);
      this.writeValues.Add(this.H2);
      this.writeValues.Add(this.N2);
      this.writeValues.Add(this.HeatValue);
      this.writeValues.Add(this.DensityBase);
      this.writeValues.Add(this.DensitySource);
      this.writeValues.Add(this.RelativeDensity);
      this.writeValues.Add(this.ReferenceConditions);
      this.writeValues.Add(this.Compressibility);
    }

    #endregion
  }
}
