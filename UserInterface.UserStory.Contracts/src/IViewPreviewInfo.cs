namespace Norvatec.FlowGate500.UserInterface.UserStory.Contracts
{
    /// <summary>
    /// A view that also gives a one-line summary of its settings for a preview tile.
    /// </summary>
    public interface IViewPreviewInfo : IView
    {
        string PreviewInformation { get; }
    }
}
