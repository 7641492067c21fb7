/*
 * Describes one status entry as an XML element whose keys are attributes. The same type holds
 * optional nested entries under Details, which lets the file form a tree.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Norvatec.FlowGate500.Domain.Frontend.UserGuidance
{
    [XmlRoot("StatusRecommendations", Namespace = "Norvatec.FlowGate500.Domain.Frontend.UserGuidance", IsNullable = true, ElementName = "StatusRecommendations")]
    public class StatusEvent
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while it reads.
        /// </summary>
        public StatusEvent()
        {
        }

        public StatusEvent(string regKey, int bitPosition, string code, StatusEventType eventType, string eventResourceKey, string recommendationResourceKey)
            : this()
        {
            this.RegKey = regKey;
            this.BitPosition = bitPosition;
            this.Code = code;
            this.EventType = eventType;
            this.Event = eventResourceKey;
            this.Recommendation = recommendationResourceKey;
        }

        [XmlAttributeAttribute("Register")]
        public string RegKey { get; set; }

        [XmlAttributeAttribute("Bit")]
        public int BitPosition { get; set; }

        [XmlAttributeAttribute("Code")]
        public string Code { get; set; }
        
        /// <summary>
        /// A null list writes no children. Each item becomes its own StatusRecommendation element,
        /// with no wrapper element around them.
        /// </summary>
        [XmlElement("StatusRecommendation")]
        public List<StatusEvent> Details { get; set; }

        /// <summary>
        /// This is written as the enum member name, for example Warning rather than 2.
        /// </summary>
        [XmlAttributeAttribute("Type")]
        public StatusEventType EventType { get; set; }
        
        [XmlAttributeAttribute("Event")]
        public string Event { get; set; }

        [XmlAttributeAttribute("Recommendation")]
        public string Recommendation { get; set; }
    }
}
