namespace Norvatec.FlowGate500.UserInterface.ViewModel.Contracts
{
    /// <summary>
    /// A view model of the volume corrector (EVC) part of a meter.
    /// </summary>
    public interface IViewModelEVC : IViewModel
    {
    }
}
