/*
 * Holds seven integer copy counts, one per report, and is marked serializable so the runtime's
 * serializers can persist it.
 */
namespace Scrutinus.Dialogs.DialogViewModels
{
    [System.Serializable]
    public class NumberOfCopiesCollectedReports
    {
        public int NumberCyrofenAppendix { get; set; }
        public int NumberCyrofenPart1 { get; set; }
        public int NumberFirstPage { get; set; }
        public int NumberResultTotal { get; set; }
        public int NumberSkatingTable { get; set; }
        public int NumberSortedByResult { get; set; }
        public int NumberStartListWithResult { get; set; }
    }
}
