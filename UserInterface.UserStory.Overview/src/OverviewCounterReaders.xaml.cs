/*
 * Shows two counter values. Each display is paired with a register key, and OverviewValues.Bind
 * sets each display's data context to that key's meter value. Bind returns the provider that
 * StartDataBinding later starts under the user story's name.
 */
using System.Collections.Generic;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Overview
{
    /// <summary>
    /// Interaction logic for OverviewCounterReaders.xaml
    /// </summary>
    public partial class OverviewCounterReaders : ChildViewBase
    {
        private readonly DataProvider dataProvider;

        public OverviewCounterReaders()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which fills the display fields. A display listed
            // twice would make the dictionary initializer throw.
            dataProvider = OverviewValues.Bind(new Dictionary<ValueInfoDisplay, string>
                                                   {
                                                       { CounterVm, RegKey.REG_COUNTER_VM },
                                                       { CounterVms, RegKey.REG_COUNTER_VMS },
                                                   });
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
        }
    }
}
