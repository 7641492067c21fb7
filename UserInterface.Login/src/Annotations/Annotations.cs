namespace Norvatec.FlowGate500.UserInterface.Login.Annotations {
    using System;
    
    
    [System.FlagsAttribute()]
    public enum ImplicitUseKindFlags {
        
        /// <summary>
        /// Default is Access | Assign | InstantiatedWithFixedConstructorSignature (1 + 2 + 4 = 7);
        /// it excludes InstantiatedNoFixedConstructorSignature.
        /// </summary>
        Default = 7,
        
        Access = 1,
        
        Assign = 2,
        
        InstantiatedWithFixedConstructorSignature = 4,
        
        InstantiatedNoFixedConstructorSignature = 8,
    }
    
    [System.FlagsAttribute()]
    public enum ImplicitUseTargetFlags {
        
        Default = 1,
        
        Itself = 1,
        
        Members = 2,
        
        /// <summary>
        /// WithMembers is Itself | Members (1 + 2 = 3).
        /// </summary>
        WithMembers = 3,
    }
    
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property named in its argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
    }
    
    /// <summary>
    /// Marks a parameter that must not be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public sealed class NotNullAttribute : Attribute {
    }
}
