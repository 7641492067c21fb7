/*
 * Global impulse panel that Communication keeps in its child list for every I/O type, so its
 * changes, validation errors and commit always count. The constructor hands the typed view model
 * to the base class.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using ViewModel = Norvatec.FlowGate500.UI.ParameterModification.ViewModels.CommunicationGlobalImpulseViewModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
	/// <summary>
	/// Interaction logic for CommunicationGlobalImpulse.xaml
	/// </summary>
	public partial class CommunicationGlobalImpulse : IViewPreviewInfo
	{
		public CommunicationGlobalImpulse()
		{
			this.InitializeComponent();
			base.ViewModel = this.ViewModel;
		}


		public string PreviewInformation { get; private set; }
	}
}
