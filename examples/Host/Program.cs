/*
 * Builds an StsEngine whose console and file services all work in one folder, then reads commands
 * from standard input one line at a time and passes each to Run. The loop ends when input ends,
 * when a quit command arrives or when the engine raises ExitClickedEvent. Before the loop,
 * WatchDialogs subscribes once to the notification and confirmation elements the engine reports at
 * that moment, so their messages and questions print as they are raised. The command loop and
 * ConsoleFileDialogService share one reader, so a command that opens a dialog takes the next input
 * line as its path. An exception from a command is printed and the session goes on.
 */
using STS_3RW.Model.Application;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Ralranor.Engine.Host
{
    /// <summary>
    /// Example host: creates the engine with console services and drives it by commands read
    /// from standard input, one per line, so a session can be scripted.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed once at start and again for any unknown command; keep it in step with the cases
        /// in Run.
        /// </summary>
        private const string Usage =
            "commands: list [id prefix] | show <id> | set <id> <value> | yes | no | open <path> | drop <path> | save-state | load-state | " +
            "report | compare <id> | starter <id> | reset <true|false> | order-add <mlfb> | order-remove <mlfb> | summary <motor|load|parameters|functions> | new | check-repository | " +
            "wait [ms] | quit";

        /// <summary>
        /// Shared by show, compare and starter, so every dump is indented the same way.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true };

        public static int Main(string[] args)
        {
            // The working folder holds the host's own files: settings, reports, help and the saved state.
            var folder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
            // Created so that settings.json, report.html and state.json can be written even when
            // the folder given as argument does not exist yet.
            Directory.CreateDirectory(folder);
            // This same reader goes to the file dialog service below, so dialog answers and
            // commands are read from one stream, in order.
            var input = Console.In;

            // The using declaration disposes the engine when Main returns, after the loop.
            using var engine = new StsEngine(new StsEngineDependencies
            {
                ApplicationPlatform = StsApplicationPlatform.Standard,
                ApplicationVersion = "1.0.0",
                SettingStorage = new JsonFileSettingStorage(Path.Combine(folder, "settings.json")),
                OrderService = new PrintingOrderService(),
                ReportHandler = new FileReportHandler(Path.Combine(folder, "report.html")),
                HelpService = new FolderHelpService(Path.Combine(folder, "help")),
                TemplateReadingService = new MiniExcelTemplateReadingService(),
                FileDialogService = new ConsoleFileDialogService(input)
            });

            var running = true;
            // The handler only clears the flag, and the loop checks it before it reads the next
            // line.
            engine.ExitClickedEvent += (s, e) => running = false;
            engine.LanguageChangedEvent += (s, language) => Console.WriteLine($"language changed to {language}");
            engine.NewSimulationEvent += (s, e) => Console.WriteLine("new simulation");
            WatchDialogs(engine);
            Console.WriteLine(Usage);

            string line;
            while (running && (line = input.ReadLine()) != null)
            {
                try
                {
                    // Run is evaluated before running is read, so if the engine raises an exit
                    // during this command, the flag stays false even though Run returned true.
                    running = Run(engine, line.Trim(), Path.Combine(folder, "state.json")) && running;
                }
                catch (Exception exception)
                {
                    // For example, "set" with no id throws IndexOutOfRangeException on parts[1],
                    // and the message is printed here.
                    Console.WriteLine($"error: {exception.GetType().Name}: {exception.Message}");
                }
            }

            // The exit code is 0 however the loop ended.
            return 0;
        }

        /// <summary>
        /// Prints notifications and questions as the engine raises them.
        /// </summary>
        private static void WatchDialogs(StsEngine engine)
        {
            // Only the elements that exist now get a handler; any element registered later is not
            // watched.
            foreach (var element in engine.GetAllInputElements().OfType<InputElementBase>())
            {
                if (element is NotificationElement notification)
                {
                    // Any property change is reported, so the notification prints each time it
                    // changes while its Value holds text.
                    notification.PropertyChanged += (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(notification.Value?.Text))
                        {
                            Console.WriteLine($"notification [{notification.Value.Type}] {notification.Value.Text} (field: {notification.Value.FieldId})");
                        }
                    };
                }
                else if (element is ConfirmationElement confirmation)
                {
                    confirmation.PropertyChanged += (s, e) =>
                    {
                        // Reacts only to changes of Value and skips the null that an answer writes
                        // when it clears the question.
                        if (e.PropertyName == nameof(ConfirmationElement.Value) && confirmation.Value != null)
                        {
                            Console.WriteLine($"question ({confirmation.Id}): {confirmation.Value.Header}: {confirmation.Value.Message} [yes: {confirmation.Value.OkText} / no: {confirmation.Value.NoText}]");
                        }
                    };
                }
            }
        }

        private static bool Run(StsEngine engine, string line, string statePath)
        {
            // Blank lines and lines starting with # are script comments and keep the session
            // running.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }

            // At most three parts, so that set keeps the rest of the line, spaces included, as its
            // value: "set a.b hello world" gives "set", "a.b" and "hello world".
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // The whole text after the command word, trimmed, so single-argument commands such as
            // open may take a path that contains spaces.
            var argument = line.Substring(parts[0].Length).Trim();
            switch (parts[0])
            {
                case "list":
                    // An empty argument lists every element that has an id, since StartsWith("")
                    // is true.
                    foreach (var listed in Elements(engine).Where(e => e.Id != null && e.Id.StartsWith(argument)))
                    {
                        Console.WriteLine($"{listed.Id} ({listed.ElementType})");
                    }
                    break;
                case "show":
                    foreach (var shown in Elements(engine).Where(e => e.Id == argument))
                    {
                        // Serializing as object uses the runtime type, so all public properties of
                        // the concrete element are shown.
                        Console.WriteLine(JsonSerializer.Serialize<object>(shown, JsonOptions));
                    }
                    break;
                case "set":
                    // When several elements share an id, the last one in engine order gets the
                    // value.
                    var element = Elements(engine).LastOrDefault(e => e.Id == parts[1]);
                    if (element == null)
                    {
                        Console.WriteLine($"no element {parts[1]}");
                        break;
                    }
                    // Without a value, set sends an empty string.
                    element.UpdateValue(parts.Length > 2 ? parts[2] : string.Empty);
                    break;
                case "yes":
                case "no":
                    // The open question is the first confirmation element that holds one.
                    var question = Elements(engine).OfType<ConfirmationElement>().FirstOrDefault(c => c.Value != null);
                    // Does nothing when no question is open.
                    question?.UpdateValue(parts[0] == "yes");
                    break;
                case "open":
                    engine.OpenFile(argument);
                    break;
                case "drop":
                    engine.OpenDraggedFile(argument);
                    break;
                case "save-state":
                    engine.SaveState();
                    // SaveState fills SavedState, which is written to state.json; a null
                    // SavedState gives an empty file.
                    File.WriteAllText(statePath, engine.GetSimulationState().SavedState ?? string.Empty);
                    Console.WriteLine($"state saved to {statePath}");
                    break;
                case "load-state":
                    if (File.Exists(statePath))
                    {
                        // Without a state file, LoadState uses whatever SavedState already holds.
                        engine.GetSimulationState().SavedState = File.ReadAllText(statePath);
                    }
                    engine.LoadState();
                    break;
                case "report":
                    var report = engine.GetReportContent();
                    Console.WriteLine(report == null ? "no report" : $"report: {report.Length} characters");
                    break;
                case "compare":
                    Console.WriteLine(JsonSerializer.Serialize(engine.GetStarterInfo(argument), JsonOptions));
                    break;
                case "starter":
                    Console.WriteLine(JsonSerializer.Serialize(engine.GetBasicStarterInfo(argument), JsonOptions));
                    break;
                case "reset":
                    // The argument says whether the simulation is based on a load class.
                    engine.ResetAdditionalFunctions(argument);
                    break;
                case "order-add":
                    Console.WriteLine(engine.AddToOrderList(argument) ? "added" : "not added");
                    break;
                case "order-remove":
                    Console.WriteLine(engine.RemoveFromOrderList(argument) ? "removed" : "not removed");
                    break;
                case "summary":
                    Summary(engine, argument);
                    break;
                case "new":
                    engine.NewSimulationRequest();
                    break;
                case "check-repository":
                    engine.CheckRepositoryState();
                    break;
                case "wait":
                    // Notifications are shown after a 600 ms window, so a script waits for them.
                    System.Threading.Thread.Sleep(int.TryParse(argument, out var milliseconds) ? milliseconds : 1000);
                    break;
                case "quit":
                    // Returning false ends the loop in Main.
                    return false;
                default:
                    // An unknown command prints the usage text and keeps the session running.
                    Console.WriteLine(Usage);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Every command looks the elements up again, so elements the engine adds during one
        /// command are found by the next.
        /// </summary>
        private static IEnumerable<InputElementBase> Elements(StsEngine engine)
        {
            // ToList, because an update may register further elements while the list is read.
            return engine.GetAllInputElements().OfType<InputElementBase>().ToList();
        }

        private static void Summary(StsEngine engine, string section)
        {
            // Each section name calls the engine method that a click on that summary would call;
            // an unknown name prints the valid names.
            switch (section)
            {
                case "motor":
                    engine.OnMotorSummaryClicked();
                    break;
                case "load":
                    engine.OnLoadSummaryClicked();
                    break;
                case "parameters":
                    engine.OnApplicationParametersSummaryClicked();
                    break;
                case "functions":
                    engine.OnAdditionalFunctionsSummaryClicked();
                    break;
                default:
                    Console.WriteLine("summary <motor|load|parameters|functions>");
                    break;
            }
        }
    }
}
