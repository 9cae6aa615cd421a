/*
 * Contract for starting a tool asynchronously; HotKeyManager calls it without awaiting the task.
 */
using PersonalToolBox.Models;

namespace PersonalToolBox.Services;

public interface IProcessExecutionService
{
    Task ExecuteAsync(ToolItem tool);
}
