/*
 * Severity levels for log entries: Info, then Warning, then Error.
 */
namespace PersonalToolBox.Models;

public enum LogLevel
{
    Info,
    Warning,
    Error
}
