using Norvatec.FlowGate500.Domain.Frontend.I18n;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base.Resources
{
    /// <summary>
    /// Button texts offered with MessageUserCtrl, from MessageUserCtrl.resx beside this file.
    /// </summary>
    public static class MessageUserCtrl
    {
        private static readonly ExtendedResourceManager ResourceManager = I18N.GetResourceManager("Resources.MessageUserCtrl");

        public static string LabelNo
        {
            get { return ResourceManager.GetString("LabelNo"); }
        }

        public static string LabelYes
        {
            get { return ResourceManager.GetString("LabelYes"); }
        }
    }
}
