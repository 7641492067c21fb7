/*
 * Root shape of the file: StatusRecommendationsCollection with StatusRecommendation children that
 * map directly to Collection, with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Norvatec.FlowGate500.Domain.Frontend.UserGuidance
{
    [XmlRoot("StatusRecommendationsCollection", Namespace = "Norvatec.FlowGate500.Domain.Frontend.UserGuidance", IsNullable = false, ElementName = "StatusRecommendationsCollection")]
    public class StatusEventCollection
    {
        [XmlElement("StatusRecommendation")]
        public List<StatusEvent> Collection { get; set; }
    }
}
