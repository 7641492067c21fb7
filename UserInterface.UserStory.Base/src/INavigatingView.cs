using System;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// A view hosted by another view, which it asks to be closed.
    /// </summary>
    public interface INavigatingView
    {
        event EventHandler Escape;
    }
}
