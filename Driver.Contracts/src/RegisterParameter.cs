/*
 * Plain data holder for one parameter entry: identifier, caption, register number, unit, value and
 * its hex text.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    /// <summary>
    ///     Parametershelf element
    /// </summary>
    public class RegisterParameter
    {
        #region Constructors

        #endregion

        #region Properties

        public string Ident { get; set; }

        public string RegisterCaption { get; set; }

        public int RegisterNumber { get; set; }

        public string Unit { get; set; }

        public object Value { get; set; }

        public string ValueHex { get; set; }

        #endregion
    }
}
