using Norvatec.FlowGate500.Domain.Frontend.I18n;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base.Resources
{
    /// <summary>
    /// Captions of the CommandToolBar's edit functions, from CommandToolBarText.resx beside this file.
    /// </summary>
    public static class CommandToolBarText
    {
        private static readonly ExtendedResourceManager ResourceManager = I18N.GetResourceManager("Resources.CommandToolBarText");

        public static string ToolBarButtonEditCopy
        {
            get { return ResourceManager.GetString("ToolBarButtonEditCopy"); }
        }

        public static string ToolBarButtonEditCut
        {
            get { return ResourceManager.GetString("ToolBarButtonEditCut"); }
        }

        public static string ToolBarButtonEditPaste
        {
            get { return ResourceManager.GetString("ToolBarButtonEditPaste"); }
        }

        public static string ToolBarButtonEditUndo
        {
            get { return ResourceManager.GetString("ToolBarButtonEditUndo"); }
        }
    }
}
