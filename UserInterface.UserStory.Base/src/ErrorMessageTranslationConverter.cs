/*
 * Sets up the inherited translating text converter with a translator built from the error-text
 * resource set, once per instance.
 */
using System.Resources;
using Norvatec.FlowGate500.Domain.Frontend.I18n;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public class ErrorMessageTranslationConverter : TranslatingTextConverter
    {
        public ErrorMessageTranslationConverter()
        {
            Translator = new TextTranslator(I18N.GetResourceManager("Resources.ErrorText"));
        }
    }
}
