using Norvatec.FlowGate500.Domain.Frontend.I18n;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Resources
{
    /// <summary>
    /// Texts of the progress screen, from ProgressBarText.resx beside this file.
    /// </summary>
    public static class ProgressBarText
    {
        private static readonly ExtendedResourceManager ResourceManager = I18N.GetResourceManager("Resources.ProgressBarText");

        public static string PleaseWait
        {
            get { return ResourceManager.GetString("PleaseWait"); }
        }
    }
}
