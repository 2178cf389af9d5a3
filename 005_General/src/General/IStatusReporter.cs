/*
 * Contract for reporting a status message with progress out of a maximum.
 */
namespace General
{
    public interface IStatusReporter
    {
        void ReportStatus(string message, int progress, int max);
    }
}
