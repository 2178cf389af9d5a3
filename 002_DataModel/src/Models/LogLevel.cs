/*
 * Levels numbered 0 to 4, Error lowest through Verbos highest.
 */
namespace DataModel.Models
{
    public enum LogLevel
    {
        Error,
        Warning,
        Info,
        Debug,
        Verbos
    }
}
