namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// Button indexes of MessageUserCtrl.ShowMessageScreen for a message offering Cancel, then OK.
    /// </summary>
    public enum MessageDialogResult
    {
        AbortOrCancelClicked = 0,
        RetryOrOkClicked = 1
    }
}
