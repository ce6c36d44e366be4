using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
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
    /// Makes the simulation report: a self-contained HTML document read from the presenters
    /// through a visitor (header, supply and environment, motor, load, application parameters,
    /// the torque and current charts as SVG, the chosen starter with its final article number,
    /// its recommended settings, feeder components and contactors). Execute hands it to the
    /// IReportRunner. Without a chosen starter no report can be made: the data's invalid-content
    /// action runs instead.
    /// </summary>
    public class GenerateReportCommand : ICommand<GenerateReportCommandData>
    {
        private const int LegendFontSize = 10;

        private readonly IDependencyContainer container;

        public GenerateReportCommand(IDependencyContainer container)
        {
            ArgumentHelper.IsArgumentNull(container);
            this.container = container;
        }

        /// <summary>
        /// Makes the report and hands it to the report runner (print or save by the host).
        /// </summary>
        public void Execute(GenerateReportCommandData data)
        {
            var html = GetReportContent(data);
            if (html != null)
            {
                container.GetInstance<IReportRunner>().Run(html);
            }
        }

        /// <summary>
        /// Returns the report as HTML, or null (after running the invalid-content action) when
        /// no starter is chosen.
        /// </summary>
        public string GetReportContent(GenerateReportCommandData data)
        {
            ArgumentHelper.IsArgumentNull(data);
            var sources = ReportSources.Collect(data.Presenters);
            if (!sources.IsValid)
            {
                data.InvalidReportContentAction?.Invoke();
                return null;
            }

            var writer = new ReportWriter(data.Culture ?? CultureInfo.InvariantCulture, sources.Model.Metric);
            writer.Begin(sources.ReportHeaderData);
            WriteHeader(writer, sources.ReportHeaderData);
            WriteSupplyAndEnvironment(writer, sources.Model);
            WriteMotor(writer, sources.Motor);
            WriteLoad(writer, sources.Model);
            WriteApplicationParameters(writer, sources.Model);
            WriteCharts(writer, sources.Model);
            WriteStarter(writer, sources, FinalMLFB(sources));
            WriteRecommendedSettings(writer, sources);
            WriteFeederComponents(writer, sources);
            WriteContactors(writer, sources);
            WriteOrderList(writer, sources);
            WriteDataQuality(writer, sources.QualityModel);
            return writer.End();
        }

        /// <summary>
        /// Returns the order-list model (a <see cref="ContactorOrderModel"/>) of the chosen
        /// starter; an empty model when none is chosen. Runs no invalid-content action, since an
        /// empty selection is a normal state of the selection tab.
        /// </summary>
        public object GetContactorsForOrder(GenerateReportCommandData data)
        {
            ArgumentHelper.IsArgumentNull(data);
            var sources = ReportSources.Collect(data.Presenters);
            var starter = sources.Starter?.Starter;
            if (starter == null)
            {
                return new ContactorOrderModel(null, null, null, null);
            }

            var contactors = Contactors(starter).ToList();
            var contactorNumbers = contactors.Select(c => c.ArticleNumber).ToList();
            var finalMLFB = FinalMLFB(sources);
            var mlfbs = new List<string> { finalMLFB };

            var pattern = ArticleNumberPattern(starter.ArticleNumber);
            foreach (var mlfb in sources.OrderList ?? new List<string>())
            {
                if (!string.IsNullOrEmpty(mlfb) && !mlfbs.Contains(mlfb) && pattern.IsMatch(mlfb))
                {
                    mlfbs.Add(mlfb);
                }
            }

            var rows = mlfbs.Select(m => new ContactorOrderRow(m, new List<string>(contactorNumbers))).ToList();
            return new ContactorOrderModel(starter.Model, finalMLFB, contactors, rows);
        }

        /// <summary>
        /// The selection tab's final article number; before it has one, the article number
        /// built from the filterer's options, or the base number while they are incomplete.
        /// </summary>
        private string FinalMLFB(ReportSources sources)
        {
            if (!string.IsNullOrEmpty(sources.FinalMLFB))
            {
                return sources.FinalMLFB;
            }

            var starter = sources.Starter.Starter;
            var filterer = sources.Filterer;
            try
            {
                var calculator = container.GetInstance<IMLFBCalculator>();
                return calculator?.Calculate(starter, filterer.ControlSupplyVoltage, filterer.TerminalType, filterer.MainSupplyVoltage) ?? starter.ArticleNumber;
            }
            catch (ArgumentException)
            {
                return starter.ArticleNumber;
            }
        }

        /// <summary>
        /// The base article number has '*' where the options go; each stands for one character.
        /// </summary>
        private static Regex ArticleNumberPattern(string articleNumber)
        {
            var escaped = Regex.Escape(articleNumber ?? string.Empty).Replace("\\*", ".");
            return new Regex("^" + escaped + "$", RegexOptions.CultureInvariant);
        }

        private IEnumerable<LineContactor> Contactors(SoftStarter starter)
        {
            var repository = container.GetInstance<ILineContactorRepository>();
            return repository?.GetContactors(starter.Model) ?? Enumerable.Empty<LineContactor>();
        }

        private static void WriteHeader(ReportWriter writer, ReportHeaderData header)
        {
            writer.Section("ReportTab_ProjectName_Description");
            writer.Row("ReportTab_ProjectName_Description", header.ProjectName);
            writer.Row("ReportTab_Date_Description", header.ProjectDate.ToString("d", writer.Culture));
            writer.EndSection();

            writer.Section("ReportTab_Author_Description");
            WriteAddress(writer, header.AuthorName, header.AuthorCompany, header.AuthorDepartment, header.AuthorStreet, header.AuthorCityPostCode, header.AuthorCountry, header.AuthorPhone, header.AuthorEmail, header.AuthorReferenceNo);
            writer.EndSection();

            writer.Section("ReportTab_Customer_Description");
            WriteAddress(writer, header.CustomerName, header.CustomerCompany, header.CustomerDepartment, header.CustomerStreet, header.CustomerCityPostCode, header.CustomerCountry, header.CustomerPhone, header.CustomerEmail, header.CustomerReferenceNo);
            writer.EndSection();
        }

        private static void WriteAddress(ReportWriter writer, string name, string company, string department, string street, string cityPostCode, string country, string phone, string email, string referenceNo)
        {
            writer.Row("ReportTab_Name_Description", name);
            writer.Row("ReportTab_Company_Description", company);
            writer.Row("ReportTab_Department_Description", department);
            writer.Row("ReportTab_Street_Description", street);
            writer.Row("ReportTab_CityPostCode_Description", cityPostCode);
            writer.Row("ReportTab_Country_Description", country);
            writer.Row("ReportTab_Phone_Description", phone);
            writer.Row("ReportTab_Email_Description", email);
            writer.Row("ReportTab_ReferenceNo_Description", referenceNo);
        }

        private static void WriteSupplyAndEnvironment(ReportWriter writer, CalculationModel model)
        {
            writer.Section("EnvironmentSupply_Description");
            writer.Row("Voltage_Description", model.Supply.Voltage, Quantity.Voltage, 0);
            writer.Row("Frequency_Description", model.Supply.Frequency, Quantity.Frequency, 0);
            writer.Row("ITNetwork_Description", writer.YesNo(model.Supply.IsITNetwork));
            writer.Row("Temperature_Description", model.EnvironmentalCondition.Temperature, Quantity.Temperature, 0);
            writer.Row("Altitude_Description", model.EnvironmentalCondition.Altitude, Quantity.Altitude, 0);
            writer.EndSection();
        }

        private static void WriteMotor(ReportWriter writer, Motor motor)
        {
            writer.Section("MotorData_Description");
            writer.Row("OrderNoColumn_Description", motor.OrderNo);
            writer.Row("Manufacturer_Description", motor.Manufacturer);
            writer.Row("RatedPower_Description", motor.RatedPower, Quantity.Power, 2);
            writer.Row("RatedCurrent_Description", motor.RatedCurrent, Quantity.Current, 1);
            writer.Row("RatedTorque_Description", motor.RatedTorque, Quantity.Torque, 1);
            writer.Row("RatedSpeed_Description", motor.RatedSpeed, Quantity.Speed, 0);
            writer.Row("Voltage_Description", motor.Voltage, Quantity.Voltage, 0);
            writer.Row("Frequency_Description", motor.Frequency, Quantity.Frequency, 0);
            writer.Row("NumberOfPoles_Description", motor.NumberOfPoles.ToString(writer.Culture));
            writer.Row("StartingCurrentFactorColumn_Description", writer.Number(motor.StartingCurrentFactor, 2));
            writer.Row("ModelPropertyDescription_RelativeStartingTorque", writer.Number(motor.RelStartingTorque, 2));
            writer.Row("RelativeBreakdownTorque_Description", writer.Number(motor.RelBreakdownTorque, 2));
            writer.Row("MomentOfInertia_Description", motor.MomentOfInertia, Quantity.MomentOfInertia, 3);
            writer.Row("EfficiencyClassColumn_Description", motor.EfficiencyClass);
            writer.Row("MotorServiceFactor_Description", writer.Number(motor.ServiceFactor, 2));
            writer.EndSection();
        }

        private static void WriteLoad(ReportWriter writer, CalculationModel model)
        {
            var load = model.Load;
            writer.Section("LoadData_Description");
            if (load != null)
            {
                var loadName = load.IsCustom ? load.Designation : LocalizationHelper.GetDescription(load.LoadType);
                writer.Row("DataTabLoadType_Description", loadName);
                writer.Row("CurveType_Description", LocalizationHelper.GetDescription(load.CurveType));
            }

            writer.Row("LoadTorqueAtRatedSpeed_Description", model.LoadTorqueAtRatedSpeed, Quantity.Torque, 1);
            writer.Row("MomentOfInertiaLoadShaft_Description", model.LoadMomentOfInertia, Quantity.MomentOfInertia, 3);
            if (model.IsSimulationBasedOnLoadClass)
            {
                writer.Row("DataTabLoadClass_Description", LocalizationHelper.GetDescription(model.LoadClass));
            }

            if (model.RelStartingCurrentLimit > 0)
            {
                writer.Row("ApplicationParameters_RelativeStartingCurrent_Description", writer.Percent(model.RelStartingCurrentLimit));
            }

            writer.EndSection();
        }

        private static void WriteApplicationParameters(ReportWriter writer, CalculationModel model)
        {
            writer.Section("GraphTab_ApplicationParameters_Description");
            writer.Row("ApplicationParameters_StartingVoltage_Description", writer.Percent(model.StartingVoltage));
            writer.Row("ApplicationParameters_RelativeStartingTorque_Description", writer.Percent(model.RelStartingTorque));
            writer.Row("ApplicationParameters_StartingTime_Description", model.RampTime, Quantity.Time, 1);
            writer.Row("GraphTab_StartWithCurrentLimiting_Text", writer.YesNo(model.IsCurrentLimiting));
            if (model.IsCurrentLimiting)
            {
                writer.Row("ApplicationParameters_RelativeStartingCurrent_Description", writer.Percent(model.CurrentLimit));
                var ratedCurrent = model.Motor?.RatedCurrent ?? 0;
                writer.Row("ApplicationParameters_AbsoluteStartingCurrent_Description", model.CurrentLimit * ratedCurrent, Quantity.Current, 1);
            }

            writer.Row("ApplicationParameters_RealStartingTime_Description", model.RealStartingTime, Quantity.Time, 1);
            writer.Row("Report_StartingCurrent_Description", model.StartingCurrent, Quantity.Current, 1);
            writer.Row("Report_DOLStartingTime_Description", model.DolStartingTime, Quantity.Time, 1);
            writer.Row("Report_DOLStartingCurrent_Description", model.DolStartingCurrent, Quantity.Current, 1);
            writer.Row("ModelPropertyDescription_NumberOfStartsPerHour", writer.Number(model.StartsPerHour, 0));
            writer.Row("ModelPropertyDescription_OnPeriod", writer.Percent(model.OnPeriod));
            writer.EndSection();

            var messages = model.Messages?.Where(m => m != null && !string.IsNullOrEmpty(m.Message)).ToList();
            if (!model.IsStartPossible || (messages != null && messages.Any()))
            {
                writer.Section("Report_Warning_Header");
                foreach (var message in messages ?? new List<NotificationMessage>())
                {
                    writer.Paragraph(message.Message);
                }

                writer.EndSection();
            }
        }

        private static void WriteCharts(ReportWriter writer, CalculationModel model)
        {
            var metric = model.Metric;
            var speedLabel = writer.Text("Speed_AxisTitle") + " [" + UnitConverter.Unit(Quantity.Speed, metric) + "]";
            var torqueLabel = writer.Text("Torque_AxisTitle") + " [" + UnitConverter.Unit(Quantity.Torque, metric) + "]";
            var currentLabel = writer.Text("Current_AxisTitle") + " [" + UnitConverter.Unit(Quantity.Current, metric) + "]";

            var torquePoints = new List<ChartSeriePoint>();
            AddSeries(torquePoints, 0, writer.Text("GraphTab_SOSTTorqueOverSpeed_LegendText"), model.SoftStartCurve, p => p.Torque, Quantity.Torque, metric);
            AddSeries(torquePoints, 1, writer.Text("GraphTab_DOLTorqueOverSpeed_LegendText"), model.DolCurve, p => p.Torque, Quantity.Torque, metric);
            AddSeries(torquePoints, 2, writer.Text("GraphTab_LoadTorqueOverSpeed_LegendText"), model.LoadCurve, p => p.Torque, Quantity.Torque, metric);

            var currentPoints = new List<ChartSeriePoint>();
            AddSeries(currentPoints, 0, writer.Text("GraphTab_SOSTCurrentOverSpeed_LegendText"), model.SoftStartCurve, p => p.Current, Quantity.Current, metric);
            AddSeries(currentPoints, 1, writer.Text("GraphTab_DOLCurrentOverSpeed_LegendText"), model.DolCurve, p => p.Current, Quantity.Current, metric);

            writer.Chart("GraphTab_TorqueOverSpeed_ChartTitle", torquePoints, torqueLabel, speedLabel);
            writer.Chart("GraphTab_CurrentOverSpeed_ChartTitle", currentPoints, currentLabel, speedLabel);
        }

        /// <summary>
        /// Adds one curve as chart points in shown units (speed on x). The series name is
        /// HTML-encoded here because GraphSvgCreator writes it into the SVG as it is.
        /// </summary>
        private static void AddSeries(List<ChartSeriePoint> points, int serieId, string serieName, IReadOnlyList<SimulationPoint> curve, Func<SimulationPoint, double> value, Quantity quantity, MetricSystem metric)
        {
            if (curve == null)
            {
                return;
            }

            foreach (var point in curve)
            {
                points.Add(new ChartSeriePoint
                {
                    SerieId = serieId,
                    SerieName = WebUtility.HtmlEncode(serieName),
                    XValue = UnitConverter.ToDisplay(point.Speed, Quantity.Speed, metric),
                    YValue = UnitConverter.ToDisplay(value(point), quantity, metric),
                    ShowMarker = false,
                    ShowValue = false,
                    Value = string.Empty
                });
            }
        }

        private static void WriteStarter(ReportWriter writer, ReportSources sources, string finalMLFB)
        {
            var filtered = sources.Starter;
            var starter = filtered.Starter;
            var filterer = sources.Filterer;
            writer.Section("SoftStarters_Description");
            writer.Row("SelectionTab_FinalMLFB_Description", finalMLFB);
            writer.Row("SelectionTab_MLFB_Description", starter.ArticleNumber);
            writer.Row("Report_Family_Description", starter.Family);
            writer.Row("RatedCurrentColumn_Description", starter.RatedCurrent, Quantity.Current, 1);
            writer.Row("SelectionTab_OLType_Description", starter.OverloadClass);
            writer.Row("SelectionTab_ColumnNumberOfStartsPerHour_Description", filtered.MaxStartsPerHour.ToString(writer.Culture));
            writer.Row("SelectionTab_ThermalLoad_Description", writer.Number(filtered.ThermalLoadPercentage, 0) + " %");
            writer.Row("SelectionTab_ControlSupplyVoltage_Description", OptionText(starter.ControlSupplyVoltages, filterer.ControlSupplyVoltage));
            writer.Row("SelectionTab_TypeOfTerminals_Description", OptionText(starter.TerminalTypes, filterer.TerminalType));
            writer.Row("SelectionTab_MainSupplyVoltage_Description", OptionText(starter.MainVoltages, filterer.MainSupplyVoltage));
            var functions = filterer.AdditionalFunctions?.SelectedFunctions?.ToList();
            if (functions != null && functions.Any())
            {
                writer.Row("AdditionalFunctions_Description", string.Join(", ", functions));
            }

            writer.EndSection();
        }

        /// <summary>
        /// Text of a selection option by its code; the code itself when the starter lists no text.
        /// </summary>
        private static string OptionText(IList<KeyValuePair<string, string>> options, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            var text = options?.Where(o => o.Key == key).Select(o => o.Value).FirstOrDefault();
            return string.IsNullOrEmpty(text) ? key : text;
        }

        private void WriteRecommendedSettings(ReportWriter writer, ReportSources sources)
        {
            var service = container.GetInstance<IRecommendSoftStarterSettingsService>();
            var settings = service?.GetRecommendedSettings(sources.Starter.Starter, sources.Model)?.ToList();
            if (settings == null || !settings.Any())
            {
                return;
            }

            writer.Section("Report_RecommendedSettings_Header");
            foreach (var setting in settings)
            {
                writer.RawLabelRow(setting.Key, setting.Value);
            }

            writer.EndSection();
        }

        /// <summary>
        /// Lists the feeder main components of the header's choice: IEC coordination type when
        /// set, else UL SCCR; nothing when the header includes none.
        /// </summary>
        private void WriteFeederComponents(ReportWriter writer, ReportSources sources)
        {
            var header = sources.ReportHeaderData;
            var repository = container.GetInstance<IFeederComponentRepository>();
            if (repository == null || (header.CoordinationType == CoordinationType.None && header.SCCRType == SCCRType.None))
            {
                return;
            }

            var model = sources.Starter.Starter.Model;
            List<FeederComponent> components;
            string choice;
            if (header.CoordinationType != CoordinationType.None)
            {
                components = repository.GetComponents(model, header.CoordinationType).ToList();
                choice = "IEC, " + writer.Text("ReportTab_CoordinationType_Description") + " " + (header.CoordinationType == CoordinationType.One ? "1" : "2");
            }
            else
            {
                components = repository.GetComponents(model, header.SCCRType).ToList();
                choice = "UL, " + writer.Text(header.SCCRType == SCCRType.High ? "Report_HighSCCR_Description" : "Report_StandardSCCR_Description");
            }

            writer.Section("Report_FeederMainComponents_Header");
            writer.Paragraph(choice);
            writer.Table(
                new[] { writer.Text("Report_ComponentKind_Description"), writer.Text("ArticleNo_Description"), writer.Text("Report_ComponentDescription_Description") },
                components.Select(c => new[] { c.Kind, c.ArticleNumber, c.Description }));
            writer.EndSection();
        }

        private void WriteContactors(ReportWriter writer, ReportSources sources)
        {
            var contactors = Contactors(sources.Starter.Starter).ToList();
            if (!contactors.Any())
            {
                return;
            }

            writer.Section("Report_LineContactors_Header");
            if (contactors.Any(c => c.IsMandatory))
            {
                writer.Paragraph(writer.Text("Additional_Components_Required"));
            }

            writer.Table(
                new[] { writer.Text("ArticleNo_Description"), writer.Text("Report_ComponentDescription_Description"), writer.Text("Report_Mandatory_Description") },
                contactors.Select(c => new[] { c.ArticleNumber, c.Description, writer.YesNo(c.IsMandatory) }));
            writer.EndSection();
        }

        private static void WriteOrderList(ReportWriter writer, ReportSources sources)
        {
            var orderList = sources.OrderList?.Where(m => !string.IsNullOrEmpty(m)).ToList();
            if (orderList == null || !orderList.Any())
            {
                return;
            }

            writer.Section("OrderDialogboxTitle");
            writer.Table(new[] { writer.Text("ArticleNo_Description") }, orderList.Select(m => new[] { m }));
            writer.EndSection();
        }

        private static void WriteDataQuality(ReportWriter writer, DataQualityModel quality)
        {
            if (quality == null)
            {
                return;
            }

            writer.Section("DataQuality_Description");
            writer.Row("DataQuality_Description", quality.TotalQuality.ToString(writer.Culture) + " %");
            writer.Row("MotorData_Description", quality.MotorQuality.ToString(writer.Culture) + " %");
            writer.Row("LoadData_Description", quality.LoadQuality.ToString(writer.Culture) + " %");
            writer.Row("MomentOfInertia_Description", quality.MomentOfInertiaQuality.ToString(writer.Culture) + " %");
            writer.EndSection();
        }

        /// <summary>
        /// What the report reads from the presenters, gathered by visiting each one.
        /// </summary>
        private sealed class ReportSources : IPresenterVisitor
        {
            public CalculationModel Model { get; private set; }

            public Motor ViewMotor { get; private set; }

            public SoftStarterFilterer Filterer { get; private set; }

            public string FinalMLFB { get; private set; }

            public IList<string> OrderList { get; private set; }

            public ReportHeaderData ReportHeaderData { get; private set; }

            public DataQualityModel QualityModel { get; private set; }

            public FilteredSoftStarter Starter => Filterer?.SelectedStarter;

            /// <summary>
            /// The shown motor when the data tab has one, else the model's.
            /// </summary>
            public Motor Motor => ViewMotor != null && !ViewMotor.IsEmpty ? ViewMotor : Model?.Motor ?? ViewMotor;

            public bool IsValid => Model != null && Motor != null && ReportHeaderData != null && Starter?.Starter != null;

            public static ReportSources Collect(IEnumerable<IVisitablePresenter> presenters)
            {
                var sources = new ReportSources();
                foreach (var presenter in presenters ?? Enumerable.Empty<IVisitablePresenter>())
                {
                    presenter?.Accept(sources);
                }

                sources.Model ??= sources.Filterer?.Model;
                return sources;
            }

            public void Visit(DataTabPresenter presenter)
            {
                Model = presenter.Model;
                ViewMotor = presenter.ViewMotor;
            }

            public void Visit(GraphTabPresenter presenter)
            {
                Model ??= presenter.Model;
            }

            public void Visit(SelectionTabPresenter presenter)
            {
                Filterer = presenter.Filterer ?? Filterer;
                FinalMLFB = presenter.FinalMLFB;
                OrderList = presenter.OrderList;
            }

            public void Visit(ReportTabPresenter presenter)
            {
                ReportHeaderData = presenter.ReportHeaderData;
                Filterer ??= presenter.Filterer;
            }

            public void Visit(DataQualityPresenter presenter)
            {
                QualityModel = presenter.Model;
            }
        }

        /// <summary>
        /// Writes the HTML. Every text from data or resources passes WebUtility.HtmlEncode;
        /// labels are resource ids looked up in the report culture.
        /// </summary>
        private sealed class ReportWriter
        {
            private readonly StringBuilder html = new StringBuilder();
            private readonly MetricSystem metric;

            public ReportWriter(CultureInfo culture, MetricSystem metric)
            {
                Culture = culture;
                this.metric = metric;
            }

            public CultureInfo Culture { get; }

            public string Text(string id)
            {
                return LocalizationHelper.GetString(id, Culture);
            }

            public string Number(double value, int decimals)
            {
                return value.ToString("F" + decimals.ToString(CultureInfo.InvariantCulture), Culture);
            }

            public string Percent(double factor)
            {
                return Number(factor * 100.0, 0) + " %";
            }

            public string YesNo(bool value)
            {
                return Text(value ? "Yes_Description" : "No_Description");
            }

            public void Begin(ReportHeaderData header)
            {
                var title = Text("ReportForm_Header");
                html.Append("<!DOCTYPE html>\n<html lang=\"").Append(Encode(Culture.Name)).Append("\">\n<head>\n<meta charset=\"utf-8\">\n<title>")
                    .Append(Encode(string.IsNullOrEmpty(header.ProjectName) ? title : title + " - " + header.ProjectName))
                    .Append("</title>\n<style>")
                    .Append("body{font-family:Arial,Helvetica,sans-serif;font-size:12px;margin:24px;}")
                    .Append("h1{font-size:20px;}h2{font-size:15px;border-bottom:1px solid #888;margin-top:20px;}")
                    .Append("table{border-collapse:collapse;margin-bottom:8px;}td,th{padding:2px 10px 2px 0;text-align:left;vertical-align:top;}")
                    .Append("th{border-bottom:1px solid #ccc;}.chart text{font-size:10px;}figure{display:inline-block;margin:0 24px 12px 0;}")
                    .Append("</style>\n</head>\n<body>\n<h1>").Append(Encode(title)).Append("</h1>\n");
            }

            public string End()
            {
                html.Append("<p class=\"disclaimer\">").Append(Encode(Text("Report_Disclaimer_Description"))).Append("</p>\n</body>\n</html>\n");
                return html.ToString();
            }

            public void Section(string titleId)
            {
                html.Append("<section>\n<h2>").Append(Encode(Text(titleId))).Append("</h2>\n<table>\n");
            }

            public void EndSection()
            {
                html.Append("</table>\n</section>\n");
            }

            public void Row(string labelId, string value)
            {
                RawLabelRow(Text(labelId), value);
            }

            /// <summary>
            /// A physical value given in SI, written in the report's unit system with its unit.
            /// </summary>
            public void Row(string labelId, double siValue, Quantity quantity, int decimals)
            {
                var unit = UnitConverter.Unit(quantity, metric);
                Row(labelId, Number(UnitConverter.ToDisplay(siValue, quantity, metric), decimals) + (string.IsNullOrEmpty(unit) ? string.Empty : " " + unit));
            }

            public void RawLabelRow(string label, string value)
            {
                html.Append("<tr><th scope=\"row\">").Append(Encode(label)).Append("</th><td>").Append(Encode(value)).Append("</td></tr>\n");
            }

            /// <summary>
            /// A paragraph inside the open section (closes and reopens its table).
            /// </summary>
            public void Paragraph(string text)
            {
                html.Append("</table>\n<p>").Append(Encode(text)).Append("</p>\n<table>\n");
            }

            public void Table(string[] headers, IEnumerable<string[]> rows)
            {
                html.Append("<tr>");
                foreach (var header in headers)
                {
                    html.Append("<th>").Append(Encode(header)).Append("</th>");
                }

                html.Append("</tr>\n");
                var any = false;
                foreach (var row in rows)
                {
                    any = true;
                    html.Append("<tr>");
                    foreach (var cell in row)
                    {
                        html.Append("<td>").Append(Encode(cell)).Append("</td>");
                    }

                    html.Append("</tr>\n");
                }

                if (!any)
                {
                    html.Append("<tr><td colspan=\"").Append(headers.Length.ToString(CultureInfo.InvariantCulture)).Append("\">")
                        .Append(Encode(Text("Report_NoComponents_Description"))).Append("</td></tr>\n");
                }
            }

            /// <summary>
            /// A chart as inline SVG, drawn by GraphSvgCreator. The labels are encoded before they
            /// reach it, since it writes them into the SVG as they are. A curve without any value
            /// of at least 1 on both axes cannot be scaled by GraphSvgCreator and is left out.
            /// </summary>
            public void Chart(string titleId, List<ChartSeriePoint> points, string yAxisLabel, string xAxisLabel)
            {
                html.Append("<section>\n<h2>").Append(Encode(Text(titleId))).Append("</h2>\n");
                if (points.Any() && points.Max(p => p.XValue) >= 1 && points.Max(p => p.YValue) >= 1)
                {
                    html.Append("<figure>").Append(GraphSvgCreator.Create(points, Encode(yAxisLabel), Encode(xAxisLabel), LegendFontSize)).Append("</figure>\n");
                }
                else
                {
                    html.Append("<p>").Append(Encode(Text("Report_NoChartData_Description"))).Append("</p>\n");
                }

                html.Append("</section>\n");
            }

            private static string Encode(string text)
            {
                return WebUtility.HtmlEncode(text ?? string.Empty);
            }
        }
    }
}
