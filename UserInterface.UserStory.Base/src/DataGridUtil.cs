/*
 * Registers an attached string property that XAML can set on any element through the static get
 * and set pair.
 */
using System.Windows;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public class DataGridUtil
    {
        /// <summary>
        /// Unset elements report an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached("Name",typeof(string),typeof(DataGridUtil),
            new UIPropertyMetadata(""));

        public static string GetName(DependencyObject obj)
        {
            return (string)obj.GetValue(NameProperty);
        }

        public static void SetName(DependencyObject obj, string value)
        {
            obj.SetValue(NameProperty, value);
        }
    }
}
