using MiniExcelLibs;
using STS_3RW.Presenter.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Ralranor.Engine.Host
{
    /// <summary>
    /// Keeps the engine's settings as one JSON object in a file, rewritten on each save.
    /// </summary>
    public class JsonFileSettingStorage : IApplicationSettingStorage
    {
        private readonly string filePath;
        private readonly Dictionary<string, JsonElement> values;

        public JsonFileSettingStorage(string filePath)
        {
            this.filePath = filePath;
            values = File.Exists(filePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(filePath))
                : new Dictionary<string, JsonElement>();
        }

        public void SaveKey<T>(string key, T value)
        {
            values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(filePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }

        public T GetKey<T>(string key) where T : class
        {
            return values.TryGetValue(key, out var value) ? value.Deserialize<T>() : null;
        }
    }

    /// <summary>
    /// Stands for the host's file dialogs: asks for a path on the console and reads the next
    /// input line, so a scripted session gives the path on the line after the command.
    /// </summary>
    public class ConsoleFileDialogService : IFileDialogService
    {
        private readonly TextReader input;

        public ConsoleFileDialogService(TextReader input)
        {
            this.input = input;
        }

        public string GetOpenFilePath(string folderPath, string filter)
        {
            Console.WriteLine($"open dialog ({filter}) in '{folderPath}': path?");
            return input.ReadLine()?.Trim() ?? string.Empty;
        }

        public string GetSaveFilePath(string folderPath, string filter, string suggestedFileName)
        {
            Console.WriteLine($"save dialog ({filter}) in '{folderPath}', suggested '{suggestedFileName}': path?");
            return input.ReadLine()?.Trim() ?? string.Empty;
        }
    }

    /// <summary>
    /// Writes each report to an HTML file instead of printing it.
    /// </summary>
    public class FileReportHandler : IReportHandler
    {
        private readonly string filePath;

        public FileReportHandler(string filePath)
        {
            this.filePath = filePath;
        }

        public void HandleReport(string html)
        {
            File.WriteAllText(filePath, html);
            Console.WriteLine($"report written to {Path.GetFullPath(filePath)}");
        }
    }

    /// <summary>
    /// Shows the help document of a language when the host has one in its help folder.
    /// </summary>
    public class FolderHelpService : IShowHelpService
    {
        private readonly string helpFolder;

        public FolderHelpService(string helpFolder)
        {
            this.helpFolder = helpFolder;
        }

        public bool ShowHelp(string culture)
        {
            var path = Path.Combine(helpFolder, culture + ".html");
            if (!File.Exists(path))
            {
                return false;
            }

            Console.WriteLine($"help: {Path.GetFullPath(path)}");
            return true;
        }
    }

    /// <summary>
    /// Prints the order address instead of opening a browser.
    /// </summary>
    public class PrintingOrderService : IOrderSoftStarterService
    {
        public void Order(string orderAddress)
        {
            Console.WriteLine($"order: {orderAddress}");
        }
    }

    /// <summary>
    /// Reads the first sheet of an .xlsx template; the first row holds the column names.
    /// </summary>
    public class MiniExcelTemplateReadingService : IExcelTemplateReadingService
    {
        public IList<IDictionary<string, string>> ReadRows(string filePath)
        {
            return MiniExcel.Query(filePath, useHeaderRow: true)
                .Cast<IDictionary<string, object>>()
                .Select(row => (IDictionary<string, string>)row.ToDictionary(cell => cell.Key, cell => Convert.ToString(cell.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty))
                .ToList();
        }
    }
}
