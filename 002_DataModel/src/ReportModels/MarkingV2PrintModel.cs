namespace DataModel.ReportModels
{
    /// <summary>
    /// One printed marking sheet of the judging system 2, listed per key in MarkingV2Model. Nothing
    /// reads a member of it yet.
    /// </summary>
    public class MarkingV2PrintModel
    {
    }
}
