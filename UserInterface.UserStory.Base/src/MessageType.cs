namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// The kind of a message of MessageUserCtrl; it chooses the frame colour only.
    /// </summary>
    public enum MessageType
    {
        Info,
        Information,
        Question,
        Prompt,
        Warning,
        Error,
        Successful,
        YesNo,
        ResultYesNo,
        YesNoIcon,
        YesNoOption,
        OKCancel,
        OKandCancel
    }
}
