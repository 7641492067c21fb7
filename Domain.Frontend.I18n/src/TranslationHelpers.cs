/*
 * Translates UI text through an ExtendedResourceManager and exposes it to WPF bindings.
 * TextTranslator looks up a string either whole or word by word. Two value converters run bound
 * values through it: one for enum descriptions and one for plain strings or RangeItem names. A
 * converter's Translator property must be assigned before it converts anything, otherwise no
 * translation happens.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using Norvatec.FlowGate500.Domain.Frontend.I18n.Resources;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

namespace Norvatec.FlowGate500.Domain.Frontend.I18n
{
    public class TextTranslator
    {
        private readonly ExtendedResourceManager resourceManager;

        public TextTranslator( ExtendedResourceManager resourceManager )
        {
            this.resourceManager = resourceManager;
        }

        // Doesn't matter if we have a single word or a sentence
        public string Translate( string indifferent )
        {
            // A missing translation falls back to the input itself, so callers never get null back
            // for a non-null input.
            var result = TranslateAsAWhole( indifferent );
            if ( result == null )
                result = indifferent;

            return result;
        }

        // If complete translation is required then we ignore already words inside that are not translated
        // and return null to get a description from given enumerator
        public string TranslateAllSingleWords( string indifferent, bool isCompleteTranslationRequired = false )
        {
            var retval = new StringBuilder();
            bool incompletedTranslation = false;
            // The split is on single spaces only, so a double space yields an empty item that is
            // looked up like any other word.
            var descriptionItems = indifferent.Split( ' ' );
            foreach ( var translatableItem in descriptionItems )
            {
                // A separator is added only after something has been appended, so untranslated
                // leading words leave no leading space.
                if ( !string.IsNullOrEmpty( retval.ToString() ) )
                    retval.Append( ' ' );
                var translatedItem = resourceManager.GetString( translatableItem );
                // Once any word lacks a translation, the flag stays set for the rest of the loop.
                incompletedTranslation = incompletedTranslation || string.IsNullOrEmpty( translatedItem );
                if ( !incompletedTranslation || !isCompleteTranslationRequired )
                    retval.Append( translatedItem );
            }

            // The && binds before the ||. For "Flow Rate" with only "Flow" known, the result is
            // the translated "Flow" plus a space when completeness is not required. When it is
            // required, the result is null.
            var result = incompletedTranslation && isCompleteTranslationRequired || string.IsNullOrEmpty( retval.ToString() ) ? null : retval.ToString();

            return result;
        }

        public string TranslateAsAWhole( string indifferent )
        {
            // An empty resource string is treated the same as a missing key.
            var retval = resourceManager.GetString( indifferent );
            if ( !string.IsNullOrEmpty( retval ) )
                return retval;

            return null;
        }
    }

    public class TranslatingEnumDescriptionConverter : EnumDescriptionConverter, IValueConverter
    {
        public TextTranslator Translator { get; set; }

        object IValueConverter.Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var gettedText = TryGetEnumDescription( value );

            // Without a Translator, the untranslated description is shown.
            if ( Translator != null )
            {
                var translatedText = Translator.Translate( gettedText );
                return translatedText;
            }

            return gettedText;
        }
    }

    public class TranslatingTextConverter : IValueConverter
    {
        public TextTranslator Translator { get; set; }

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if ( value == null )
                return null;

            if ( value is RangeItem )
            {
                var range = (RangeItem) value;
                var translatedName = Translator.Translate( range.Name );
                // Because Translate returns its input on a miss, an unchanged name means no
                // translation exists, and the range's Description is shown instead.
                if ( string.IsNullOrEmpty( translatedName ) || translatedName == range.Name )
                    translatedName = range.Description;
                return translatedName;
            }

            return Translator.Translate( value as string );
        }

        object IValueConverter.ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotImplementedException();
        }
    }
}
