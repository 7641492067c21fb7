/*
 * Holds everything known about one device register: its identity, access flags, text tables,
 * units, limits and current value. ActualValue is the value accessor. For plain registers it reads
 * and writes ValAct, whose setter also marks the set as initialised. When SpecialDatatypeFl500 is
 * "TypeString16", ActualValue maps the value to text kept byte-reversed in
 * ValRegisterByteRawBuffer. SetUnits derives DisplayUnit from DeviceUnit and a MeterUnits
 * selection, then copies the result to CurrentUnit.
 */
#region Imports

using System;
using System.Text;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    /// <summary>
    ///     Informationsstruktur eines Registers.
    /// </summary>
    public class RegisterInfoSet
    {
        #region Constructors

        /// <summary>
        /// Sizes the bit text arrays to 32 entries and the editor arrays to 21. The raw buffer is
        /// left null, so TypeString16 access needs it assigned first.
        /// </summary>
        public RegisterInfoSet()
        {
            //
            //Feldgrössen
            //
            BitStringsDe = new string[32];
            BitStringsEn = new string[32];
            EditorNumbers = new string[21];
            EditorStringsDe = new string[21];
            EditorStringsEn = new string[21];

            // Goes through the ValAct setter, which sets Initialized to true.
            ValAct = null;
            ValLo = null;
            ValHi = null;
            ValDef = null;

            // The default DateTime value, so a set never filled in carries the minimum timestamp.
            Timestamp = new DateTime();
            // Must come after the ValAct assignment above, which set Initialized to true;
            // otherwise a fresh set would report itself as initialised.
            Initialized = false;
        }

        #endregion
        #region Properties

        /// <summary>
        ///     Zugriffsspezifikation; Pass-Word - Berechtigungsprüfung
        /// </summary>
        public RegisterAccessFlags Access { get; set; }

        /// <summary>
        /// The value is stored in ValAct unless SpecialDatatypeFl500 names a special type. A null
        /// SpecialDatatypeFl500 is treated like the empty string.
        /// </summary>
        public object ActualValue
        {
            get
            {
                if (string.IsNullOrEmpty(SpecialDatatypeFl500))
                {
                    return ValAct;
                }

                switch (SpecialDatatypeFl500)
                {
                    case "TypeString16":
                        // Works on a copy, so reversing the bytes for decoding leaves the stored
                        // raw buffer untouched.
                        byte[] buffer = new byte[ValRegisterByteRawBuffer.Length];
                        ValRegisterByteRawBuffer.CopyTo(buffer, 0);
                        Array.Reverse(buffer);
                        Encoding enc = Encoding.GetEncoding("ISO-8859-1");
                        // ISO-8859-1 maps each byte to one character, and trailing NUL padding is
                        // cut off. A 4-byte buffer {0, 0, 'B', 'A'} reverses to "AB\0\0" and
                        // returns "AB".
                        string retVal = enc.GetString(buffer).TrimEnd('\0');

                        return retVal;


                    default:
                        // Any other non-empty type name fails, both for reading and for writing.
                        throw new NotImplementedException("G4 Type nicht deklariert");
                }
            }

            set
            {
                if (string.IsNullOrEmpty(SpecialDatatypeFl500))
                {   
                    ValAct = value;
                    return;
                }

                switch (SpecialDatatypeFl500)
                {
                    case "TypeString16":
                        // The value must be a string; any other type fails this cast.
                        string hlp = (string)value;
                        char[] values = hlp.ToCharArray();

                        // Character i goes to position Length-1-i and the remaining bytes are
                        // zeroed, so the text is stored reversed and padded. Characters beyond the
                        // buffer length are dropped, and each character keeps only its low byte.
                        // Writing "AB" into 4 bytes gives {0, 0, 'B', 'A'}, which the getter reads
                        // back as "AB".
                        for (int i = 0; i < ValRegisterByteRawBuffer.Length; i++)
                        {
                            if (i < values.Length)
                            {
                                ValRegisterByteRawBuffer[ValRegisterByteRawBuffer.Length - i - 1] = (byte)values[i];
                            }
                            else
                            {
                                ValRegisterByteRawBuffer[ValRegisterByteRawBuffer.Length - i - 1] = 0;
                            }
                        }

                        // This path changes only the raw buffer; ValAct and Initialized are not
                        // touched.
                        return;
                    default:
                        throw new NotImplementedException("G4 Type nicht deklariert");
                }
            }

        }

        /// <summary>
        /// Abfrage des gültigen Zeitinformation für den aktuellen Registerinformationssatz.
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        ///     Übergaberesultat Readregister
        /// </summary>
        public int TransitionError { get; set; }

        public MeterTypeConversionType TypeConversion { get; set; }

        /// <summary>
        /// Information zum Umrechnungsstatus, wurde der Registerwert bereits auf die GUI Registereinheit umgerechnet
        /// </summary>
        public UnitConversionType UnitConversion { get; set; }

        /// <summary>
        /// Information zum Umrechnungsstatus, wurde der Wert bereits vom ValRawDevice auf den Wert für die GUI umgerechnet
        /// </summary>
        public ValueConversionType ValueConversion { get; set; }

        public bool Initialized { get; set; }

        public bool IsReadable
        {
            get
            {
                // The register counts as readable if any one of the six read levels is granted.
                RegisterAccessFlags registerAccessReadFlags = RegisterAccessFlags.ReadAdmin | RegisterAccessFlags.ReadFactory |
                            RegisterAccessFlags.ReadGuest | RegisterAccessFlags.ReadOwner | RegisterAccessFlags.ReadService | RegisterAccessFlags.ReadUser;

                if ((Access & registerAccessReadFlags) != 0)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsBitDescriptionAvailable { get; set; }

        public string[] BitStringsDe { get; set; }

        public string[] BitStringsEn { get; set; }

        /// <summary>
        ///     Derzeitige Einheit auf die der Wert umgerechnet wird. Kann die DeviceUnit oder DisplayUnit sein.
        /// </summary>
        public string CurrentUnit { get; set; }

        /// <summary>
        ///     Enthaelt den Datentyp des Registers (int, string, bool, Win-Typen, etc.)
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// Returns the same array as ValRegisterByteRawBuffer, not a copy, so writes into it change
        /// the register's stored bytes.
        /// </summary>
        public byte[] RegisterByteRawBuffer
        {
            get
            {
                return ValRegisterByteRawBuffer;
            }
        }

        /// <summary>
        ///     Kurzbeschreibung des Registers zur internen Verwendung (bitcodierte Inhalte, etc.)
        /// </summary>
        public string Description { get; set; }

        public int IsEditorListAvailable { get; set; }

        public string[] EditorNumbers { get; set; }

        public string[] EditorStringsDe { get; set; }

        public string[] EditorStringsEn { get; set; }

        public string GuiOutputFormatSi { get; set; }

        public string GuiOutputFormatUs { get; set; }

        public string Identifier { get; set; }

        /// <summary>
        ///     Enthält das Ausgabeformat das die für die GUI verwendet wird.
        ///     Dieses Format wird über das Setzen einer DisplayUnit angepasst.
        /// </summary>
        public string DisplayUnit { get; set; }

        public bool IsParameter { get; set; }

        public string DeviceUnit { get; set; }

        public string ParameterSection { get; set; }

        public ushort PassWordFlags { get; set; }

        public int PassWordReadLevels { get; set; }

        public int PassWordWriteLevels { get; set; }
        public bool IsReadOnSync { get; set; }

        public int RegisterNumber { get; set; }

        public int RegisterSize { get; set; }

        public string SpecialDatatypeFl500 { get; set; }

        public byte[] ValRegisterByteRawBuffer { get; set; }

        public object ValAct
        {
            get
            {
                return valAct;
            }
            set
            {
                // Every assignment, null included, marks the set as initialised; nothing here
                // clears Initialized again.
                valAct = value;
                Initialized = true;
            }
        }

        public object ValDef { get; set; }

        public FifoData ValueFifo { get; set; }

        public object ValHi { get; set; }

        public object ValLo { get; set; }

        #endregion
        #region Members

 
        object  valAct;
        #endregion
        #region Methods

        /// <summary>
        /// The steps run in order, and later ones override earlier ones: first the imperial
        /// mapping, then the explicit temperature, pressure and energy choices, then the fixed
        /// conversions, and last the gauge-pressure case. A DeviceUnit that no step matches keeps
        /// the DisplayUnit it already had, and CurrentUnit copies that.
        /// </summary>
        public void SetUnits(MeterUnits meterUnits)
        {
            if (meterUnits.DeviceUnitSystem == MeterUnits.UnitSystem.Imperial)
            {
                switch (DeviceUnit)
                {
                    case "m":
                        DisplayUnit = "in";
                        break;
                    case "m³":
                        DisplayUnit = "ft³";
                        break;
                    case "m³/h":
                        DisplayUnit = "ft³/h";
                        break;
                    case "m/s":
                        DisplayUnit = "ft/s";
                        break;
                    case "bar(a)":
                        DisplayUnit = "psi(a)";
                        break;
                    case "°C":
                        DisplayUnit = "°F";
                        break;
                    case "MJ/m³":
                        DisplayUnit = "BTU/ft³";
                        break;
                }
            }

            // Only a non-Standard choice overrides here, while Standard keeps the mapping above;
            // DeviceUnit "°C" with TemperatureUnit K gives "K" in either unit system.
            if (DeviceUnit == "°C" && meterUnits.TemperatureUnit != MeterUnits.TemperatureUnits.Standard)
            {
                DisplayUnit = meterUnits.GetCurrentTemperatureDisplayUnit();
            }

            // With DeviceUnit "bar(a)", Imperial and Psig, the first step maps to "psi(a)" and
            // this step turns it into "psi(g)".
            if (DeviceUnit == "bar(a)" && meterUnits.PressureUnit != MeterUnits.PressureUnits.Standard)
            {
                DisplayUnit = meterUnits.GetCurrentPressureDisplayUnit();
            }

            if (DeviceUnit == "MJ/m³" && meterUnits.EnergyUnit != MeterUnits.EnergyUnits.Standard)
            {
                DisplayUnit = meterUnits.GetCurrentEnergyDisplayUnit();
            }

            if (DeviceUnit == "Mol/Mol")
            {
                DisplayUnit = "Mol%";
            }

            if (DeviceUnit == "Imp/Unit")
            {
                if (meterUnits.DeviceUnitSystem == MeterUnits.UnitSystem.Imperial)
                {
                    DisplayUnit = "Imp/ft³";
                }
                else
                {
                    DisplayUnit = "Imp/m³";
                }
            }

            if (DeviceUnit == "Unit/Cnt")
            {
                if (meterUnits.DeviceUnitSystem == MeterUnits.UnitSystem.Imperial)
                {
                    DisplayUnit = "ft³/Cnt";
                }
                else
                {
                    DisplayUnit = "m³/Cnt";
                }
            }

            // These three registers show "psi(a)" even when Psig is chosen, replacing the "psi(g)"
            // set above.
            if (DeviceUnit == "bar(a)" && meterUnits.PressureUnit == MeterUnits.PressureUnits.Psig &&
                (Identifier == RegKey.REG_PRESSURE_OFFSET || Identifier == RegKey.REG_EVC_NORM_PRESSURE || Identifier == RegKey.REG_PRESSURE_TRIM_OFFSET))
            {
                DisplayUnit = "psi(a)";
            }

            // CurrentUnit follows DisplayUnit, null included if no unit was ever set.
            CurrentUnit = DisplayUnit;
        }

        public override string ToString()
        {
            // Returns the Identifier, which is null until one is assigned.
            return Identifier;
        }
        #endregion
    }
}
