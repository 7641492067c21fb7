using System;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// A step of the breadcrumb: its position (0 is the user story itself) and its title.
    /// </summary>
    public class ViewNavigationEventArgs : EventArgs
    {
        public int Index { get; set; }

        public string Title { get; set; }
    }
}
