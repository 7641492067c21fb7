namespace Norvatec.FlowGate500.UI.Archive.ViewModel
{
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// Viewmodel for the Logbook control
    /// </summary>
    public class LogbookViewModel : ViewModelContainerBase
    {
    }
}
