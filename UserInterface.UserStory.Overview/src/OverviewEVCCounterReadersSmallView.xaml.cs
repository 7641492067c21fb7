/*
 * Small EVC counter panel showing the two counters of the plain counter panel plus three more.
 * Each display is bound through OverviewValues.Bind to its register key's meter value, and
 * StartDataBinding hands the user story's name to the returned provider.
 */
using System.Collections.Generic;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Overview
{
    /// <summary>
    /// Interaction logic for OverviewEVCCounterReadersSmallView.xaml
    /// </summary>
    public partial class OverviewEVCCounterReadersSmallView : ChildViewBase
    {
        private readonly DataProvider dataProvider;

        public OverviewEVCCounterReadersSmallView()
        {
            InitializeComponent();

            // All five keys go to a single provider, so the one StartDataBinding call covers every
            // display. Each display needs its own entry, because a display can hold only one key.
            dataProvider = OverviewValues.Bind(new Dictionary<ValueInfoDisplay, string>
                                                   {
                                                       { CounterVm, RegKey.REG_COUNTER_VM },
                                                       { CounterVms, RegKey.REG_COUNTER_VMS },
                                                       { CounterVb, RegKey.REG_COUNTER_VB },
                                                       { CounterVbs, RegKey.REG_COUNTER_VBS },
                                                       { CounterVbt, RegKey.REG_COUNTER_VBT },
                                                   });
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
        }
    }
}
