/*
 * Small volume corrector panel. The pressure, temperature, conversion factor, compressibility and
 * base flow rate displays are each bound to a register key's meter value through
 * OverviewValues.Bind, and StartDataBinding starts the returned provider under the user story's
 * name.
 */
using System.Collections.Generic;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Overview
{
    /// <summary>
    /// Interaction logic for OverviewEVCVolumeCorrectorSmallView.xaml
    /// </summary>
    public partial class OverviewEVCVolumeCorrectorSmallView : ChildViewBase
    {
        private readonly DataProvider dataProvider;

        public OverviewEVCVolumeCorrectorSmallView()
        {
            InitializeComponent();

            // Pressure and temperature use the same keys as the measurement panels. Each Bind call
            // still creates its own provider, so each panel's StartDataBinding starts only its own
            // set of keys.
            dataProvider = OverviewValues.Bind(new Dictionary<ValueInfoDisplay, string>
                                                   {
                                                       { Pressure, RegKey.REG_PRESSURE_AKT },
                                                       { Temperature, RegKey.REG_TEMPERATURE_AKT },
                                                       { ConversionFactor, RegKey.REG_EVC_CONVERSION_FACTOR },
                                                       { Compressibility, RegKey.REG_EVC_COMPRESSIBILITY },
                                                       { FlowRateBase, RegKey.REG_EVC_FLOWRATE_BASE },
                                                   });
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
        }
    }
}
