/*
 * Live measurement panel of the plain overview with four displays. OverviewValues.Bind gives each
 * display its register key's meter value as data context, and StartDataBinding hands the user
 * story's name to the returned provider.
 */
using System.Collections.Generic;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Overview
{
    /// <summary>
    /// Interaction logic for OverviewMeasurementReadings.xaml
    /// </summary>
    public partial class OverviewMeasurementReadings : ChildViewBase
    {
        private readonly DataProvider dataProvider;

        public OverviewMeasurementReadings()
        {
            InitializeComponent();

            // Bind builds the provider from the keys alone and sets each display's data context
            // once, here in the constructor. StartDataBinding works only on the provider.
            dataProvider = OverviewValues.Bind(new Dictionary<ValueInfoDisplay, string>
                                                   {
                                                       { FlowRate, RegKey.REG_FLOWRATE_ACTUAL },
                                                       { GasVelocity, RegKey.REG_GASVELOCITY },
                                                       { Pressure, RegKey.REG_PRESSURE_AKT },
                                                       { Temperature, RegKey.REG_TEMPERATURE_AKT },
                                                   });
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
        }
    }
}
