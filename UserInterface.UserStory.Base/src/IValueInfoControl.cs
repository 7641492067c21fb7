namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// A control that shows or edits one ValueInfo under a label.
    /// </summary>
    public interface IValueInfoControl
    {
        string LabelText { get; set; }

        string LabelTextSubscript { get; set; }
    }
}
