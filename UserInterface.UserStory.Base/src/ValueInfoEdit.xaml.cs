/*
 * An editing control for one ValueInfo, with a label, an optional subscript, lower and upper bound
 * ValueInfos and a unit style, all exposed as dependency properties. The constructor points
 * DataContext at the control itself, and a caller may replace it with a ValueInfo. RangesAvailable
 * then checks that ValueInfo's Range to tell whether a list of range items exists. Since
 * RangesAvailable raises no change notification, DataContextChanged forces the Visibility bindings
 * of ValueBox and RangeChoice to read it again. Two static translating converters, one for error
 * texts and one for range texts, are shared by all instances. Pressing Return in a text box
 * commits its binding at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public partial class ValueInfoEdit : UserControl, IValueInfoControl
    {
        /// <summary>
        /// Created once for the type and shared by every instance; assigning ErrorConverter
        /// replaces it for all controls.
        /// </summary>
        private static TranslatingTextConverter errorConverter = new TranslatingTextConverter
                        {
                            Translator = new TextTranslator(Domain.Frontend.I18n.I18N.GetResourceManager("Resources.ErrorText")) 
                        };

        /// <summary>
        /// Uses the local resource manager for range texts, unlike the error converter above.
        /// </summary>
        private static TranslatingTextConverter rangesTranslator = new TranslatingTextConverter
                        {
                            Translator = new TextTranslator(Domain.Frontend.I18n.I18N.GetLocalResourceManager("Resources.RangesText"))
                        };


        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register(
            "LabelText", typeof (string), typeof (ValueInfoEdit), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty LabelTextSubscriptProperty = DependencyProperty.Register(
            "LabelTextSubscript", typeof(string), typeof(ValueInfoEdit), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty LowerBoundValueInfoProperty = DependencyProperty.Register(
            "LowerBoundValueInfo", typeof (ValueInfo), typeof (ValueInfoEdit), new PropertyMetadata(default(ValueInfo)));

        public static readonly DependencyProperty UnitDisplayStyleProperty = DependencyProperty.Register(
            "UnitDisplayStyle", typeof (Style), typeof (ValueInfoEdit), new PropertyMetadata(default(Style)));

        public static readonly DependencyProperty UpperBoundValueInfoProperty = DependencyProperty.Register(
            "UpperBoundValueInfo", typeof (ValueInfo), typeof (ValueInfoEdit), new PropertyMetadata(default(ValueInfo)));

        public ValueInfoEdit()
        {
            InitializeComponent();
            // This lets the XAML bind to the control's own properties until a caller assigns a
            // ValueInfo.
            DataContext = this;

            // RangesAvailable raises nothing, so the box and the list choice re-read it whenever a
            // caller gives the control another ValueInfo.
            DataContextChanged += (sender, e) =>
            {
                // Both elements need a Visibility binding, because GetBindingExpression returns
                // null when there is none.
                ValueBox.GetBindingExpression(VisibilityProperty).UpdateTarget();
                RangeChoice.GetBindingExpression(VisibilityProperty).UpdateTarget();
            };

            // FindResource throws if the key cannot be found, and the as-cast yields null if the
            // resource is not a Style.
            UnitDisplayStyle = FindResource("TextBoxUnitSmallStyle") as Style;
        }

        public static TranslatingTextConverter ErrorConverter
        {
            get { return errorConverter; }
            set { errorConverter = value; }
        }

        public static TranslatingTextConverter RangesTranslator
        {
            get { return rangesTranslator; }
            set { rangesTranslator = value; }
        }

        public string LabelText
        {
            get { return (string) GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public string LabelTextSubscript
        {
            get { return (string) GetValue(LabelTextSubscriptProperty); }
            set { SetValue(LabelTextSubscriptProperty, value); }
        }
        
        public ValueInfo LowerBoundValueInfo
        {
            get { return (ValueInfo) GetValue(LowerBoundValueInfoProperty); }
            set { SetValue(LowerBoundValueInfoProperty, value); }
        }

        public bool RangesAvailable
        {
            // Returns true only when DataContext is a ValueInfo whose Range is a List of RangeItem
            // with at least one item. A Range of any other type, an empty list, or a DataContext
            // that is still the control itself all give false.
            get {
                if (DataContext is ValueInfo) {
                    var vi = (ValueInfo) DataContext;
                    if (vi.Range != null) {
                        if (vi.Range is System.Collections.Generic.List<RangeItem>
                            && ((System.Collections.Generic.List<RangeItem>) vi.Range).Count > 0)
                        {
                            return true;
                        } else
                        {
                            return false;
                        }
                    }
                }
                return false;
            }
        }

        public bool RangesNotAvailable
        {
            // Provides the negated value for bindings that need the opposite visibility.
            get { return !RangesAvailable; }
        }

        public Style UnitDisplayStyle
        {
            get { return (Style) GetValue(UnitDisplayStyleProperty); }
            set { SetValue(UnitDisplayStyleProperty, value); }
        }

        public ValueInfo UpperBoundValueInfo
        {
            get { return (ValueInfo) GetValue(UpperBoundValueInfoProperty); }
            set { SetValue(UpperBoundValueInfoProperty, value); }
        }

        private void UIElement_OnKeyDown(object sender, KeyEventArgs e) 
        {
            // Return in a TextBox pushes the text to the source right away, which runs its
            // validation rules, and then drops keyboard focus. Other keys and other senders pass
            // through, and the event is not marked handled.
            if (e.Key == Key.Return && sender is TextBox)
            {
                BindingExpression bindingExpression = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                {
                    bindingExpression.UpdateSource();
                    Keyboard.ClearFocus();
                }

            }
        }
    }
}
