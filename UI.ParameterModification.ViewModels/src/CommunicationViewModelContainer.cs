/*
 * Groups the communication views and records the I/O feature set reported by the meter's device
 * type key. Its DataProvider gets empty key lists and serves only to reach the meter.
 * StartDataBinding runs the base binding first and then stores IOFeatures in IOType.
 */
namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;

    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    using DeviceTypeKey = Norvatec.FlowGate500.Driver.Contracts.DeviceTypeKey;

    public class CommunicationViewModelContainer : ViewModelContainerBase
    {
        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string>();
        private readonly IList<string> readOnceKeys = new List<string>();

        public CommunicationViewModelContainer()
        {
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
        }

        public DeviceTypeKey.IOTypeFeature IOType { get; set; }

        public override void StartDataBinding(string userStoryName)
        {
            base.StartDataBinding(userStoryName);
            // Before StartDataBinding, IOType holds the enum's default value.
            this.IOType = this.dataProvider.GetMeter().GetCacheDeviceTypeKey().IOFeatures;
        }
    }
}
