namespace Norvatec.FlowGate500.Driver.Contracts
{
    /// <summary>
    /// Selects which registers GetCachedRegisterInfoSetCollection returns. The values follow
    /// declaration order.
    /// </summary>
    public enum RegisterGroup
        : int
    {
        /// <summary>
        /// nur Parameter Register
        /// </summary>
        Parameters,

        /// <summary>
        /// nur Messwertregister
        /// </summary>
        MeasureValues,

        AllRegisters,

        /// <summary>
        /// die Standard und die temporär kontinuierlichen Register
        /// </summary>
        TemporaryAndStandardReadTable,

        /// <summary>
        /// Registerliste die nur bei Syncronizierung ausgelesen wird .
        /// </summary>
        ReadOnSync,

        /// <summary>
        /// Registers lesen die im Hauptprozess konstant gelesen werden.
        /// </summary>
        StandardReadTable,

        /// <summary>
        /// Register die einmalig gelesen werden.
        /// </summary>
        TemporaryReadTable,

        CartridgeReplacement,

        /// <summary>
        /// Nur Register für die Leserechte Guest
        /// </summary>
        ReadGuest,

        /// <summary>
        /// Nur Register für die Leserechte User
        /// </summary>
        ReadUser,
        
        /// <summary>
        /// Diagnostic page read only registers
        /// </summary>
        ReadDiagnosticRegister
    }
}
