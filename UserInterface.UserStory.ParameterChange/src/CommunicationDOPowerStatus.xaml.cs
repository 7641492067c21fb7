/*
 * Child view that Communication places in its first panel for the RS485, NF, Encoder and HF I/O
 * types. Its preview text joins a localized power supply label and DigitalIOStatus1's value.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
using ViewModel = Norvatec.FlowGate500.UI.ParameterModification.ViewModels.CommunicationDOPowerStatusViewModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
	/// <summary>
	/// Interaction logic for CommunicationDOPowerStatus.xaml
	/// </summary>
	public partial class CommunicationDOPowerStatus : IViewPreviewInfo
	{
		public CommunicationDOPowerStatus()
		{
			this.InitializeComponent();
			base.ViewModel = this.ViewModel;
		}

		public string PreviewInformation
		{
			get
			{
			    // For example, the result is the label, then " / ", then the value; a null value
			    // adds nothing after " / ".
			    return ParameterChangeText.CommunicationPowerSupply + " / " + this.DigitalIOStatus1.Value;
			}
		}
	}
}
