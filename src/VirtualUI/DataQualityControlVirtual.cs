/*
 * Shows data-quality results as five elements: a read-only header and four quality entries for
 * total, motor, load and moment-of-inertia data. The presenter passes SetInfoMessage four text
 * sections, and each one is parsed into a QualityValue. Its percentage comes from the first line,
 * and its grade from comparing that percentage with fixed thresholds. Its summary and tips come
 * from blank-line-separated blocks in the remaining lines. Notifications from the assigned
 * presenter are forwarded through this control's own event.
 */
using STS_3RW.Helpers;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;
using System;
using System.Linq;

namespace Ralranor.Engine.VirtualUI
{
    public class DataQualityControlVirtual : IDataQualityControl, IVirtualUI
    {
        private readonly InputElement<string> headerElement;
        private readonly InputElement<QualityValue> totalQualityElement;
        private readonly InputElement<QualityValue> motorQualityElement;
        private readonly InputElement<QualityValue> loadQualityElement;
        private readonly InputElement<QualityValue> momentOfInertiaQualityElement;

        private DataQualityPresenter presenter;

        /// <summary>
        /// Grade bounds, each exclusive: below 30 is Poor, below 70 Medium, below 100 Good, and 100
        /// or more Excellent.
        /// </summary>
        private const double PoorDataQualityThreshold = 30;
        private const double MediumDataQualityThreshold = 70;
        private const double GoodDataQualityThreshold = 100;

        public DataQualityPresenter Presenter
        {
            get => this.presenter;
            set
            {
                // Unsubscribing the previous presenter stops notifications being forwarded from
                // two presenters at once; assigning null throws when subscribing.
                if (this.presenter is not null)
                {
                    this.presenter.NotificationRaised -= PresenterOnNotificationRaised;
                }
                this.presenter = value;
                this.presenter.NotificationRaised += PresenterOnNotificationRaised;
            }
        }

        public event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        private void PresenterOnNotificationRaised(object sender, NotificationRaisedEventArgs args)
        {
            NotificationRaised?.Invoke(sender, args);
        }

        public DataQualityControlVirtual()
        {
            this.headerElement = new InputElement<string>
            {
                Id = "DataQuality.Header",
                DisplayText = LocalizationHelper.GetString("DataQualityInfoForm_Header"),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = true
            };

            // The empty UpdateAction means user changes to these entries trigger nothing.
            this.totalQualityElement = new InputElement<QualityValue>()
            {
                Id = "DataQuality.Total",
                UpdateAction = () => { },
                DisplayText = LocalizationHelper.GetString("DataQuality_Description"),
                Tooltip = LocalizationHelper.GetString("Details_ToolTip"),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };

            this.motorQualityElement = new InputElement<QualityValue>()
            {
                Id = "DataQuality.Motor",
                UpdateAction = () => { },
                DisplayText = LocalizationHelper.GetString("MotorData_Description"),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };

            this.loadQualityElement = new InputElement<QualityValue>()
            {
                Id = "DataQuality.Load",
                UpdateAction = () => { },
                DisplayText = LocalizationHelper.GetString("LoadData_Description"),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };

            this.momentOfInertiaQualityElement = new InputElement<QualityValue>()
            {
                Id = "DataQuality.MomentOfInertia",
                UpdateAction = () => { },
                DisplayText = LocalizationHelper.GetString("MomentOfInertia_Description"),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };
        }

        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);
            registry.RegisterInputElement(headerElement);
            registry.RegisterInputElement(totalQualityElement);
            registry.RegisterInputElement(motorQualityElement);
            registry.RegisterInputElement(loadQualityElement);
            registry.RegisterInputElement(momentOfInertiaQualityElement);
        }

        /// <summary>
        /// Always reads 0 and ignores writes.
        /// </summary>
        public int DataQualityPercentage { get => 0; set {} }

        public void SetInfoMessage(string[] qualityMessage)
        {
            // Expects at least four sections in the order total, motor, load, moment of inertia;
            // fewer throw IndexOutOfRangeException.
            ArgumentHelper.IsArgumentNull(qualityMessage);

            this.totalQualityElement.Value = this.GenerateQualityValue(qualityMessage[0]);
            this.motorQualityElement.Value = this.GenerateQualityValue(qualityMessage[1]);
            this.loadQualityElement.Value = this.GenerateQualityValue(qualityMessage[2]);
            this.momentOfInertiaQualityElement.Value = this.GenerateQualityValue(qualityMessage[3]);
        }

        private QualityValue GenerateQualityValue(string message)
        {
            var percentage = this.SectionPercentage(message);
            var grade = this.SectionGrade(percentage);

            // The grade word also forms the localization key for its description, e.g.
            // DataQuality.Grade.Medium.
            return new QualityValue
            {
                Grade = grade,
                GradeDescription = LocalizationHelper.GetString("DataQuality.Grade." + grade),
                Percentage = percentage,
                Summary = this.SectionInfo(message),
                Tips = this.SectionImprovements(message)
            };
        }

        private string SectionGrade(int percentage)
        {
            if (percentage < PoorDataQualityThreshold)
            {
                return "Poor";
            }
            if (percentage < MediumDataQualityThreshold)
            {
                return "Medium";
            }
            if (percentage < GoodDataQualityThreshold)
            {
                return "Good";
            }
            return "Excellent";
        }

        private int SectionPercentage(string sectionMessage)
        {
            // Lines are split on Environment.NewLine, so text that uses a different line ending
            // stays as one line.
            var firstLine = sectionMessage.Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0];
            var tokens = firstLine.Split(' ');
            // The percentage is the second-to-last space-separated token of the first line, e.g. a
            // first line ending "is 85 %" yields 85; a token that is not an integer throws
            // FormatException.
            return int.Parse(tokens[^2]);
        }

        private string[] SectionInfo(string sectionMessage)
        {
            // The summary is the first block of non-empty lines after the first line, skipping
            // blanks before it, e.g. lines [first, "", "a", "b", "", "c"] give ["a", "b"].
            return sectionMessage.Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                .Skip(1).SkipWhile(string.IsNullOrEmpty).TakeWhile(s => !string.IsNullOrEmpty(s)).ToArray();
        }

        private string[] SectionImprovements(string sectionMessage)
        {
            // Skips the first line, the blanks, the summary block and the blanks after it, then
            // drops one more line and takes the next non-empty block, removing a two-tabs-and-dash
            // prefix and trimming, e.g. [first, "a", "", "Tips:", two tabs then "-x", two tabs
            // then "-y"] give ["x", "y"].
            return sectionMessage.Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                .Skip(1).SkipWhile(string.IsNullOrEmpty).SkipWhile(s => !string.IsNullOrEmpty(s))
                .SkipWhile(string.IsNullOrEmpty)
                .Skip(1).TakeWhile(s => !string.IsNullOrEmpty(s)).Select(m => m.Replace("\t\t-", "").Trim()).ToArray();
        }

        public ConfirmationElement ConfirmationElement { get; set; }
        public IFileDialogService FileDialogService { get; set; }
    }
}
