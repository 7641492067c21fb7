/*
 * Groups the identification keys of a device type as strings, plus one IOTypeFeature. ToString
 * lists every public property as a "Name : value" line found by reflection, so a newly added
 * property appears in its output without further code.
 */
#region Imports

using System;
using System.Text;
using Norvatec.FlowGate500.Infrastructure.Trace;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    /// <summary>
    ///     Enthält die Geräte-Identifikations-Schlüssel für den DeviceType
    /// </summary>
    public class DeviceTypeKey
    {
        #region Constructors

        #endregion

        #region Properties

        public string Connector { get; set; }

        public string DeviceConditions { get; set; }

        public string DeviceType { get; set; }

        public string EvcSensors { get; set; }

        public string ExCertificate { get; set; }

        public string FlangeDimension { get; set; }

        public string FlowingDirection { get; set; }

        public IOTypeFeature IOFeatures { get; set; }

        public string MaterialApprovalNorm { get; set; }

        public string MaterialBow { get; set; }

        public string MeasureRangeRatio { get; set; }

        public string NominalDiameterBow { get; set; }

        public string NominalDiameterCartridge { get; set; }

        public string PowerSupply { get; set; }

        public string PressureAndFlangeNorm { get; set; }

        public string PressuresensorRange { get; set; }

        public string PressuresensorThreadtype { get; set; }

        public string Qmax { get; set; }

        public string SealingFace { get; set; }

        public string SensorType { get; set; }

        public string Surface { get; set; }

        public string TemperatureSensorThreadtype { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            try
            {
                var result = new StringBuilder();
                // Takes every public property of the runtime type, including IOFeatures, whose
                // enum value prints as its member name.
                var pi = GetType().GetProperties();

                foreach (var p in pi)
                {
                    result.Append(p.Name);
                    result.Append(" : ");
                    // A null property value makes ToString() throw here. The catch below then
                    // traces the error, and the method returns an empty string rather than partial
                    // text.
                    result.AppendLine(p.GetValue(this, null).ToString());
                }

                return result.ToString();
            }
            catch (Exception ex)
            {
                Tracer.Trace(0, "DeviceTypeKey", "ToString", "Fehler bei Zusammenstellung:" + ex.Message);
            }

            return String.Empty;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Unknown is 0, so a key whose IOFeatures was never set reports Unknown.
        /// </summary>
        public enum IOTypeFeature
        {
            Unknown,
            NF,
            HF,
            Encoder,
            RS485,
            ImpulseEncoder
        }

        #endregion
    }
}
