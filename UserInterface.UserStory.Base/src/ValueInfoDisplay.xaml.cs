/*
 * Shows one ValueInfo as a label, a value and a unit, exposing its styles and label texts as
 * dependency properties. When the named ValueDisplay element gets a ValueInfo as its data context,
 * the control looks up a regional abbreviation and subscript for the value's key, copies the value
 * into Value, and subscribes to the ValueInfo's PropertyChanged. Each later change from that
 * source is moved onto the UI thread and recomputed the same way. A non-empty Range makes Value
 * the translated range selection; otherwise Value is the raw value. The previous ValueInfo is
 * unhooked each time, so only one source stays subscribed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Norvatec.FlowGate500.UserInterface.Session;
using System.ComponentModel;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
    /// <summary>
    /// Interaction logic for ValueInfoDisplay.xaml
    /// </summary>
    public partial class ValueInfoDisplay : UserControl, IValueInfoControl
    {
        /// <summary>
        /// One translator per control, created in the constructor and exposed read-only through
        /// ValueInfoRangeTranslator.
        /// </summary>
        private readonly ValueInfoRangeTranslator valueInfoRangeTranslator;

        public static readonly DependencyProperty LabelDisplayStyleProperty =
            DependencyProperty.Register("LabelDisplayStyle",
                                        typeof(Style),
                                        typeof(ValueInfoDisplay),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty LabelTextProperty
            = DependencyProperty.Register("LabelText",
                                          typeof (string),
                                          typeof (ValueInfoDisplay),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty LabelTextSubscriptProperty
            = DependencyProperty.Register("LabelTextSubscript",
                                          typeof(string),
                                          typeof(ValueInfoDisplay),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty StringFormatProperty
            = DependencyProperty.Register("StringFormat",
                                          typeof(string),
                                          typeof(ValueInfoDisplay),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty UnitDisplayStyleProperty =
            DependencyProperty.Register("UnitDisplayStyle",
                                        typeof(Style),
                                        typeof(ValueInfoDisplay),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty ValueDisplayStyleProperty =
            DependencyProperty.Register("ValueDisplayStyle",
                                        typeof(Style),
                                        typeof(ValueInfoDisplay),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Typed as object so it can hold either the translated range selection or the raw
        /// ValueInfo.Value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof (object), typeof (ValueInfoDisplay),
                                          new PropertyMetadata(null));

        /// <summary>
        /// The control's own DataContext is set to itself, while the ValueInfo is read from the
        /// ValueDisplay element's DataContext.
        /// </summary>
        public ValueInfoDisplay()
            : base()
        {
            InitializeComponent();
            DataContext = this;
            // FindResource throws if a key is not found. The "as Style" cast yields null if the
            // resource is some other type.
            ValueDisplayStyle = FindResource("TextBoxValueSmallStyle") as Style;
            UnitDisplayStyle = FindResource("TextBoxUnitSmallStyle") as Style;
            LabelDisplayStyle = FindResource("TextBlockCaptionSmallStyle") as Style;
            valueInfoRangeTranslator = new ValueInfoRangeTranslator();
        }


        public Style LabelDisplayStyle
        {
            get { return GetValue(LabelDisplayStyleProperty) as Style; }
            set { SetValue(LabelDisplayStyleProperty, value); }
        }

        public string LabelText
        {
            get { return GetValue(LabelTextProperty) as string; }
            set { SetValue(LabelTextProperty, value); }
        }
        /// <summary>
        /// A plain property rather than a dependency property, and it raises no change
        /// notification. It is overwritten only when a non-empty abbreviation is found.
        /// </summary>
        public string LabelTextAbbreviation { get;  set; }
        public string LabelTextSubscript
        {
            get { return GetValue(LabelTextSubscriptProperty) as string; }
            set { SetValue(LabelTextSubscriptProperty, value); }
        }

        public string StringFormat { get { return GetValue(StringFormatProperty) as string; } set { SetValue(StringFormatProperty, value); } }

        public Style UnitDisplayStyle
        {
            get { return GetValue(UnitDisplayStyleProperty) as Style; }
            set { SetValue(UnitDisplayStyleProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Style ValueDisplayStyle
        {
            get { return GetValue(ValueDisplayStyleProperty) as Style; }
            set { SetValue(ValueDisplayStyleProperty, value); }
        }

        public ValueInfoRangeTranslator ValueInfoRangeTranslator
        {
            get { return valueInfoRangeTranslator; }
        }

        /// <summary>
        /// Senders that are not ValueInfo are ignored. Any property name triggers a full update,
        /// not only a change to Value.
        /// </summary>
        private void SourceValueInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ValueInfo valueInfo = sender as ValueInfo;

            if (valueInfo != null)
            {
                UpdateValue(valueInfo);
            }
        }

        private void UpdateValue(ValueInfo valueInfo)
        {
            // Off the UI thread, the method re-queues itself with the same ValueInfo and returns.
            // The queued call then passes CheckAccess and runs the update.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<ValueInfo>(UpdateValue), valueInfo);
                return;
            }

            // Range must be non-null and hold at least one element. A null or empty Range falls
            // back to the raw value.
            if (valueInfo.Range != null && valueInfo.Range.Any())
            {
                Value = ValueInfoRangeTranslator.GetTranslatedRangeSelection(valueInfo);
            }
            else
            {
                Value = valueInfo.Value;
            }
        }

        private void ValueDisplay_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old source is unhooked first, so a replaced ValueInfo no longer pushes updates
            // into this control.
            ValueInfo oldValueInfo = e.OldValue as ValueInfo;

            if (oldValueInfo != null)
            {
                oldValueInfo.PropertyChanged -= SourceValueInfo_PropertyChanged;
            }

            // Reads ValueDisplay.DataContext rather than e.NewValue. If it is null or not a
            // ValueInfo, the method returns with no source subscribed, and Value, abbreviation and
            // subscript keep their earlier contents.
            ValueInfo valueInfo = ValueDisplay.DataContext as ValueInfo;

            if (valueInfo == null)
            {
                return;
            }

            // The lookup uses the meter-type flag and region from UserSession together with the
            // value's key.
            var abbreviation = RegionalAbbreviations.GetAbbreviation(UserSession.IsEvcMeter, valueInfo.Key, UserSession.LcdRegion);

            if (! string.IsNullOrEmpty(abbreviation))
            {
                LabelTextAbbreviation = abbreviation;
            }

            // As with the abbreviation, an empty result leaves the previous subscript in place.
            var subscript = RegionalAbbreviations.GetSubscript(UserSession.IsEvcMeter, valueInfo.Key, UserSession.LcdRegion);

            if (!string.IsNullOrEmpty(subscript))
            {
                LabelTextSubscript = subscript;
            }

            if (valueInfo.Range != null && valueInfo.Range.Any())
            {
                Value = ValueInfoRangeTranslator.GetTranslatedRangeSelection(valueInfo);
            }
            else
            {
                Value = valueInfo.Value;
            }

            // Removing before adding keeps a single subscription when the same ValueInfo is
            // assigned again. Removing a handler that was never added does nothing.
            valueInfo.PropertyChanged -= SourceValueInfo_PropertyChanged;
            valueInfo.PropertyChanged += SourceValueInfo_PropertyChanged;
        }
    }
}
