namespace DataModel.ReportModels
{
    /// <summary>
    /// One couple of a dance in MarkingV2Model: its start number and the mark of each judge, in the
    /// order of the model's judges.
    /// </summary>
    public class MarkingV2PrintModel
    {
        public int Number { get; set; }

        public string[] Marks { get; set; }
    }
}
