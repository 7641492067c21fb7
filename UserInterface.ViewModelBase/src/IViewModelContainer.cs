namespace Norvatec.FlowGate500.UserInterface.ViewModelBase
{
    /// <summary>
    /// A view model holding the parts of a user story: their data bindings start one by one and
    /// are finalized, and later cleared, together.
    /// </summary>
    public interface IViewModelContainer
    {
        void FinalizeDataBinding();

        void ClearDataBinding();
    }
}
