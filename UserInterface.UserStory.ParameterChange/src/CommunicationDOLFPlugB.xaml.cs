/*
 * Child view that Communication places in its first panel for the ImpulseEncoder I/O type. Its
 * preview text is the DigitalIO1Status control's value as a string.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
	/// <summary>
	/// Interaction logic for CommunicationDOLFPlugB.xaml
	/// </summary>
	public partial class CommunicationDOLFPlugB : IViewPreviewInfo
	{
		public CommunicationDOLFPlugB()
		{
			this.InitializeComponent();
			base.ViewModel = this.ViewModel;
		}

		public string PreviewInformation
		{
			get
			{
				return this.DigitalIO1Status.Value.ToString();
			}
		}
	}
}
