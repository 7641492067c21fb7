/*
 * Child view that Communication places in its second panel for the RS485 I/O type. Its preview
 * text is the fixed localized RS485 label rather than a bound value.
 */
using Norvatec.FlowGate500.UI.ParameterModification.ViewModels;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
	public partial class CommunicationRS485 : IViewPreviewInfo
	{
		public CommunicationRS485()
		{
			this.InitializeComponent();
			// Hands the generated view model to the base class, as the other child views do.
			base.ViewModel = this.ViewModel;
		}

	    public string PreviewInformation
	    {
	        get { return ParameterChangeText.CommunicationRS485; }
	    }
	}
}
