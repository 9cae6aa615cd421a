/*
 * Logging contract with one method for each severity, Clear, and the entries held in an observable
 * collection that views can bind to.
 */
using System.Collections.ObjectModel;
using PersonalToolBox.Models;

namespace PersonalToolBox.Services;

public interface ILogService
{
    ObservableCollection<LogEntry> Logs { get; }
    void Info(string message);
    void Warning(string message);
    void Error(string message);
    void Clear();
}
