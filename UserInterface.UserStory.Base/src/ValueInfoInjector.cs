using System.Windows;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// Carries a bound ValueInfo to an object outside the element tree, such as a validation rule.
    /// It is a Freezable so that a binding set on it in XAML resolves.
    /// </summary>
    public class ValueInfoInjector : Freezable
    {
        public static readonly DependencyProperty ValueInfoProperty = DependencyProperty.Register(
            "ValueInfo", typeof(ValueInfo), typeof(ValueInfoInjector), new PropertyMetadata(default(ValueInfo)));

        public ValueInfo ValueInfo
        {
            get { return (ValueInfo)GetValue(ValueInfoProperty); }
            set { SetValue(ValueInfoProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ValueInfoInjector();
        }
    }
}
