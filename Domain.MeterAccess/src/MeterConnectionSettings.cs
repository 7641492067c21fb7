/*
 * Holds Modbus connection parameters for serial, modem and Ethernet links, each with a default,
 * and turns them into positional object arrays whose meaning rests only on element order. Each Get
 * method builds a fresh array from the current property values on every call. Value types are
 * boxed and strings are immutable, so later property changes do not alter an array already handed
 * out. The serial layout is the first ten entries of the modem layout, while the Ethernet layout
 * shares only its first two entries.
 */
namespace Norvatec.FlowGate500.Domain.MeterAccess
{
    /// <summary>
    /// Connection settings valid for all connection types
    /// </summary>
    public class MeterConnectionSettings
    {
        /// <summary>
        /// Serial defaults are 38400 baud, 8 data bits, parity 'n' and 1 stop bit. The setters
        /// store any value without range checks.
        /// </summary>
        private int m_Baudrate = 38400;

        private int m_DataBits = 8;

        /// <summary>
        /// Kept as text, and nothing here parses it.
        /// </summary>
        private string m_EthernetIPAddress = "0.0.0.0";

        /// <summary>
        /// 502 is the registered Modbus TCP port.
        /// </summary>
        private int m_EthernetPortNumber = 502;

        /// <summary>
        /// The socket timeout defaults to 30 seconds, against 2 seconds for the normal timeout.
        /// </summary>
        private int m_EthernetSockedTimeoutInMS = 30000;

        /// <summary>
        /// Modem strings start empty rather than null, so the modem array holds null for them only
        /// if a caller assigns null.
        /// </summary>
        private string m_ModemDialNumber = string.Empty;

        /// <summary>
        /// By default dialing gets 60 seconds and modem initialization gets 2 seconds.
        /// </summary>
        private int m_ModemDialTimeoutInMS = 60000;

        private string m_ModemHangUp = string.Empty;

        private int m_ModemInitTimeoutiInMS = 2000;

        private string m_ModemInitialization = string.Empty;

        private string m_ModemPräfix = string.Empty;

        private int m_NormalTimeoutInMS = 2000;

        private char m_Parity = 'n';

        /// <summary>
        /// Sent as the second element of every settings array.
        /// </summary>
        private int m_SlaveAddress = 1;

        private int m_StopBits = 1;

        public int Baudrate
        {
            get { return m_Baudrate; }
            set { m_Baudrate = value; }
        }

        public int DataBits
        {
            get { return m_DataBits; }
            set { m_DataBits = value; }
        }

        public string EthernetIPAddress
        {
            get { return m_EthernetIPAddress; }

            set { m_EthernetIPAddress = value; }
        }

        public int EthernetPortNumber
        {
            get { return m_EthernetPortNumber; }
            set { m_EthernetPortNumber = value; }
        }

        public int EthernetSockedTimeoutInMS
        {
            get { return m_EthernetSockedTimeoutInMS; }
            set { m_EthernetSockedTimeoutInMS = value; }
        }

        /// <summary>
        /// An auto-property, so it starts at 0. It is the ninth element of the serial and modem
        /// arrays and the last element of the Ethernet array.
        /// </summary>
        public int ExtratimeoutInMS { get; set; }

        /// <summary>
        /// Defaults to 0 and is the first element of all three arrays. Its values are not
        /// interpreted here.
        /// </summary>
        public int ModbusType { get; set; }

        public string ModemDialNumber
        {
            get { return m_ModemDialNumber; }
            set { m_ModemDialNumber = value; }
        }

        public string ModemDialPräfix
        {
            get { return m_ModemPräfix; }
            set { m_ModemPräfix = value; }
        }

        public int ModemDialTimeoutInMS
        {
            get { return m_ModemDialTimeoutInMS; }
            set { m_ModemDialTimeoutInMS = value; }
        }

        public string ModemHangUp
        {
            get { return m_ModemHangUp; }
            set { m_ModemHangUp = value; }
        }

        public int ModemInitTimeoutInMS
        {
            get { return m_ModemInitTimeoutiInMS; }
            set { m_ModemInitTimeoutiInMS = value; }
        }

        public string ModemInitialization
        {
            get { return m_ModemInitialization; }
            set { m_ModemInitialization = value; }
        }

        public int NormalTimeoutInMS
        {
            get { return m_NormalTimeoutInMS; }
            set { m_NormalTimeoutInMS = value; }
        }

        public char Parity
        {
            get { return m_Parity; }
            set { m_Parity = value; }
        }

        /// <summary>
        /// Has no default, so the serial and modem arrays hold null at index 2 until it is set.
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// Defaults to false and is the tenth element of both the serial and modem arrays. The
        /// modem array does not force it to true.
        /// </summary>
        public bool SerialOverModem { get; set; }

        public int SlaveAdress
        {
            get { return m_SlaveAddress; }
            set { m_SlaveAddress = value; }
        }

        public int StopBits
        {
            get { return m_StopBits; }
            set { m_StopBits = value; }
        }

        /// <summary>
        /// Seven elements: type, slave address, IP address, port, socket timeout, normal timeout,
        /// extra timeout.
        /// </summary>
        public object[] GetModbusEthernetSettings()
        {
            var settings = new object[]
                               {
                                   ModbusType,
                                   SlaveAdress,
                                   EthernetIPAddress,
                                   EthernetPortNumber,
                                   EthernetSockedTimeoutInMS,
                                   NormalTimeoutInMS,
                                   ExtratimeoutInMS
                               };
            return settings;
        }

        /// <summary>
        /// Sixteen elements: the ten serial entries in the same order, then dial number, prefix,
        /// init string, init timeout, dial timeout and hang-up string.
        /// </summary>
        public object[] GetModbusModemSettings()
        {
            var settings = new object[]
                               {
                                   ModbusType,
                                   SlaveAdress,
                                   PortName,
                                   Baudrate,
                                   DataBits,
                                   Parity,
                                   StopBits,
                                   NormalTimeoutInMS,
                                   ExtratimeoutInMS,
                                   SerialOverModem,
                                   ModemDialNumber,
                                   ModemDialPräfix,
                                   ModemInitialization,
                                   ModemInitTimeoutInMS,
                                   ModemDialTimeoutInMS,
                                   ModemHangUp
                               };
            return settings;
        }

        public object[] GetModbusSerialSettings()
        {
            var settings = new object[]
                               {
                                   ModbusType,
                                   SlaveAdress,
                                   PortName,
                                   Baudrate,
                                   DataBits,
                                   Parity,
                                   StopBits,
                                   NormalTimeoutInMS,
                                   ExtratimeoutInMS,
                                   SerialOverModem
                               };
            return settings;
        }
    }
}
