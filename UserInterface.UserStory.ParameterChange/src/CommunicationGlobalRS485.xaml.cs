/*
 * Global RS485 panel that Communication keeps in its child list for checks and commit, even though
 * it is collapsed for every I/O type except RS485.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using ViewModel = Norvatec.FlowGate500.UI.ParameterModification.ViewModels.CommunicationGlobalRS485ViewModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    public partial class CommunicationGlobalRS485 : IViewPreviewInfo
    {
     	 public CommunicationGlobalRS485()
		{
			this.InitializeComponent();
			base.ViewModel = this.ViewModel;
		}

		public string PreviewInformation { get; private set; }
    }
}
