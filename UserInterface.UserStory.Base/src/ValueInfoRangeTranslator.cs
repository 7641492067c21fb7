using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// Gives the text of the range item a value selects, in the user's language.
    /// </summary>
    public class ValueInfoRangeTranslator
    {
        private static readonly TextTranslator Translator = new TextTranslator(I18N.GetLocalResourceManager("Resources.RangesText"));

        /// <summary>
        /// The item whose key has the value's text is chosen; its translation (by the item's name),
        /// else its description. A value no item has is shown as it is.
        /// </summary>
        public string GetTranslatedRangeSelection(ValueInfo valueInfo)
        {
            if (valueInfo.Value == null)
            {
                return null;
            }

            if (valueInfo.Range != null)
            {
                foreach (RangeItem item in valueInfo.Range)
                {
                    if (item.Key != null && item.Key.ToString() == valueInfo.Value.ToString())
                    {
                        return Translator.TranslateAsAWhole(item.Name) ?? item.Description;
                    }
                }
            }

            return valueInfo.Value.ToString();
        }
    }
}
