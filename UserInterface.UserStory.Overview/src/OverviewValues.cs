using System.Collections.Generic;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Overview
{
    /// <summary>
    /// Hands each display of an overview panel the meter value of its register key; the keys are
    /// read continuously once the panel's data binding starts.
    /// </summary>
    internal static class OverviewValues
    {
        public static DataProvider Bind(IDictionary<ValueInfoDisplay, string> displays)
        {
            var dataProvider = new DataProvider(new List<string>(), displays.Values);

            foreach (var display in displays)
            {
                display.Key.DataContext = dataProvider.GetMeterValue(display.Value, true);
            }

            return dataProvider;
        }
    }
}
