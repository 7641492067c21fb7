using System;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base.Annotations
{
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property named in its argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
