/*
 * Tests the config round trip through JSON, process launching for single tools and for groups,
 * failure logging, and the log collection. The launching tests run /bin/sh, so they expect a
 * Unix-like system.
 */
using PersonalToolBox.Models;
using PersonalToolBox.Services;

namespace PersonalToolBox.Tests;

public class ServiceTests
{
    [Fact]
    public void SavedConfigIsWhatANewServiceLoads()
    {
        // On Linux LocalApplicationData is $XDG_DATA_HOME when that folder exists.
        var home = Directory.CreateTempSubdirectory().FullName;
        // Each run gets its own empty data folder, so Load starts with no file and the real config
        // is never touched.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);

        var empty = new JsonDataService();
        empty.Load();
        // With no file, Load gives the defaults: no tools and the Dark theme.
        Assert.Empty(empty.Config.Tools);
        Assert.Equal("Dark", empty.Config.Theme);

        var category = new Category { Name = "开发" };
        empty.Config.Categories.Add(category);
        empty.Config.Tools.Add(new ToolItem { Name = "终端", Path = "/bin/sh", CategoryId = category.Id, HotKey = "Ctrl+Alt+T" });
        empty.Config.Theme = "Light";
        empty.Save();

        // A second instance can only see what is on disk, so these asserts check exactly what Save
        // wrote.
        var loaded = new JsonDataService();
        loaded.Load();
        Assert.Equal("开发", Assert.Single(loaded.Config.Categories).Name);
        var tool = Assert.Single(loaded.Config.Tools);
        Assert.Equal(("终端", "/bin/sh", category.Id, "Ctrl+Alt+T"), (tool.Name, tool.Path, tool.CategoryId, tool.HotKey));
        Assert.Equal("Light", loaded.Config.Theme);
    }

    [Fact]
    public async Task RunningAToolOrAGroupStartsItsPrograms()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // Each tool makes sh write a file named after it into the temp folder, so that file's
        // presence proves the tool ran.
        ToolItem Writer(string name) => new() { Name = name, Path = "/bin/sh", Arguments = $"-c \"echo ok > '{dir}/{name}'\"" };
        // This service is never loaded or saved; only its in-memory Tools list is used to resolve
        // group members.
        var data = new JsonDataService();
        var first = Writer("first");
        var second = Writer("second");
        data.Config.Tools.AddRange([first, second]);
        var service = new ProcessExecutionService(new LogService(), data);

        await service.ExecuteAsync(Writer("single"));
        // The unknown "deleted" Id is skipped, and first and second still run in order.
        await service.ExecuteAsync(new ToolItem { Name = "组合", IsGroup = true, ToolIds = [first.Id, "deleted", second.Id] });

        foreach (var name in new[] { "single", "first", "second" })
        {
            var file = Path.Combine(dir, name);
            // Starting a process does not wait for it to finish, so each file gets up to 100 tries
            // of 100 ms, about ten seconds.
            for (var i = 0; i < 100 && !File.Exists(file); i++) await Task.Delay(100);
            Assert.True(File.Exists(file), name);
        }
    }

    [Fact]
    public async Task AToolWithAMissingPathLogsAnError()
    {
        var log = new LogService();
        var service = new ProcessExecutionService(log, new JsonDataService());

        // The shell start fails for the missing path; the service logs an Error instead of
        // throwing, and it adds no Info entry.
        await service.ExecuteAsync(new ToolItem { Name = "缺失", Path = "/no/such/program" });

        Assert.Equal(LogLevel.Error, Assert.Single(log.Logs).Level);
    }

    [Fact]
    public void LogAddsEntriesOfEachLevelAndClears()
    {
        var log = new LogService();
        log.Info("a");
        log.Warning("b");
        log.Error("c");
        Assert.Equal([LogLevel.Info, LogLevel.Warning, LogLevel.Error], log.Logs.Select(e => e.Level));
        Assert.Equal("c", log.Logs[2].Message);

        log.Clear();
        Assert.Empty(log.Logs);
    }
}
