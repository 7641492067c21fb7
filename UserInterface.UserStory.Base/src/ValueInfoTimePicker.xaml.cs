/*
 * The time-entry counterpart of the value editor, offering label and subscript dependency
 * properties and a converter between minutes and time text. The converter is static and shared by
 * all instances. Pressing Return in a text box writes its text to the bound source and clears
 * keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public partial class ValueInfoTimePicker : UserControl, IValueInfoControl
    {
        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register(
            "LabelText", typeof(string), typeof(ValueInfoTimePicker), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty LabelTextSubscriptProperty = DependencyProperty.Register(
            "LabelTextSubscript", typeof(string), typeof(ValueInfoTimePicker), new PropertyMetadata(default(string)));

        /// <summary>
        /// A single converter shared by every instance; setting TimeConverter swaps it for all of
        /// them at once.
        /// </summary>
        private static IValueConverter minutesToTimeConverter = new MinutesToTimeConverter();

        public ValueInfoTimePicker()
        {
            InitializeComponent();
        }

        public static IValueConverter TimeConverter
        {
            get { return minutesToTimeConverter; }
            set { minutesToTimeConverter = value; }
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

        private void UIElement_OnKeyDown(object sender, KeyEventArgs e) 
        {
            // Committing on Return updates the source without waiting for focus to leave the box.
            // Because focus is cleared afterwards, no text box keeps the keyboard. Keys other than
            // Return are left untouched, and the event is not marked handled.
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
