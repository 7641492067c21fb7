namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using UserInterface.ViewModelBase;
    using Domain.BusinessLogic.Meter;
    using Domain.BusinessLogic.Meter.Contracts;
    using GlobalNames = Infrastructure.GlobalNames;
    using UserInterface.ViewModel.Contracts;
    using System.Windows;

    /// <summary>
    /// Mediates between Data layer and the display settings view.
    /// </summary>
    public class SystemSettingsDisplayViewModel : ViewModelBase
    {
        private readonly DataProvider dataProvider;
        private IMeter meter;
        /// <summary>
        /// Display settings are read once and never polled, so this list stays empty.
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// The test command key is read once with the settings so TestLCD_CanExecute can look up
        /// its writability; it is not part of writeValues.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
                                                          {
                                                              GlobalNames.RegKey.REG_LCD_LANGUAGE,
                                                              GlobalNames.RegKey.REG_LCD_REGION,
                                                              GlobalNames.RegKey.REG_LCD_SWITCHOFF_TIME,
                                                              GlobalNames.RegKey.CMD_LCD_TEST,
                                                              GlobalNames.RegKey.REG_LCD_ITEM_LINE_1, 
                                                              GlobalNames.RegKey.REG_LCD_ITEM_LINE_2,
                                                              GlobalNames.RegKey.REG_COUNTER_DIGITS, 
                                                              GlobalNames.RegKey.REG_LCD_DATETIME_FORMAT
                                                          };
        private readonly IList<ValueInfo> writeValues = new List<ValueInfo>();

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemSettingsDisplayViewModel()
        {
            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
            // FillDataObjects needs the data provider, so it runs after the provider is created;
            // the meter is fetched afterwards and is not used while filling.
            FillDataObjects();
            meter = dataProvider.GetMeter();
        }

        /// <summary>
        /// True if any of the writable values has changed.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            // Covers only the seven settings in writeValues, so the test command never counts as
            // an unwritten change.
            get { return writeValues.Any(valueInfo => valueInfo.HasChanged()); }
        }

        /// <summary>
        /// True if any of the values is writable.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                return writeValues.Any(valueInfo => valueInfo.IsWritable);
            }
        }

        public ValueInfo CounterDigits { get; set; }

        public ValueInfo DisplayLine1 { get; set; }

        public ValueInfo DisplayLine2 { get; set; }

        /// <summary>
        /// Gets the language.
        /// </summary>
        /// <value>
        /// The language of the display.
        /// </value>
        public ValueInfo LcdLanguage { get; set; }

        /// <summary>
        ///  Gets the region.
        /// </summary>
        /// <value>
        /// The display region.
        /// </value>
        public ValueInfo LcdRegion { get; set; }

        public ValueInfo LCDDateTimeFormat { get; set; }

        /// <summary>
        /// Gets the switch off time.
        /// </summary>
        /// <value>
        /// The switch off time of the display.
        /// </value>
        public ValueInfo LcdSwitchOffTime { get; set; }

        /// <summary>
        /// Used for binding to GUI
        /// </summary>
        public bool TestLCD_CanExecute
        {
            // In the designer there is no meter data, so the test button is enabled there;
            // otherwise it is enabled only when values are loaded and the test command key is
            // writable.
            get { return DesignerProperties.GetIsInDesignMode(this) || meter.Values != null && meter.Values[GlobalNames.RegKey.CMD_LCD_TEST].IsWritable; }
        }

        /// <summary>
        /// Saves the changed values and writes them to the meter.
        /// </summary>
        public override void CommitChanges()
        {
            // The changed keys are collected before any Save call, since HasChanged is read here
            // and Save may reset that state; moving this line below the saves could leave the list
            // empty and nothing would be written.
            var parameter = writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();

            LcdLanguage.Save();
            LcdRegion.Save();
            LcdSwitchOffTime.Save();
            DisplayLine1.Save();
            DisplayLine2.Save();
            CounterDigits.Save();
            LCDDateTimeFormat.Save();

            // Only keys that were available and changed are sent, so an unchanged setting is never
            // written; if nothing changed, an empty list is passed.
            meter.WriteValues(parameter);
        }

        /// <summary>
        /// Initializes the Databinding
        /// </summary>
        /// <param name="userStoryName">The name of the user story.</param>
        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
        }

        /// <summary>
        /// Start Lcd Test
        /// </summary>
        public void StartLcdTest()
        {
            meter.StartLcdTest();
        }

        /// <summary>
        /// Fill the view model values.
        /// </summary>
        private void FillDataObjects()
        {
            // Each key fetched here must also be in readOnceKeys, or the provider has no value to
            // bind for it.
            LcdSwitchOffTime = dataProvider.GetMeterValue(GlobalNames.RegKey.REG_LCD_SWITCHOFF_TIME);
            LcdLanguage = dataProvider.GetMeterValue(GlobalNames.RegKey.REG_LCD_LANGUAGE);
            LcdRegion = dataProvider.GetMeterValue(GlobalNames.RegKey.REG_LCD_REGION);
            DisplayLine1 = dataProvider.GetMeterValue(GlobalNames.RegKey.REG_LCD_ITEM_LINE_1);
            DisplayLine2 = dataProvider.GetMeterValue(GlobalNames.RegKey.REG_LCD_ITEM_LINE_2);
            CounterDigits = dataProvider.GetMeterValue(GlobalNames.RegKey.REG_COUNTER_DIGITS);
            LCDDateTimeFormat = dataProvider.GetMeterValue(GlobalNames.RegKey.REG_LCD_DATETIME_FORMAT);

            // Every property added here is saved in CommitChanges and counted by the change and
            // writability checks; a new setting needs an entry in all three places.
            writeValues.Add(LcdLanguage);
            writeValues.Add(LcdRegion);
            writeValues.Add(LcdSwitchOffTime);
            writeValues.Add(DisplayLine1);
            writeValues.Add(DisplayLine2);
            writeValues.Add(CounterDigits);
            writeValues.Add(LCDDateTimeFormat);
        }
    }
}
