/*
 * Builds the simulation report in three stages. ReportSources visits every presenter and keeps
 * what each one exposes. GenerateReportCommand then checks that a model, a motor, a header and a
 * selected starter were found. Finally ReportWriter appends the HTML sections to one StringBuilder
 * in a fixed order. The writer depends on that check: it reads the starter, its filterer and the
 * header directly. The selection tab's contactor order model reuses the same collection step and
 * the static FinalMLFB and Contactors helpers, so the tab and the report agree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Ralranor.Engine.Report;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Model.SoftStarterRecommendedSettings;
using STS_3RW.Presenter.Interface;
using STS_3RW.View.ViewModel;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Makes the simulation report, a self-contained HTML document read from the presenters
    /// through a visitor, and hands it to the IReportRunner. Without a chosen starter no report
    /// can be made: the data's invalid-content action runs instead.
    /// </summary>
    public class GenerateReportCommand : ICommand<GenerateReportCommandData>
    {
        private readonly IDependencyContainer container;

        public GenerateReportCommand(IDependencyContainer container)
        {
            this.container = container;
        }

        public void Execute(GenerateReportCommandData data)
        {
            // When GetReportContent returns null it has already run the invalid-content action, so
            // nothing more is done here.
            var html = GetReportContent(data);
            if (html != null)
            {
                container.GetInstance<IReportRunner>().Run(html);
            }
        }

        /// <summary>The report as HTML, or null (after the invalid-content action) without a starter.</summary>
        public string GetReportContent(GenerateReportCommandData data)
        {
            // The sources are collected afresh on every call; nothing is cached between reports.
            var sources = ReportSources.Collect(data.Presenters);
            if (!sources.IsValid)
            {
                data.InvalidReportContentAction?.Invoke();
                return null;
            }

            // A new writer is built for each report because its StringBuilder is only ever
            // appended to.
            return new ReportWriter(container, sources, data.Culture).Write();
        }

        /// <summary>
        /// The <see cref="ContactorOrderModel"/> of the chosen starter. No starter is a normal
        /// state of the selection tab, so the invalid-content action does not run.
        /// </summary>
        public object GetContactorsForOrder(GenerateReportCommandData data)
        {
            var sources = ReportSources.Collect(data.Presenters);
            var starter = sources.Starter?.Starter;
            // Without a starter, the order model gets a null model, a null article number and an
            // empty contactor list.
            return starter == null
                ? new ContactorOrderModel(null, null, new List<LineContactor>())
                : new ContactorOrderModel(starter.Model, FinalMLFB(container, sources), Contactors(container, starter).ToList());
        }

        /// <summary>
        /// The selection tab's final article number; before it has one, the article number
        /// built from the filterer's options, or the base number while they are incomplete.
        /// </summary>
        internal static string FinalMLFB(IDependencyContainer container, ReportSources sources)
        {
            // A final number set on the selection tab always wins. Null or empty falls through to
            // the calculation.
            if (!string.IsNullOrEmpty(sources.FinalMLFB))
            {
                return sources.FinalMLFB;
            }

            // Callers reach this point only with a selected starter. Starter is read through
            // Filterer, so a non-null starter also means a non-null filterer.
            var starter = sources.Starter.Starter;
            var filterer = sources.Filterer;
            try
            {
                // Only an ArgumentException falls back to the base article number; any other
                // exception propagates to the caller.
                return container.GetInstance<IMLFBCalculator>().Calculate(starter, filterer.ControlSupplyVoltage, filterer.TerminalType, filterer.MainSupplyVoltage);
            }
            catch (ArgumentException)
            {
                return starter.ArticleNumber;
            }
        }

        internal static IEnumerable<LineContactor> Contactors(IDependencyContainer container, SoftStarter starter)
        {
            // Contactors are looked up by starter model, so the report table and the order model
            // list the same ones.
            return container.GetInstance<ILineContactorRepository>().GetContactors(starter.Model);
        }
    }

    /// <summary>What the report reads from the presenters, gathered by visiting each one.</summary>
    internal sealed class ReportSources : IPresenterVisitor
    {
        /// <summary>
        /// The data tab sets this. The graph tab and then the filterer supply it only when it is
        /// still unset.
        /// </summary>
        public CalculationModel Model { get; private set; }

        public Motor ViewMotor { get; private set; }

        public SoftStarterFilterer Filterer { get; private set; }

        public string FinalMLFB { get; private set; }

        public IList<string> OrderList { get; private set; }

        public ReportHeaderData ReportHeaderData { get; private set; }

        public DataQualityModel QualityModel { get; private set; }

        /// <summary>
        /// Null when no filterer was visited or the filterer has no selected starter.
        /// </summary>
        public FilteredSoftStarter Starter => Filterer?.SelectedStarter;

        /// <summary>The shown motor when the data tab has one, else the model's.</summary>
        public Motor Motor => ViewMotor != null && !ViewMotor.IsEmpty ? ViewMotor : Model?.Motor ?? ViewMotor;

        /// <summary>
        /// These are the values ReportWriter reads without checking. OrderList, QualityModel and
        /// FinalMLFB may stay null.
        /// </summary>
        public bool IsValid => Model != null && Motor != null && ReportHeaderData != null && Starter?.Starter != null;

        public static ReportSources Collect(IEnumerable<IVisitablePresenter> presenters)
        {
            var sources = new ReportSources();
            foreach (var presenter in presenters)
            {
                // Visits happen in the presenters' order. This matters where a later visit
                // overwrites an earlier one: a data tab always replaces Model, and a selection tab
                // replaces FinalMLFB and OrderList.
                presenter.Accept(sources);
            }

            // The filterer's model is used only after every presenter was visited, so a model from
            // a data or graph tab takes precedence whatever the order.
            sources.Model ??= sources.Filterer?.Model;
            return sources;
        }

        public void Visit(DataTabPresenter presenter)
        {
            // This is unconditional: the data tab's model replaces any model a graph tab set
            // earlier.
            Model = presenter.Model;
            ViewMotor = presenter.ViewMotor;
        }

        public void Visit(GraphTabPresenter presenter)
        {
            // Fills Model only when no other presenter has set it.
            Model ??= presenter.Model;
        }

        public void Visit(SelectionTabPresenter presenter)
        {
            // When the selection tab has no filterer, one already taken from the report tab is
            // kept.
            Filterer = presenter.Filterer ?? Filterer;
            FinalMLFB = presenter.FinalMLFB;
            OrderList = presenter.OrderList;
        }

        public void Visit(ReportTabPresenter presenter)
        {
            ReportHeaderData = presenter.ReportHeaderData;
            // A non-null filterer from the selection tab always wins over this one, in either
            // visit order.
            Filterer ??= presenter.Filterer;
        }

        public void Visit(DataQualityPresenter presenter)
        {
            QualityModel = presenter.Model;
        }
    }

    /// <summary>
    /// Writes the report's HTML. Every text from data or resources passes WebUtility.HtmlEncode;
    /// labels are resource ids looked up in the report culture.
    /// </summary>
    internal sealed class ReportWriter
    {
        /// <summary>
        /// Font size handed to GraphSvgCreator for chart legends.
        /// </summary>
        private const int LegendFontSize = 10;

        /// <summary>
        /// Each name must exist both as a string property with the Author and the Customer prefix
        /// and as a label resource. The array order is the order of the rows.
        /// </summary>
        private static readonly string[] AddressFields = { "Name", "Company", "Department", "Street", "CityPostCode", "Country", "Phone", "Email", "ReferenceNo" };

        /// <summary>
        /// Write appends the whole document here, so each ReportWriter produces one report.
        /// </summary>
        private readonly StringBuilder html = new StringBuilder();
        private readonly IDependencyContainer container;
        private readonly ReportSources sources;
        private readonly CalculationModel model;
        private readonly CultureInfo culture;
        private readonly MetricSystem metric;

        public ReportWriter(IDependencyContainer container, ReportSources sources, CultureInfo culture)
        {
            this.container = container;
            this.sources = sources;
            this.culture = culture;
            // Reading model.Metric needs a non-null model, which IsValid ensures before this
            // constructor runs.
            model = sources.Model;
            // This unit system decides every converted row, unit label and chart axis.
            metric = model.Metric;
        }

        public string Write()
        {
            // The calls run in report order. WriteHeader must come first because it opens the
            // html, head and body elements, which are closed after the disclaimer.
            WriteHeader(sources.ReportHeaderData);
            WriteSupplyAndEnvironment();
            WriteMotor(sources.Motor);
            WriteLoad();
            WriteApplicationParameters();
            WriteCharts();
            WriteStarter();
            WriteRecommendedSettings();
            WriteFeederComponents(sources.ReportHeaderData);
            WriteContactors();
            WriteOrderList();
            WriteDataQuality(sources.QualityModel);
            html.Append("<p class=\"disclaimer\">").Append(Encode(Text("Report_Disclaimer_Description"))).Append("</p>\n</body>\n</html>\n");
            return html.ToString();
        }

        private void WriteHeader(ReportHeaderData header)
        {
            var title = Text("ReportForm_Header");
            // The project name is added to the page title only when it is set, as title + " - " +
            // name. The h1 always shows the plain title.
            html.Append("<!DOCTYPE html>\n<html lang=\"").Append(Encode(culture.Name)).Append("\">\n<head>\n<meta charset=\"utf-8\">\n<title>")
                .Append(Encode(string.IsNullOrEmpty(header.ProjectName) ? title : title + " - " + header.ProjectName))
                .Append("</title>\n<style>")
                .Append("body{font-family:Arial,Helvetica,sans-serif;font-size:12px;margin:24px;}")
                .Append("h1{font-size:20px;}h2{font-size:15px;border-bottom:1px solid #888;margin-top:20px;}")
                .Append("table{border-collapse:collapse;margin-bottom:8px;}td,th{padding:2px 10px 2px 0;text-align:left;vertical-align:top;}")
                .Append("th{border-bottom:1px solid #ccc;}.chart text{font-size:10px;}figure{display:inline-block;margin:0 24px 12px 0;}")
                .Append("</style>\n</head>\n<body>\n<h1>").Append(Encode(title)).Append("</h1>\n");

            Section("ReportTab_ProjectName_Description");
            Row("ReportTab_ProjectName_Description", header.ProjectName);
            // The date uses the report culture's short date pattern "d".
            Row("ReportTab_Date_Description", header.ProjectDate.ToString("d", culture));
            EndSection();

            // ReportHeaderData names the fields Author<Field> and Customer<Field>.
            foreach (var party in new[] { "Author", "Customer" })
            {
                Section("ReportTab_" + party + "_Description");
                foreach (var field in AddressFields)
                {
                    // Each Author or Customer field pair must be a string property of
                    // ReportHeaderData, or this line throws.
                    Row("ReportTab_" + field + "_Description", (string)typeof(ReportHeaderData).GetProperty(party + field).GetValue(header));
                }

                EndSection();
            }
        }

        private void WriteSupplyAndEnvironment()
        {
            Section("EnvironmentSupply_Description");
            // Converted rows take SI values; the last argument is the number of decimals shown.
            Row("Voltage_Description", model.Supply.Voltage, Quantity.Voltage, 0);
            Row("Frequency_Description", model.Supply.Frequency, Quantity.Frequency, 0);
            Row("ITNetwork_Description", YesNo(model.Supply.IsITNetwork));
            Row("Temperature_Description", model.EnvironmentalCondition.Temperature, Quantity.Temperature, 0);
            Row("Altitude_Description", model.EnvironmentalCondition.Altitude, Quantity.Altitude, 0);
            EndSection();
        }

        private void WriteMotor(Motor motor)
        {
            Section("MotorData_Description");
            Row("OrderNoColumn_Description", motor.OrderNo);
            Row("Manufacturer_Description", motor.Manufacturer);
            Row("RatedPower_Description", motor.RatedPower, Quantity.Power, 2);
            Row("RatedCurrent_Description", motor.RatedCurrent, Quantity.Current, 1);
            Row("RatedTorque_Description", motor.RatedTorque, Quantity.Torque, 1);
            Row("RatedSpeed_Description", motor.RatedSpeed, Quantity.Speed, 0);
            Row("Voltage_Description", motor.Voltage, Quantity.Voltage, 0);
            Row("Frequency_Description", motor.Frequency, Quantity.Frequency, 0);
            // The pole count is an integer and is formatted without a unit.
            Row("NumberOfPoles_Description", motor.NumberOfPoles.ToString(culture));
            // Unitless factors go through Number. For example, 6.5 with 2 decimals gives "6.50",
            // or "6,50" in a culture with a decimal comma.
            Row("StartingCurrentFactorColumn_Description", Number(motor.StartingCurrentFactor, 2));
            Row("ModelPropertyDescription_RelativeStartingTorque", Number(motor.RelStartingTorque, 2));
            Row("RelativeBreakdownTorque_Description", Number(motor.RelBreakdownTorque, 2));
            Row("MomentOfInertia_Description", motor.MomentOfInertia, Quantity.MomentOfInertia, 3);
            Row("EfficiencyClassColumn_Description", motor.EfficiencyClass);
            Row("MotorServiceFactor_Description", Number(motor.ServiceFactor, 2));
            EndSection();
        }

        private void WriteLoad()
        {
            var load = model.Load;
            Section("LoadData_Description");
            if (load != null)
            {
                // Custom loads show their own designation; predefined loads show the localized
                // name of their LoadType.
                Row("DataTabLoadType_Description", load.IsCustom ? load.Designation : LocalizationHelper.GetDescription(load.LoadType));
                Row("CurveType_Description", LocalizationHelper.GetDescription(load.CurveType));
            }

            // These model values are written even when the load is null.
            Row("LoadTorqueAtRatedSpeed_Description", model.LoadTorqueAtRatedSpeed, Quantity.Torque, 1);
            Row("MomentOfInertiaLoadShaft_Description", model.LoadMomentOfInertia, Quantity.MomentOfInertia, 3);
            // The load class is listed only when the simulation is based on it.
            if (model.IsSimulationBasedOnLoadClass)
            {
                Row("DataTabLoadClass_Description", LocalizationHelper.GetDescription(model.LoadClass));
            }

            // This row appears only for a positive limit.
            if (model.RelStartingCurrentLimit > 0)
            {
                Row("ApplicationParameters_RelativeStartingCurrent_Description", model.RelStartingCurrentLimit, Quantity.Percent, 0);
            }

            EndSection();
        }

        private void WriteApplicationParameters()
        {
            Section("GraphTab_ApplicationParameters_Description");
            Row("ApplicationParameters_StartingVoltage_Description", model.StartingVoltage, Quantity.Percent, 0);
            Row("ApplicationParameters_RelativeStartingTorque_Description", model.RelStartingTorque, Quantity.Percent, 0);
            Row("ApplicationParameters_StartingTime_Description", model.RampTime, Quantity.Time, 1);
            Row("GraphTab_StartWithCurrentLimiting_Text", YesNo(model.IsCurrentLimiting));
            if (model.IsCurrentLimiting)
            {
                Row("ApplicationParameters_RelativeStartingCurrent_Description", model.CurrentLimit, Quantity.Percent, 0);
                // Absolute current is the relative limit times the motor's rated current. For
                // example, a factor of 3 and 20 A give 60 A. Without a motor the value is 0.
                Row("ApplicationParameters_AbsoluteStartingCurrent_Description", model.CurrentLimit * (model.Motor?.RatedCurrent ?? 0), Quantity.Current, 1);
            }

            Row("ApplicationParameters_RealStartingTime_Description", model.RealStartingTime, Quantity.Time, 1);
            Row("Report_StartingCurrent_Description", model.StartingCurrent, Quantity.Current, 1);
            Row("Report_DOLStartingTime_Description", model.DolStartingTime, Quantity.Time, 1);
            Row("Report_DOLStartingCurrent_Description", model.DolStartingCurrent, Quantity.Current, 1);
            Row("ModelPropertyDescription_NumberOfStartsPerHour", Number(model.StartsPerHour, 0));
            Row("ModelPropertyDescription_OnPeriod", model.OnPeriod, Quantity.Percent, 0);
            EndSection();

            // Messages with empty text are dropped before both the check and the loop.
            var messages = model.Messages.Where(m => !string.IsNullOrEmpty(m.Message)).ToList();
            // The warning section is also written, possibly with no paragraphs, when a start is
            // not possible.
            if (!model.IsStartPossible || messages.Any())
            {
                Section("Report_Warning_Header");
                foreach (var message in messages)
                {
                    Paragraph(message.Message);
                }

                EndSection();
            }
        }

        private void WriteCharts()
        {
            // Both charts use the model's curves; the selector picks torque or current from each
            // point.
            Chart("GraphTab_TorqueOverSpeed_ChartTitle", "Torque_AxisTitle", Quantity.Torque, p => p.Torque,
                ("GraphTab_SOSTTorqueOverSpeed_LegendText", model.SoftStartCurve),
                ("GraphTab_DOLTorqueOverSpeed_LegendText", model.DolCurve),
                ("GraphTab_LoadTorqueOverSpeed_LegendText", model.LoadCurve));
            Chart("GraphTab_CurrentOverSpeed_ChartTitle", "Current_AxisTitle", Quantity.Current, p => p.Current,
                ("GraphTab_SOSTCurrentOverSpeed_LegendText", model.SoftStartCurve),
                ("GraphTab_DOLCurrentOverSpeed_LegendText", model.DolCurve));
        }

        private void WriteStarter()
        {
            // Not null here, because the writer is built only after IsValid.
            var filtered = sources.Starter;
            var starter = filtered.Starter;
            var filterer = sources.Filterer;
            Section("SoftStarters_Description");
            Row("SelectionTab_FinalMLFB_Description", GenerateReportCommand.FinalMLFB(container, sources));
            Row("SelectionTab_MLFB_Description", starter.ArticleNumber);
            Row("Report_Family_Description", starter.Family);
            Row("RatedCurrentColumn_Description", starter.RatedCurrent, Quantity.Current, 1);
            Row("SelectionTab_OLType_Description", starter.OverloadClass);
            Row("SelectionTab_ColumnNumberOfStartsPerHour_Description", filtered.MaxStartsPerHour.ToString(culture));
            // The thermal load is already a percentage and is shown with no decimals, so 82.6
            // becomes "83 %".
            Row("SelectionTab_ThermalLoad_Description", Number(filtered.ThermalLoadPercentage, 0) + " %");
            // Each option code chosen on the filterer is shown by the starter's text for that
            // code.
            Row("SelectionTab_ControlSupplyVoltage_Description", OptionText(starter.ControlSupplyVoltages, filterer.ControlSupplyVoltage));
            Row("SelectionTab_TypeOfTerminals_Description", OptionText(starter.TerminalTypes, filterer.TerminalType));
            Row("SelectionTab_MainSupplyVoltage_Description", OptionText(starter.MainVoltages, filterer.MainSupplyVoltage));
            // The additional functions row appears only when at least one function is selected.
            var functions = filterer.AdditionalFunctions.SelectedFunctions.ToList();
            if (functions.Any())
            {
                Row("AdditionalFunctions_Description", string.Join(", ", functions));
            }

            EndSection();
        }

        private void WriteRecommendedSettings()
        {
            // When the service returns no settings, no section is written.
            var settings = container.GetInstance<IRecommendSoftStarterSettingsService>().GetRecommendedSettings(sources.Starter.Starter, model).ToList();
            if (!settings.Any())
            {
                return;
            }

            Section("Report_RecommendedSettings_Header");
            foreach (var setting in settings)
            {
                // Setting keys are used as labels directly, without a resource lookup.
                RawLabelRow(setting.Key, setting.Value);
            }

            EndSection();
        }

        /// <summary>
        /// Lists the feeder main components of the header's choice: IEC coordination type when
        /// set, else UL SCCR; nothing when the header includes none.
        /// </summary>
        private void WriteFeederComponents(ReportHeaderData header)
        {
            if (header.CoordinationType == CoordinationType.None && header.SCCRType == SCCRType.None)
            {
                return;
            }

            var repository = container.GetInstance<IFeederComponentRepository>();
            var starterModel = sources.Starter.Starter.Model;
            // IEC takes precedence: when both types are set, the SCCR type is ignored.
            var isIEC = header.CoordinationType != CoordinationType.None;
            var components = isIEC ? repository.GetComponents(starterModel, header.CoordinationType) : repository.GetComponents(starterModel, header.SCCRType);
            Section("Report_FeederMainComponents_Header");
            // Coordination type One prints "1"; every other non-None value prints "2".
            Paragraph(isIEC
                ? "IEC, " + Text("ReportTab_CoordinationType_Description") + " " + (header.CoordinationType == CoordinationType.One ? "1" : "2")
                : "UL, " + Text(header.SCCRType == SCCRType.High ? "Report_HighSCCR_Description" : "Report_StandardSCCR_Description"));
            // An empty component list still gets the header row plus the no-components note.
            Table(
                new[] { Text("Report_ComponentKind_Description"), Text("ArticleNo_Description"), Text("Report_ComponentDescription_Description") },
                components.Select(c => new[] { c.Kind, c.ArticleNumber, c.Description }));
            EndSection();
        }

        private void WriteContactors()
        {
            var contactors = GenerateReportCommand.Contactors(container, sources.Starter.Starter).ToList();
            if (!contactors.Any())
            {
                return;
            }

            Section("Report_LineContactors_Header");
            // The note about required components is added when any contactor is mandatory.
            if (contactors.Any(c => c.IsMandatory))
            {
                Paragraph(Text("Additional_Components_Required"));
            }

            Table(
                new[] { Text("ArticleNo_Description"), Text("Report_ComponentDescription_Description"), Text("Report_Mandatory_Description") },
                contactors.Select(c => new[] { c.ArticleNumber, c.Description, YesNo(c.IsMandatory) }));
            EndSection();
        }

        private void WriteOrderList()
        {
            // Blank entries are dropped. A null or all-blank list writes no section.
            var orderList = sources.OrderList?.Where(m => !string.IsNullOrEmpty(m)).ToList();
            if (orderList == null || !orderList.Any())
            {
                return;
            }

            Section("OrderDialogboxTitle");
            Table(new[] { Text("ArticleNo_Description") }, orderList.Select(m => new[] { m }));
            EndSection();
        }

        private void WriteDataQuality(DataQualityModel quality)
        {
            if (quality == null)
            {
                return;
            }

            Section("DataQuality_Description");
            // The quality percentages are integers, written with " %" appended.
            Row("DataQuality_Description", quality.TotalQuality + " %");
            Row("MotorData_Description", quality.MotorQuality + " %");
            Row("LoadData_Description", quality.LoadQuality + " %");
            Row("MomentOfInertia_Description", quality.MomentOfInertiaQuality + " %");
            EndSection();
        }

        /// <summary>Text of an option by its code; the code itself when the starter has no text.</summary>
        private static string OptionText(IList<KeyValuePair<string, string>> options, string key)
        {
            // No chosen code gives an empty cell.
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            // Takes the first option whose key matches exactly. A null option list, no match or an
            // empty text falls back to the code itself.
            var text = options?.Where(o => o.Key == key).Select(o => o.Value).FirstOrDefault();
            return string.IsNullOrEmpty(text) ? key : text;
        }

        private string Text(string id)
        {
            return LocalizationHelper.GetString(id, culture);
        }

        private string Number(double value, int decimals)
        {
            // The format string is built with the invariant culture. For example, 2 decimals gives
            // "F2" and then formats the value in the report culture.
            return value.ToString("F" + decimals.ToString(CultureInfo.InvariantCulture), culture);
        }

        private string YesNo(bool value)
        {
            return Text(value ? "Yes_Description" : "No_Description");
        }

        private void Section(string titleId)
        {
            // Each Section opens a table that EndSection closes. Row, Paragraph and Table all
            // write inside it, so every Section call needs a matching EndSection.
            html.Append("<section>\n<h2>").Append(Encode(Text(titleId))).Append("</h2>\n<table>\n");
        }

        private void EndSection()
        {
            html.Append("</table>\n</section>\n");
        }

        private void Row(string labelId, string value)
        {
            RawLabelRow(Text(labelId), value);
        }

        /// <summary>A value given in SI (percent as a factor), shown in the report's unit system.</summary>
        private void Row(string labelId, double siValue, Quantity quantity, int decimals)
        {
            Row(labelId, Number(UnitConverter.ToDisplay(siValue, quantity, metric), decimals) + " " + UnitConverter.Unit(quantity, metric));
        }

        private void RawLabelRow(string label, string value)
        {
            // Both the label and the value are encoded here, so callers pass plain text.
            html.Append("<tr><th scope=\"row\">").Append(Encode(label)).Append("</th><td>").Append(Encode(value)).Append("</td></tr>\n");
        }

        /// <summary>A paragraph inside the open section (closes and reopens its table).</summary>
        private void Paragraph(string text)
        {
            // Closing and reopening the table keeps the paragraph out of it. This is valid only
            // between Section and EndSection.
            html.Append("</table>\n<p>").Append(Encode(text)).Append("</p>\n<table>\n");
        }

        /// <summary>A table with a header row; a note stands in for the rows when there are none.</summary>
        private void Table(string[] headers, IEnumerable<string[]> rows)
        {
            // The rows are materialised once so the loop and the empty check see the same rows.
            var rowList = rows.ToList();
            TableRow("th", headers);
            foreach (var row in rowList)
            {
                TableRow("td", row);
            }

            if (!rowList.Any())
            {
                // The colspan equals the number of headers, so the note spans the whole table.
                html.Append("<tr><td colspan=\"").Append(headers.Length.ToString(CultureInfo.InvariantCulture)).Append("\">")
                    .Append(Encode(Text("Report_NoComponents_Description"))).Append("</td></tr>\n");
            }
        }

        private void TableRow(string tag, IEnumerable<string> cells)
        {
            html.Append("<tr>");
            foreach (var cell in cells)
            {
                html.Append('<').Append(tag).Append('>').Append(Encode(cell)).Append("</").Append(tag).Append('>');
            }

            html.Append("</tr>\n");
        }

        /// <summary>
        /// Curves over speed as inline SVG. GraphSvgCreator writes texts as they are, so they are
        /// encoded here, and cannot scale a chart without a value above 0 on both axes.
        /// </summary>
        private void Chart(string titleId, string yAxisTitleId, Quantity quantity, Func<SimulationPoint, double> value, params (string LegendId, IReadOnlyList<SimulationPoint> Curve)[] series)
        {
            // A series' index becomes its SerieId, so the order of the series arguments fixes
            // their identity in the chart. Speed on x and the chosen value on y are both converted
            // to display units.
            var points = series.SelectMany((s, serieId) => s.Curve.Select(p => new ChartSeriePoint
            {
                SerieId = serieId,
                SerieName = Encode(Text(s.LegendId)),
                XValue = UnitConverter.ToDisplay(p.Speed, Quantity.Speed, metric),
                YValue = UnitConverter.ToDisplay(value(p), quantity, metric)
            })).ToList();

            html.Append("<section>\n<h2>").Append(Encode(Text(titleId))).Append("</h2>\n");
            // A model with no curve points, or with no speed above 0, gets the no-data note
            // instead of a figure.
            if (points.Any() && points.Max(p => p.XValue) > 0 && points.Max(p => p.YValue) > 0)
            {
                html.Append("<figure>").Append(GraphSvgCreator.Create(points, AxisTitle(yAxisTitleId, quantity), AxisTitle("Speed_AxisTitle", Quantity.Speed), LegendFontSize)).Append("</figure>\n");
            }
            else
            {
                html.Append("<p>").Append(Encode(Text("Report_NoChartData_Description"))).Append("</p>\n");
            }

            html.Append("</section>\n");
        }

        private string AxisTitle(string id, Quantity quantity)
        {
            // The unit goes in brackets after the localized title, and the whole string is encoded
            // for the SVG writer.
            return Encode(Text(id) + " [" + UnitConverter.Unit(quantity, metric) + "]");
        }

        private static string Encode(string text)
        {
            // Null becomes an empty string, so missing data gives an empty cell instead of
            // failing.
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }
}
