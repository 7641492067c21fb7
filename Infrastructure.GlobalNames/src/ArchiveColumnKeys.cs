namespace Norvatec.FlowGate500.Infrastructure.GlobalNames
{
    /// <summary>
    /// This class support the access to the keys of archive table columns
    /// <seealso cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
    /// </summary>
    public class ArchiveColumnKeys
    {
        /// <summary>
        /// Buffer - Byte Puffer-Status
        /// </summary>
        public const string Buffer = "colBUFFER";

        /// <summary>
        /// CalibrationLock - Byte Kalibrierschutz-Status
        /// </summary>
        public const string CalibrationLock = "colCALIBRATION_LOCK";

        /// <summary>
        /// Cntresolution - Byte Anzeigeauflösung Zählerstand
        /// </summary>
        public const string Cntresolution = "colCNTRESOLUTION";

        /// <summary>
        /// Cntunit - Byte Anzeigeeinheit Zählerstand
        /// </summary>
        public const string Cntunit = "colCNTUNIT";

        /// <summary>
        /// Compressibility - Real Kompressibilität
        /// </summary>
        public const string Compressibility = "colCOMPRESSIBILITY";

        /// <summary>
        /// CondiNumber - Real Conditionierungkennzahl
        /// </summary>
        public const string CondiNumber = "colCONDI_NUMBER";

        /// <summary>
        /// Counter - Real Zählerstand
        /// </summary>
        public const string Counter = "colCOUNTER";

        /// <summary>
        /// Crc16 - Word Crc der Parameter
        /// </summary>
        public const string Crc16 = "colCRC16";

        /// <summary>
        /// DateTime - Timestamp AD des Eintrags
        /// </summary>
        public const string DateTime = "colDATE_TIME";

        /// <summary>
        /// DateTimeStamp - Byte Geraetezeit in Sekunden seit 01.01.1980
        /// </summary>
        public const string DateTimeStamp = "colDATETIMESTAMP";

        /// <summary>
        /// Description - Text Beschreibung des Archiveintrages
        /// </summary>
        public const string Description = "colDESCRIPTION";

        /// <summary>
        /// EntryAdress - String Speicheradresse des veraenderten Parameters
        /// </summary>
        public const string EntryAdress = "colENTRY_ADRESS";

        /// <summary>
        /// Entrydata
        /// </summary>
        public const string EntryData = "colENTRY_DATA";

        /// <summary>
        /// Entrytype
        /// </summary>
        public const string Entrytype = "colENTRY_TYPE";


        /// <summary>
        /// Identry - Decimal Lfd Nr. des Eintrags
        /// </summary>
        public const string Identry = "colID_ENTRY";

        /// <summary>
        /// Idpos - Decimal ZaehlerId des Eintrags
        /// </summary>
        public const string Idpos = "colID_POS";

        /// <summary>
        /// ItemNo - Byte 0= Renesas, 1= DSP, 2= Eichdiagnose
        /// </summary>
        public const string ItemNo = "colITEM_NO";

        /// <summary>
        /// NewValue - Number Neuer Wert des vorher unveraenderten Parameters
        /// </summary>
        public const string NewValue = "colNEW_VALUE";

        /// <summary>
        /// Number - Number Lfd. Archivierungsnummer (vergleichbar Archiveintrag_pointer)
        /// </summary>
        public const string Number = "colNUMBER";

        /// <summary>
        /// OlderValue - Number Alter Wert des vorher unveraenderten Parameters
        /// </summary>
        public const string OlderValue = "colOLDER_VALUE";

        /// <summary>
        /// OperationMode - Byte Geraetemodus
        /// </summary>
        public const string OperationMode = "colOPERATION_MODE";

        /// <summary>
        /// Pmax - Real Maximaler Druck
        /// </summary>
        public const string Pmax = "colPMAX";

        /// <summary>
        /// Pmin - Real Minimaler Druck
        /// </summary>
        public const string Pmin = "colPMIN";

        /// <summary>
        /// Pressure - Real Absoluter Druck
        /// </summary>
        public const string Pressure = "colPRESSURE";

        /// <summary>
        /// Qbmax - Real Maximaler Durchfluss vorwärts
        /// </summary>
        public const string Qbmax = "colQBMAX";

        /// <summary>
        /// Qbmin - Real Minimaler Durchfluss vorwärts
        /// </summary>
        public const string Qbmin = "colQBMIN";

        /// <summary>
        /// Qmax - Real Durchfluss maximal
        /// </summary>
        public const string Qmax = "colQMAX";

        /// <summary>
        /// Qmin - Real Minimaler Durchfluss, optimiert nach DVGW Angaben.
        /// </summary>
        public const string Qmin = "colQMIN";

        /// <summary>
        /// Register - String Inhalt des Register im Hex Format
        /// </summary>
        public const string Register = "colREGISTER";

        /// <summary>
        /// ResolutionVb - Byte Anzeigeauflösung Zählerstand Vb
        /// </summary>
        public const string ResolutionVb = "colRESOLUTIONVB";

        /// <summary>
        /// ResolutionVm - Byte Anzeigeauflösung Zählerstand Vm
        /// </summary>
        public const string ResolutionVm = "colRESOLUTIONVM";

        /// <summary>
        /// Integer Value of First 4 Register Value of ID entry in hex
        /// </summary>
        public const string SortIDInteger = "col_SortIDInteger";

        /// <summary>
        /// SpeedOfSound - Real Schallgeschwindigkeit im Medium
        /// </summary>
        public const string SpeedOfSound = "colSPEEDOFSOUND";

        /// <summary>
        /// SysDetailStatus - Word System Details Statuswort
        /// </summary>
        public const string SysDetailStatus = "colSTATUS_DETAIL";

        /// <summary>
        /// SysStatus - Word System Statuswort
        /// </summary>
        public const string SysStatus = "colSYS_STATUS";

        /// <summary>
        /// Temperature - Real Gastemperatur
        /// </summary>
        public const string Temperature = "colTEMPERATURE";

        /// <summary>
        /// Tmax - Real Maximale Temperatur
        /// </summary>
        public const string Tmax = "colTMAX";

        /// <summary>
        /// Tmin - Real Minimale Temperatur
        /// </summary>
        public const string Tmin = "colTMIN";

        /// <summary>
        /// Unit - Byte Cnt. Anzeigeeinheit_des_Volumens_Vb,_Vf,_Vr_und_Vm,_4_Bit_pro_Wert
        /// </summary>
        public const string Unit = "colUNIT";

        /// <summary>
        /// User - String Nutzer des Geraetes
        /// </summary>
        public const string User = "colUSER";

        /// <summary>
        /// Vb - Real Vb
        /// </summary>
        public const string Vb = "colVB";

        /// <summary>
        /// VbMaxDay - Real Maximales Volumen in Tag vorwärts
        /// </summary>
        public const string VbMaxDay = "colVBMAXDAY";

        /// <summary>
        /// VbMaxMp - Real Maximales Volumen Messperiode vorwärts
        /// </summary>
        public const string VbMaxMp = "colVBMAXMP";

        /// <summary>
        /// Vbs - Real Volumenzähler für Betriebsstunden vorwärts
        /// </summary>
        public const string Vbs = "colVBS";

        /// <summary>
        /// Vbt - Real Volumenzaehler, der bei Spannungsausfall nicht mitgezaehlt wird
        /// </summary>
        public const string Vbt = "colVBT";

        /// <summary>
        /// Vm - Real Vm
        /// </summary>
        public const string Vm = "colVM";

        /// <summary>
        /// VmMaxDay - Real Maximales Volumen in Tag rückwärts
        /// </summary>
        public const string VmMaxDay = "colVMMAXDAY";

        /// <summary>
        /// VmMaxMp - Real Maximales Volumen Messperiode rückwärts
        /// </summary>
        public const string VmMaxMp = "colVMMAXMP";

        /// <summary>
        /// Vms - Real Volumenzähler für Betriebsstunden rückwärts
        /// </summary>
        public const string Vms = "colVMS";

        /// <summary>
        /// Volume - Real Volumen
        /// </summary>
        public const string Volume = "colVOLUME";

        /// <summary>
        /// ConversionFactor - Real ConversionFactor
        /// </summary>
        public const string ConversionFactor = "colConversionFactor";
    }
}
