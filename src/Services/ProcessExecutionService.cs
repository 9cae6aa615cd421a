using System.Diagnostics;
using PersonalToolBox.Models;

namespace PersonalToolBox.Services;

public class ProcessExecutionService : IProcessExecutionService
{
    private readonly ILogService _logService;
    private readonly IDataService _dataService;

    public ProcessExecutionService(ILogService logService, IDataService dataService)
    {
        _logService = logService;
        _dataService = dataService;
    }

    /// <summary>
    /// A group runs, in its order, each member tool that is still in the config. Failures are
    /// logged, never thrown.
    /// </summary>
    public async Task ExecuteAsync(ToolItem tool)
    {
        if (!tool.IsGroup)
        {
            await StartAsync(tool);
            return;
        }

        _logService.Info($"正在启动组合: {tool.Name}");
        foreach (var id in tool.ToolIds)
        {
            var member = _dataService.Config.Tools.FirstOrDefault(t => t.Id == id);
            if (member != null)
            {
                await StartAsync(member);
            }
        }
    }

    private async Task StartAsync(ToolItem tool)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(tool.Path))
            {
                throw new InvalidOperationException("路径为空");
            }

            // Through the shell, so documents, folders and links open as well as programs.
            var startInfo = new ProcessStartInfo(tool.Path, tool.Arguments) { UseShellExecute = true };
            await Task.Run(() => Process.Start(startInfo)?.Dispose());
            _logService.Info($"已启动: {tool.Name}");
        }
        catch (Exception ex)
        {
            _logService.Error($"启动失败: {tool.Name} ({ex.Message})");
        }
    }
}
