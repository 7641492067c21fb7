/*
 * Loads the status recommendations file once and keeps only the entries for one register in a
 * shared list that callers can replace. A private helper writes a copy of given entries to a
 * separate file, and only the first entry gets nested details.
 */
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.StorageService;

namespace Norvatec.FlowGate500.Domain.Frontend.UserGuidance
{
    public static class RecommendationsService
    {
        static RecommendationsService()
        {
            // This runs once, before the class is first used. If reading or parsing throws, every
            // later access throws TypeInitializationException.
            var statusRecommendationsCollection = FileStorageService.Deserialize<StatusEventCollection>(FileStorageService.StatusRecommendationsFilePath);
            // Entries are kept by exact string match on RegKey, so the entries for every other
            // register are dropped.
            CurrentStatusRecommendations = statusRecommendationsCollection.Collection.Where(recommendation => recommendation.RegKey == RegKey.REG_SYS_STATUS_DETAIL).ToList();
        }

        public static List<StatusEvent> CurrentStatusRecommendations { get; set; }

        private static void CreateTransformedFile(IEnumerable<StatusEvent> completeStatusRecommendations)
        {
            var resultRecommendations = new StatusEventCollection()
            {
                Collection = new List<StatusEvent>()
            };

            var i = 0;
            foreach (var recommendation in completeStatusRecommendations)
            {
                // Register, bit, type and event are copied, but code and recommendation are set to
                // the same fixed values for every item.
                var resultRecommendation = new StatusEvent(recommendation.RegKey, recommendation.BitPosition, "9999", recommendation.EventType, recommendation.Event, "HOW_TO_FIX");

                // Only the first item gets Details. The later items have a null list, so they are
                // written without nested elements.
                if (i == 0)
                {
                    var details = new StatusEvent("A", 0, "8888", StatusEventType.Error, "STATUS", "HOW_TO_FIX");

                    // Both entries point to the same object, so the file gets two identical nested
                    // elements.
                    resultRecommendation.Details = new List<StatusEvent>()
                        {details, details};
                }
                
                resultRecommendations.Collection.Add(resultRecommendation);
                i++;
            }

            FileStorageService.Serialize(resultRecommendations, "RecommendationsTree.xml");

            FileStorageService.Deserialize<StatusEventCollection>("RecommendationsTree.xml");
        }
    }
}
