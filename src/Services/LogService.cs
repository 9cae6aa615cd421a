/*
 * Keeps log entries in an observable collection so bound views see each change; Info, Warning and
 * Error each append one entry stamped with its creation time, and Clear empties it.
 */
using System.Collections.ObjectModel;
using PersonalToolBox.Models;

namespace PersonalToolBox.Services;

/// <summary>
/// Appends directly: every caller runs on the UI thread.
/// </summary>
public class LogService : ILogService
{
    public ObservableCollection<LogEntry> Logs { get; } = new();

    public void Info(string message) => Add(LogLevel.Info, message);
    public void Warning(string message) => Add(LogLevel.Warning, message);
    public void Error(string message) => Add(LogLevel.Error, message);

    public void Clear()
    {
        Logs.Clear();
    }

    private void Add(LogLevel level, string message)
    {
        // Entries stay in call order, so the newest is last.
        Logs.Add(new LogEntry { Level = level, Message = message });
    }
}
