/*
 * One log line: its level, message and local creation time.
 */
namespace PersonalToolBox.Models;

public class LogEntry
{
    public DateTime Time { get; set; } = DateTime.Now;
    public LogLevel Level { get; set; }
    public string Message { get; set; } = string.Empty;
}
