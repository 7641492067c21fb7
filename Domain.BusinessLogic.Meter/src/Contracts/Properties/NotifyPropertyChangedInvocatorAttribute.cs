using System;

namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts.Properties
{
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property named in its argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }
}
