// ReSharper disable CheckNamespace

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Annotations
{
    using System;

    /// <summary>
    /// ImplicitUseKindFlags
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default value
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>
        /// Access value
        /// </summary>
        Access = 1,
        /// <summary>
        /// Assign value
        /// </summary>
        Assign = 2,
        /// <summary>
        /// InstantiatedWithFixedConstructorSignature value
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>
        /// InstantiatedNoFixedConstructorSignature value
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }

    /// <summary>
    /// ImplicitUseTargetFlags
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default value
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Itself value
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Members value
        /// </summary>
        Members = 2,

        /// <summary>
        /// WithMembers value
        /// </summary>
        WithMembers = Itself | Members
    }
}
