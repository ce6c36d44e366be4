/*
 * Builds the element-based version of the additional functions form and keeps it in step with a
 * presenter. Initialize creates one input element per option, taking captions and tooltips from
 * localization. Each element's update action calls a presenter handler, some followed by the
 * general ConfigurationChanged. The presenter then reads and writes options through the interface
 * properties, each backed by one element's Value, and turns elements on and off or shows and hides
 * them. A few setters also control whether dependent elements are visible, and RegisterElements
 * passes every built element to a registry, so it must run after Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.ViewAbstraction;
using BaseFormVirtual = Ralranor.Engine.VirtualUI.BaseFormVirtual<STS_3RW.Presenter.AdditionalFunctionsFormPresenter>;

namespace Ralranor.Engine.VirtualUI
{
    /// <summary>
    /// The class plays two roles. Its public properties and Enable/Disable methods form the
    /// IAdditionalFunctionsForm surface the presenter talks to, and RegisterElements exposes the
    /// same elements to an input element registry. All option state lives in the elements; the
    /// class keeps no separate values of its own.
    /// </summary>
    public class AdditionalFunctionsControlVirtual
    : BaseFormVirtual,
      IAdditionalFunctionsForm,
      IVirtualUI
    {
        #region Field declarations

        /// <summary>
        /// Every element field is null until Initialize assigns it, so no property, Enable/Disable
        /// method or RegisterElements call may come before Initialize has run. Field names and the
        /// element ids passed to the builder do not always match, and the id string is what
        /// identifies the element.
        /// </summary>
        private TextInputElement mountingConditionsElement;
        private BooleanInputElement sideBySideMountingElement;
        private BooleanInputElement horizontalMountingElement;
        private TextInputElement sectionHeaderElement;
        private BooleanInputElement integratedDisplayElement; 
        private BooleanInputElement externalDisplayElement; 
        private ListInputElement hmiTypeElement; 
        private ListInputElement displayConnectionCableElement; 
        private BooleanInputElement ip65DoorMountingKitElement; 
        private TextInputElement accessoriesElement; 
        private TextInputElement certificationsElement; 
        private BooleanInputElement atexCertificationElement; 
        private ListInputElement communicationModulesElement; 
        private ListInputElement safetyLevelElement; 
        /// <summary>
        /// Although the element is numeric, its Value goes in and out as a string through
        /// RampDownTime, and its decimal digit rules come from SetTextBoxProperties.
        /// </summary>
        private NumericInputElement stoppingTimeElement; 
        private ListInputElement stoppingModeElement; 
        private BooleanInputElement alternativeStoppingElement; 
        private BooleanInputElement fullSpeedReverseElement; 
        private BooleanInputElement slowSpeedModeElement; 
        private BooleanInputElement autoparameterizationElement; 
        private BooleanInputElement pumpCleaningElement; 
        private BooleanInputElement analogOutputElement; 
        private BooleanInputElement conditionMonitoringElement; 
        private BooleanInputElement motorHeatingElement; 
        private BooleanInputElement deviceOverloadProtectionElement;
        private BooleanInputElement thermistorMotorProtectionElement;
        private BooleanInputElement motorOverloadProtectionElement; 
        private TextInputElement specialFunctionsElement; 
        private BooleanInputElement torqueControlElement; 
        private BooleanInputElement breakawayTorqueElement; 
        private BooleanInputElement softTorqueElement; 
        private TextInputElement startingModeElement; 
        private BooleanInputElement externalBypassOperationElement; 
        private BooleanInputElement failsafeFunctionalityElement;
        private BooleanInputElement webServerElement;
        private BooleanInputElement opcUaServerElement;
        private TextInputElement communicationParametersElement;

        /// <summary>
        /// These three elements hold the ATEX sub-choices. Unlike the main ATEX element they carry
        /// tooltips, and each reports to its own presenter handler before ConfigurationChanged.
        /// </summary>
        private BooleanInputElement atexCertificationWithMotorOverloadProtection;
        private BooleanInputElement atexCertificationWithThermistorMotorProtection;
        private BooleanInputElement atexCertificationWithCompleteMotorProtection;
        /// <summary>
        /// This element is used as a button, like Ok and Cancel. No interface property reads or
        /// writes it, and its only link to the presenter is the ResetButtonClicked update action.
        /// </summary>
        private BooleanInputElement resetAdditionalFunctions;

        #endregion

        /// <summary>
        /// Each element is built in turn: New takes a registry id and a localized caption, then a
        /// fluent chain adds options. The cast applies to the result of the whole chain. Presenter
        /// must already be set when this runs. Method groups such as Presenter.ConfigurationChanged
        /// are bound to the Presenter instance as each delegate is created, whereas the lambdas
        /// read Presenter anew every time they fire.
        /// </summary>
        protected override void Initialize()
        {
            // Read-only text elements such as this one carry only a localized caption and no
            // update action, so they never call into the presenter. Seven elements are built this
            // way.
            this.sectionHeaderElement
                = (TextInputElement)this.elementBuilder.New("AdditionalFunctions.SectionHeader",
                                                            this.Localized("AdditionalFunctions_Description"))
                                    .Readonly();

            // The button is stored in the inherited OkButtonElement rather than in a field of this
            // class. A boolean element serves as the button, and its update action goes straight
            // to OkButtonClicked without ConfigurationChanged; Cancel below works the same way.
            this.OkButtonElement
                = (BooleanInputElement)this.elementBuilder
                                           .New("AdditionalFunctions.OkButton",
                                                this.Localized("AdditionalFunctions_ApplyChanges_Description"))
                                           .WithUpdateAction(Presenter.OkButtonClicked);

            this.CancelButtonElement
                = (BooleanInputElement)this.elementBuilder
                                           .New("AdditionalFunctions.CancelButton",
                                                this.Localized("CancelButton_Description"))
                                           .WithUpdateAction(Presenter.CancelButtonClicked);

            this.mountingConditionsElement
                = (TextInputElement)this.elementBuilder.New("AdditionalFunctions.MountingConditions",
                                                            this.Localized("AdditionalForm_InstallationConditions_Description"))
                                        .Readonly();

            // Side-by-side and horizontal mounting share one tooltip and both report only
            // ConfigurationChanged, which is the plain pattern most check boxes here use.
            this.sideBySideMountingElement
               =(BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.SideBySideMounting",
                                                             this.Localized("AdditionalForm_SideBySideMounting_Description"))
                                        .WithTooltip(this.Localized("Installation_Conditions_ToolTip"))
                                        .WithUpdateAction(Presenter.ConfigurationChanged);

            this.horizontalMountingElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.HorizontalMounting",
                                                               this.Localized("AdditionalForm_HorizontalMounting_Description"))
                                          .WithTooltip(this.Localized("Installation_Conditions_ToolTip"))
                                          .WithUpdateAction(Presenter.ConfigurationChanged);

            this.startingModeElement
               = (TextInputElement)this.elementBuilder.New("AdditionalFunctions.StartingMode",
                                                           this.Localized("AdditionalForm_groupBoxStartingMode_Description"))
                                       .Readonly();

            // The lambda calls the torque-specific handler first and ConfigurationChanged second.
            // Whatever the specific handler changes is therefore already in place when the general
            // handler runs; swapping the two calls would reverse that order.
            this.torqueControlElement 
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.TorqueControl",
                                                               this.Localized("AdditionalForm_TorqueControl_Description"))
                                           .WithTooltip(this.Localized("Starting_Mode_Torque_Control_ToolTip"))
                                           .WithUpdateAction(() =>
                                            {
                                                Presenter.TorqueControlConfigurationChanged();
                                                Presenter.ConfigurationChanged();
                                            });

            // Breakaway torque follows the same specific-then-general order. Breakaway and soft
            // torque each have their own handler and their own Enable/Disable pair further down,
            // independent of torque control's pair.
            this.breakawayTorqueElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.BreakawayTorque",
                                                               this.Localized("AdditionalForm_BreakawayTorque_Description"))
                                           .WithTooltip(this.Localized("Breakaway_Torque_ToolTip"))
                                           .WithUpdateAction(() =>
                                            {
                                                Presenter.BreakawayTorqueConfigurationChanged();
                                                Presenter.ConfigurationChanged();
                                            });

            this.softTorqueElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.SoftTorque",
                                                               this.Localized("AdditionalForm_SoftTorque_Description"))
                                          .WithTooltip(this.Localized("Soft_Torque_ToolTip"))
                                          .WithUpdateAction(() =>
                                            {
                                                Presenter.SoftTorqueConfigurationChanged();
                                                Presenter.ConfigurationChanged();
                                            });

            this.specialFunctionsElement
                = (TextInputElement)this.elementBuilder.New("AdditionalFunctions.SpecialFunctions",
                                                            this.Localized("AdditionalForm_SpecialFunctions_Description"))
                                        .Readonly();

            // This element's enabled state has two writers: SetMotorOverloadProtectionEnability
            // and the Enable/DisableMotorOverloadProtection pair. Whichever the presenter calls
            // last decides whether the box can be changed.
            this.motorOverloadProtectionElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.MotorOverloadProtection",
                                                               this.Localized("AdditionalForm_MotorOverloadProtection_Description"))
                                   .WithTooltip(this.Localized("Motor_Overload_Protection_ToolTip"))
                                   .WithUpdateAction(() =>
                                   {
                                       Presenter.MotorOverloadProtectionChanged();
                                       Presenter.ConfigurationChanged();
                                   });

            this.thermistorMotorProtectionElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.ThermistorMotorProtection",
                                                               this.Localized("AdditionalForm_ThermistorMotorProtection_Description"))
                                   .WithTooltip(this.Localized("Thermistor Motor Protection_ToolTip"))
                                   .WithUpdateAction(() =>
                                   {
                                       Presenter.ThermistorMotorProtectionChanged();
                                       Presenter.ConfigurationChanged();
                                   });

            // Device overload protection and motor heating have no specific handler and only
            // trigger ConfigurationChanged.
            this.deviceOverloadProtectionElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.DeviceOverloadProtection",
                                                               this.Localized("AdditionalForm_DeviceOverloadProtection_Description"))
                                          .WithTooltip(this.Localized("Device_Overload_Protection_ToolTip"))
                                   .WithUpdateAction(Presenter.ConfigurationChanged);

            this.motorHeatingElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.MotorHeating",
                                                               this.Localized("AdditionalForm_MotorHeating_Description"))
                                          .WithTooltip(this.Localized("Motor_Heating_ToolTip"))
                                   .WithUpdateAction(Presenter.ConfigurationChanged);

            // The element id and caption key say CreepSpeedMode, while the field and the
            // SlowSpeedMode property use another name. Anything that looks the element up by id
            // must use the CreepSpeedMode id.
            this.slowSpeedModeElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.CreepSpeedMode",
                                                               this.Localized("AdditionalForm_CreepSpeedMode_Description"))
                                          .WithTooltip(this.Localized("CreepSpeedMode_ToolTip"))
                                          .WithUpdateAction(Presenter.ConfigurationChanged);

            this.autoparameterizationElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.Autoparameterization",
                                                               this.Localized("AdditionalForm_Autoparameterization_Description"))
                                          .WithTooltip(this.Localized("Autoparameterization_ToolTip"))
                                          .WithUpdateAction(Presenter.ConfigurationChanged);

            // Like the protection options above, pump cleaning runs its own handler,
            // PumpCleaningOptionChanged, before ConfigurationChanged. Its neighbours
            // autoparameterization, analog output and condition monitoring do not.
            this.pumpCleaningElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.PumpCleaning",
                                                               this.Localized("AdditionalForm_PumpCleaning_Description"))
                                          .WithTooltip(this.Localized("PumpCleaning_ToolTip"))
                                          .WithUpdateAction(() =>
                                            {
                                                Presenter.PumpCleaningOptionChanged();
                                                Presenter.ConfigurationChanged();
                                            });

            this.analogOutputElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.AnalogOutput",
                                                               this.Localized("AdditionalForm_AnalogOutput_Description"))
                                          .WithTooltip(this.Localized("AnalogOutput_ToolTip"))
                                          .WithUpdateAction(Presenter.ConfigurationChanged);

            this.conditionMonitoringElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.ConditionMonitoring",
                                                               this.Localized("AdditionalForm_ConditionMonitoring_Description"))
                                          .WithTooltip(this.Localized("ConditionMonitoring_ToolTip"))
                                          .WithUpdateAction(Presenter.ConfigurationChanged);

            // The tooltip joins two localized texts with a period and a space. If they read
            // "Reverse" and "Needs extra part", the tooltip shows "Reverse. Needs extra part".
            // Every element whose tooltip carries the additional component notice is built this
            // way.
            this.fullSpeedReverseElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.FullSpeedReverse",
                                                               this.Localized("AdditionalForm_FullSpeedReverse_Description"))
                                          .WithTooltip($@"{this.Localized("FullSpeedReverse_ToolTip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}")
                                          .WithUpdateAction(Presenter.ConfigurationChanged);

            this.alternativeStoppingElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.AlternativeStoppingFunction",
                                                               this.Localized("AdditionalForm_AlternativeStoppingFunction_Description"))
                                          .WithTooltip(this.Localized("AlternativeStoppingFunction_ToolTip"))
                                          .WithUpdateAction(Presenter.ConfigurationChanged);


            // The list starts without items; InitStoppingMode or UpdateStoppingModeItems fills it
            // later. A selection goes only to StoppingModeChanged, not to ConfigurationChanged.
            this.stoppingModeElement
                = (ListInputElement)this.elementBuilder.New("AdditionalFunctions.StoppingMode",
                                                            this.Localized("AdditionalForm_groupBoxStoppingMode_Description"))
                                        .WithTooltip($@"{this.Localized("AdditionalForm_StoppingMode_ToolTip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}")
                                        .HiddenLabel()
                                        .WithUpdateAction(Presenter.StoppingModeChanged);

            // The element starts invisible and appears only through EnableRampDownTimeInput. Its
            // unit is fixed to "s" here, which is why SetRampDownUnit has nothing to do. Dynamic
            // decimal digits are switched on now, and the digit count and calculator are supplied
            // later by SetTextBoxProperties.
            this.stoppingTimeElement
                = (NumericInputElement)this.elementBuilder
                                           .New("AdditionalFunctions.StoppingTime",
                                                this.Localized("RampDownTime_Description"))
                                           .WithUpdateAction(Presenter.RampDownTimeValueChanged)
                                           .WithTooltip(this.Localized("AdditionalFunctionsRampDownTime_ToolTip"))
                                           .WithDynamicDecimalDigits()
                                           .WithUnit("s")
                                        .Invisible();

            // Like the other lists with runtime content, it is built empty and filled by
            // InitCommunicationModule. A selection reports only to CommunicationModuleChanged.
            this.communicationModulesElement
                = (ListInputElement)this.elementBuilder.New("AdditionalFunctions.CommunicationModules",
                                                            this.Localized("AdditionalForm_CommunicationModule_Description"))
                                        .WithUpdateAction(Presenter.CommunicationModuleChanged)
                                        .WithTooltip($@"{this.Localized("AdditionalForm_CommunicationModules_ToolTip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}")
                                        .HiddenLabel();

            // The list is built visible and empty. InitSafetyLevel supplies the items,
            // Enable/DisableSafetyLevelDisplay toggle its visibility, and a selection reports only
            // to SafetyLevelChanged.
            this.safetyLevelElement
                = (ListInputElement)this.elementBuilder.New("AdditionalFunctions.SafetyLevel",
                                                            this.Localized("AdditionalForm_SafetyLevel_Description"))
                                        .WithUpdateAction(Presenter.SafetyLevelChanged)
                                        .WithTooltip($@"{this.Localized("AdditionalForm_SafetyLevel_ToolTip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}")
                                        .HiddenLabel();

            // The element id and the interface property say SafetyFunctionality, while the field
            // and caption key use the failsafe name. Its only handler is
            // SafetyFunctionalityActivated, with no ConfigurationChanged after it.
            this.failsafeFunctionalityElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.SafetyFunctionality",
                                                               this.Localized("AdditionalForm_FailsafeFunctionality_Description"))
                                          .WithTooltip(this.Localized("AdditionalForm_FailsafeFunctionality_ToolTip"))
                                          .WithUpdateAction(Presenter.SafetyFunctionalityActivated);

            this.certificationsElement
                = (TextInputElement)this.elementBuilder.New("AdditionalFunctions.Certifications",
                                                            this.Localized("AdditionalForm_groupBoxCertifications_Description"))
                                        .Readonly();
            
            // The main ATEX box has no tooltip, unlike the three sub-options built further down.
            // It runs ATEXOptionChanged before ConfigurationChanged.
            this.atexCertificationElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.AtexCertificate",
                                                               this.Localized("AdditionalForm_ATEXCertification_Description"))
                                          .WithUpdateAction(() =>
                                            {
                                                Presenter.ATEXOptionChanged();
                                                Presenter.ConfigurationChanged();
                                            });

            // This read-only caption has the element id HMIs, although its field is named for
            // accessories.
            this.accessoriesElement
                = (TextInputElement)this.elementBuilder.New("AdditionalFunctions.HMIs",
                                                            this.Localized("AdditionalForm_HMIs_Description"))
                                        .Readonly();

            this.integratedDisplayElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.IntegratedDisplay",
                                                               this.Localized("AdditionalForm_IntegratedDisplay_Description"))
                                          .WithTooltip($@"{this.Localized("AdditionalFunctionsIntegratedDisplay_ToolTip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}")
                                          .WithUpdateAction(Presenter.IntegratedDisplayOptionChanged);

            // Integrated and external display each report only to their own presenter handler.
            // Ticking this box does not by itself show the cable list or the door kit: their
            // visibility changes only when the ExternalDisplay property is assigned, and the
            // update action here only calls the presenter.
            this.externalDisplayElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.ExternalDisplay",
                                                               this.Localized("AdditionalForm_ExternalDisplay_Description"))
                                          .WithTooltip($@"{this.Localized("AdditionalFunctionsExternalDisplay_ToolTip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}")
                                          .WithUpdateAction(Presenter.ExternalDisplayOptionChanged);

            // This is the only list whose items are fixed at build time: every HMIType option
            // except the one whose key equals the NA name. Because NA is never a selectable item,
            // NA is expressed by hiding the list, as the HMIType property does.
            this.hmiTypeElement
                = (ListInputElement)this.elementBuilder.New("AdditionalFunctions.HMIType",
                                                            this.Localized("AdditionalForm_groupBoxHMIType_Description"))
                                        .Invisible()
                                        .WithUpdateAction(Presenter.ConfigurationChanged)
                                        .WithItems(Options.Of<HMIType>()
                                                          .Where(o => o.Key != HMIType.NA.ToString())
                                                          .ToList());
                
            // The list is hidden at first and stays empty until InitDisplayConnectionCable. The
            // ExternalDisplay setter shows it together with the IP65 door mounting kit below.
            this.displayConnectionCableElement
                = (ListInputElement)this.elementBuilder.New("AdditionalFunctions.DisplayConnection",
                                                            this.Localized("AdditionalForm_DisplayConnectionCable_Description"))
                                        .WithTooltip(this.Localized("AdditionalFunctionsTypeOfDisplayConnectionCable_ToolTip"))
                                        .Invisible()
                                   .WithUpdateAction(Presenter.ConfigurationChanged);

            // The door kit shares its visibility with the display connection cable list; both
            // follow the value assigned to ExternalDisplay.
            this.ip65DoorMountingKitElement
                = (BooleanInputElement)this.elementBuilder
                                           .New("AdditionalFunctions.IP65DoorMountingKit",
                                                this.Localized("AdditionalForm_IP65DoorMountingKit_Description"))
                                           .WithTooltip(this.Localized("IP65DoorMounting_ToolTip"))
                                           .Invisible()
                                           .WithUpdateAction(Presenter.ConfigurationChanged);
            
            // External bypass operation uses the plain ConfigurationChanged pattern with the
            // combined notice tooltip.
            this.externalBypassOperationElement
               = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.ExternalBypassOperation",
                                                               this.Localized("AdditionalForm_ExternalBypassOperation_Description"))
                                          .WithTooltip($@"{this.Localized("AdditionalForm_ExternalBypassOperation_ToolTip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}")
                                          .WithUpdateAction(Presenter.ConfigurationChanged);

            // Web server and OPC UA server report only to their own handlers, without
            // ConfigurationChanged.
            this.webServerElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.WebServer",
                                                               this.Localized("AdditionalForm_WebServer_Description"))
                                          .WithTooltip(this.Localized("AdditionalForm_WebServer_ToolTip"))
                                          .WithUpdateAction(Presenter.WebServerChanged);

            this.opcUaServerElement
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.OpcUaServer",
                                                               this.Localized("AdditionalForm_OpcUaServer_Description"))
                                          .WithTooltip(this.Localized("AdditionalForm_OpcUaServer_ToolTip"))
                                          .WithUpdateAction(Presenter.OpcUaServerChanged);

            this.communicationParametersElement
                = (TextInputElement)this.elementBuilder.New("AdditionalFunctions.CommunicationParameters",
                                                            this.Localized("AdditionalForm_CommunicationParameters_Description"))
                                         .Readonly();
            
            // Each ATEX sub-option runs its own handler and then ConfigurationChanged. The motor
            // overload variant's enabled state is also set from outside by
            // SetAtexCertWithMotorOverLoadProtectionEnability.
            this.atexCertificationWithMotorOverloadProtection
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.AtexCertificationWithMotorOverloadProtection",
                                                               this.Localized("AdditionalFunctions_WithMotorOverloadProtection_Description"))
                                   .WithUpdateAction(() =>
                                   {
                                       Presenter.AtexCertificationWithMotorOverloadProtectionChanged();
                                       Presenter.ConfigurationChanged();
                                   })
                                   .WithTooltip($@"{this.Localized("ATEXCertification_Tooltip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}");
            this.atexCertificationWithThermistorMotorProtection
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.AtexCertificationWithThermistorMotorProtection",
                                                               this.Localized("AdditionalFunctions_WithThermistorMotorProtection_Description"))
                                   .WithUpdateAction(() =>
                                   {
                                       Presenter.AtexCertificationWithThermistorMotorProtectionChanged();
                                       Presenter.ConfigurationChanged();
                                   })
                                   .WithTooltip($@"{this.Localized("ATEXCertification_Tooltip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}");
            this.atexCertificationWithCompleteMotorProtection
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.AtexCertificationWithCompleteMotorProtection",
                                                               this.Localized("AdditionalFunctions_WithCompleteMotorProtection_Description"))
                                   .WithUpdateAction(() =>
                                   {
                                       Presenter.AtexCertificationWithCompleteMotorProtectionChanged();
                                       Presenter.ConfigurationChanged();
                                   })
                                   .WithTooltip($@"{this.Localized("ATEXCertification_Tooltip")}. {this.Localized("AdditionalForm_AdditionalComponentNotice_ToolTip")}");

            // Reset does not call ConfigurationChanged itself; what it changes is up to
            // ResetButtonClicked.
            this.resetAdditionalFunctions
                = (BooleanInputElement)this.elementBuilder.New("AdditionalFunctions.Reset",
                                                               this.Localized("Reset_Button_Description"))
                                          .WithUpdateAction(Presenter.ResetButtonClicked)
                                          .WithTooltip(this.Localized("Reset_Button_Tooltip_Description"));
        }

        #region Implementation of IAdditionalFunctionsForm

        /// <summary>
        /// Each option property reads and writes the element's Value directly. The element is thus
        /// the single store of the option, and the presenter sees exactly what was last left in it.
        /// </summary>
        public bool SideBySideMounting
        {
            get => this.sideBySideMountingElement.Value;
            set => this.sideBySideMountingElement.Value = value;
        }

        public bool HorizontalMounting
        {
            get => this.horizontalMountingElement.Value;
            set => this.horizontalMountingElement.Value = value;
        }

        public bool MotorOverloadProtection
        {
            get => this.motorOverloadProtectionElement.Value;
            set => this.motorOverloadProtectionElement.Value = value;
        }

        /// <summary>
        /// The flag is written straight into IsEnabled: true enables the box and false disables it.
        /// The Enable/DisableMotorOverloadProtection pair writes the same flag.
        /// </summary>
        public void SetMotorOverloadProtectionEnability(bool isSimulationBasedOnLoadType)
        {
            motorOverloadProtectionElement.IsEnabled = isSimulationBasedOnLoadType;
        }

        /// <summary>
        /// The same direct mapping applies to the ATEX sub-option with motor overload protection.
        /// Nothing else in this class writes that element's IsEnabled, so this call alone controls
        /// it.
        /// </summary>
        public void SetAtexCertWithMotorOverLoadProtectionEnability(bool isSimulationBasedOnLoadType)
        {
            atexCertificationWithMotorOverloadProtection.IsEnabled = isSimulationBasedOnLoadType;
        }

        public bool ThermistorMotorProtection
        {
            get => this.thermistorMotorProtectionElement.Value;
            set => this.thermistorMotorProtectionElement.Value = value;
        }

        public bool DeviceOverloadProtection
        {
            get => this.deviceOverloadProtectionElement.Value;
            set => this.deviceOverloadProtectionElement.Value = value;
        }

        public bool MotorHeating
        {
            get => this.motorHeatingElement.Value;
            set => this.motorHeatingElement.Value = value;
        }

        public bool SlowSpeedMode
        {
            get => this.slowSpeedModeElement.Value;
            set => this.slowSpeedModeElement.Value = value;
        }

        public bool Autoparameterization
        {
            get => this.autoparameterizationElement.Value;
            set => this.autoparameterizationElement.Value = value;
        }

        public bool PumpCleaning
        {
            get => this.pumpCleaningElement.Value;
            set => this.pumpCleaningElement.Value = value;
        }

        public bool AnalogOutput
        {
            get => this.analogOutputElement.Value;
            set => this.analogOutputElement.Value = value;
        }

        public bool ConditionMonitoring
        {
            get => this.conditionMonitoringElement.Value;
            set => this.conditionMonitoringElement.Value = value;
        }

        public bool FullSpeedReverse
        {
            get => this.fullSpeedReverseElement.Value;
            set => this.fullSpeedReverseElement.Value = value;
        }

        public bool IntegratedDisplay
        {
            get => this.integratedDisplayElement.Value;
            set => this.integratedDisplayElement.Value = value;
        }

        /// <summary>
        /// Assigning true makes the display connection cable list and the IP65 door kit visible,
        /// and false hides both; their own values stay as they are. The getter reads only the check
        /// box, so a change made in the UI leaves the two dependent elements as they were until the
        /// presenter assigns this property.
        /// </summary>
        public bool ExternalDisplay
        {
            get => this.externalDisplayElement.Value;
            set
            {
                this.externalDisplayElement.Value = value;
                this.displayConnectionCableElement.IsVisible = value;
                this.ip65DoorMountingKitElement.IsVisible = value;
            }
        }

        /// <summary>
        /// Converts between the enum and the list. NA maps to a hidden list, and any other value
        /// maps to a visible list holding that value's name.
        /// </summary>
        public HMIType HMIType
        {
            // While the list is hidden, the getter returns NA no matter what Value still holds.
            // For example, after a non-NA value is assigned and then NA, Value keeps the earlier
            // name but the getter reports NA.
            get => this.hmiTypeElement.IsVisible
                       ? this.hmiTypeElement.Value.AsEnum<HMIType>()
                       : HMIType.NA;
            set
            {
                // The NA branch only hides the list and leaves the old Value in place. Assigning a
                // non-NA value later overwrites that Value and shows the list again.
                if (value == HMIType.NA)
                {
                    this.hmiTypeElement.IsVisible = false;
                }
                else
                {
                    this.hmiTypeElement.IsVisible = true;
                    this.hmiTypeElement.Value = value.ToString();
                }
            }
        }

        public string DisplayConnectionCable
        {
            get => this.displayConnectionCableElement.Value;
            set => this.displayConnectionCableElement.Value = value;
        }

        /// <summary>
        /// The sequence is cast, not copied, into the element's items, so callers must pass an
        /// actual List&lt;KeyValuePair&lt;string, string&gt;&gt;. Any other IEnumerable makes the
        /// cast throw InvalidCastException, while null passes through as null. The element then
        /// holds the caller's own list instance.
        /// </summary>
        public void InitDisplayConnectionCable(IEnumerable<KeyValuePair<string, string>> values)
        {
            this.displayConnectionCableElement.Items = (List<KeyValuePair<string, string>>)values;
        }

        public bool IP65DoorMountingKit
        {
            get => this.ip65DoorMountingKitElement.Value;
            set => this.ip65DoorMountingKitElement.Value = value;
        }

        /// <summary>
        /// The same list-cast requirement applies here as for InitDisplayConnectionCable.
        /// </summary>
        public void InitStoppingMode(IEnumerable<KeyValuePair<string, string>> values)
        {
            this.stoppingModeElement.Items = (List<KeyValuePair<string, string>>)values;
        }

        /// <summary>
        /// When isDcBrakingDisabled is true, only the first four entries are kept, copied into a
        /// new list. Otherwise the caller's list is used as it is, with the same cast requirement.
        /// With six entries and the flag true, the list shows entries one to four; with three
        /// entries, Take keeps all three.
        /// </summary>
        public void UpdateStoppingModeItems(IEnumerable<KeyValuePair<string, string>> values, bool isDcBrakingDisabled)
        {
            this.stoppingModeElement.Items = isDcBrakingDisabled
                ? values.Take(4).ToList()
                : (List<KeyValuePair<string, string>>)values;
        }

        public void InitCommunicationModule(IEnumerable<KeyValuePair<string, string>> values)
        {
            this.communicationModulesElement.Items = (List<KeyValuePair<string, string>>)values;
        }

        public bool ATEXCertification
        {
            get => this.atexCertificationElement.Value;
            set => this.atexCertificationElement.Value = value;
        }

        public bool TorqueControl
        {
            get => this.torqueControlElement.Value;
            set => this.torqueControlElement.Value = value;
        }

        /// <summary>
        /// The Enable/Disable pairs in this region switch only IsEnabled, or IsVisible, and never
        /// clear the checked value.
        /// </summary>
        public void EnableTorqueControl()
        {
            torqueControlElement.IsEnabled = true;
        }

        public void DisableTorqueControl()
        {
            torqueControlElement.IsEnabled = false;
        }

        public bool BreakawayTorque
        {
            get => this.breakawayTorqueElement.Value;
            set => this.breakawayTorqueElement.Value = value;
        }

        public void EnableBreakawayTorque()
        {
            breakawayTorqueElement.IsEnabled = true;
        }

        public void DisableBreakawayTorque()
        {
            breakawayTorqueElement.IsEnabled = false;
        }

        public bool SoftTorque
        {
            get => this.softTorqueElement.Value;
            set => this.softTorqueElement.Value = value;
        }

        public void EnableSoftTorque()
        {
            softTorqueElement.IsEnabled = true;
        }

        public void DisableSoftTorque()
        {
            softTorqueElement.IsEnabled = false;
        }

        /// <summary>
        /// The value is stored in the list as the enum member's name via ToString and parsed back
        /// with AsEnum when read.
        /// </summary>
        public StoppingMode StoppingMode
        {
            get => this.stoppingModeElement.Value.AsEnum<StoppingMode>();
            set => this.stoppingModeElement.Value = value.ToString();
        }

        /// <summary>
        /// Unlike StoppingMode and HMIType, the module selection passes through as a plain string
        /// with no enum conversion.
        /// </summary>
        public string CommunicationModule
        {
            get => this.communicationModulesElement.Value;
            set => this.communicationModulesElement.Value = value;
        }

        public bool SafetyFunctionality
        {
            get => this.failsafeFunctionalityElement.Value;
            set => this.failsafeFunctionalityElement.Value = value;
        }

        public string SafetyLevel
        {
            get => this.safetyLevelElement.Value;
            set => this.safetyLevelElement.Value = value;
        }

        public bool ExternalBypassOperation
        {
            get => this.externalBypassOperationElement.Value;
            set => this.externalBypassOperationElement.Value = value;
        }

        public void EnableStoppingMode()
        {
            this.stoppingModeElement.IsEnabled = true;
        }

        public void DisableStoppingMode()
        {
            this.stoppingModeElement.IsEnabled = false;
        }

        public bool AlternativeStoppingFunction
        {
            get => this.alternativeStoppingElement.Value;
            set => this.alternativeStoppingElement.Value = value;
        }

        /// <summary>
        /// The value is passed as text in both directions. Hiding the element with
        /// DisableRampDownTimeInput does not clear it, so the getter still returns the last value
        /// while the field is out of view. HMIType differs here, since it reports NA when hidden.
        /// </summary>
        public string RampDownTime
        {
            get => this.stoppingTimeElement.Value;
            set => this.stoppingTimeElement.Value = value;
        }

        public bool WebServer
        {
            get => this.webServerElement.Value;
            set => this.webServerElement.Value = value;
        }

        public bool OpcUaServer
        {
            get => this.opcUaServerElement.Value;
            set => this.opcUaServerElement.Value = value;
        }

        /// <summary>
        /// The unitString argument is ignored; the unit stays the "s" given to the element in
        /// Initialize.
        /// </summary>
        public void SetRampDownUnit(string unitString)
        {
            // No-op.
        }

        public bool AtexCertificationWithMotorOverloadProtection
        {
            get => this.atexCertificationWithMotorOverloadProtection.Value;
            set => this.atexCertificationWithMotorOverloadProtection.Value = value;
        }

        public bool AtexCertificationWithThermistorMotorProtection
        {
            get => this.atexCertificationWithThermistorMotorProtection.Value;
            set => this.atexCertificationWithThermistorMotorProtection.Value = value;
        }

        public bool AtexCertificationWithCompleteMotorProtection
        {
            get => this.atexCertificationWithCompleteMotorProtection.Value;
            set => this.atexCertificationWithCompleteMotorProtection.Value = value;
        }

        /// <summary>
        /// Unlike the other Disable methods, this pair changes IsVisible instead of IsEnabled, so
        /// the ramp-down input disappears entirely rather than being disabled.
        /// </summary>
        public void DisableRampDownTimeInput()
        {
            this.stoppingTimeElement.IsVisible = false;
        }

        public void EnableRampDownTimeInput()
        {
            this.stoppingTimeElement.IsVisible = true;
        }

        public void DisableMotorOverloadProtection()
        {
            this.motorOverloadProtectionElement.IsEnabled = false;
        }

        public void EnableMotorOverloadProtection()
        {
            this.motorOverloadProtectionElement.IsEnabled = true;
        }

        /// <summary>
        /// MotorHeating and SlowSpeedMode still return the element's Value while their boxes are
        /// disabled, because the getters never look at IsEnabled.
        /// </summary>
        public void EnableMotorHeating()
        {
            this.motorHeatingElement.IsEnabled = true;
        }

        public void DisableMotorHeating()
        {
            this.motorHeatingElement.IsEnabled = false;
        }

        public void EnableSlowSpeedMode()
        {
            this.slowSpeedModeElement.IsEnabled = true;
        }

        public void DisableSlowSpeedMode()
        {
            this.slowSpeedModeElement.IsEnabled = false;
        }

        /// <summary>
        /// A lambda, not a name string, selects which string property to configure, and the switch
        /// compares against nameof, so renaming RampDownTime keeps the two in step. For the
        /// ramp-down time, scale becomes the allowed digit count, dynamic digits are switched on,
        /// and calculatorFunction, which may be null, is stored on the element.
        /// </summary>
        public void SetTextBoxProperties(
              System.Linq.Expressions.Expression<Func<IAdditionalFunctionsForm, string>> selector,
              bool sign,
              int scale,
              Action action,
              DecimalScaleNumberCalculator calculatorFunction = null)
        {
            ArgumentHelper.IsArgumentNull(selector);

            // The property name is recovered from the expression text. f => f.RampDownTime prints
            // as "f => f.RampDownTime"; removing spaces gives "f=>f.RampDownTime"; splitting on
            // dots gives "f=>f" and "RampDownTime"; and Last takes "RampDownTime". A selector
            // reaching through a nested member still yields only the final name.
            var elementName = selector.ToString()
                                      .Replace(" ", "")
                                      .Split('.')
                                      .Last();

            switch (elementName)
            {
                case nameof(this.RampDownTime):
                    this.stoppingTimeElement.AllowedDecimalDigits = scale;
                    this.stoppingTimeElement.IsDecimalDigitsDynamic = true;
                    this.stoppingTimeElement.CalculateAllowedDecimalDigits = calculatorFunction;
                    break;

                default:
                    // Any property other than RampDownTime lands here and raises
                    // ArgumentOutOfRangeException with an empty parameter name. Another property
                    // needs its own case before callers may pass it.
                    throw new ArgumentOutOfRangeException(string.Empty);
            }
        }

        /// <summary>
        /// The same list-cast requirement applies here as for the other Init methods. This method
        /// does not change visibility, which stays with Enable/DisableSafetyLevelDisplay.
        /// </summary>
        public void InitSafetyLevel(IEnumerable<KeyValuePair<string, string>> values)
        {
            this.safetyLevelElement.Items = (List<KeyValuePair<string, string>>)values;
        }

        public void EnableSafetyLevelDisplay()
        {
            this.safetyLevelElement.IsVisible = true;
        }

        public void DisableSafetyLevelDisplay()
        {
            this.safetyLevelElement.IsVisible = false;
        }

        #endregion

        /// <summary>
        /// Every caption and tooltip goes through this lookup, and the texts are resolved once,
        /// when Initialize builds the elements.
        /// </summary>
        private string Localized(string locId) => LocalizationHelper.GetString(locId);

        /// <summary>
        /// Hands every element built in Initialize to the registry: 43 in all, including the
        /// inherited Ok and Cancel buttons. It must run after Initialize, because before that every
        /// field is still null.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            // The registry argument is checked through ArgumentHelper before any element is passed
            // to it.
            ArgumentHelper.IsArgumentNull(registry);

            registry.RegisterInputElement(this.mountingConditionsElement);
            registry.RegisterInputElement(this.sideBySideMountingElement);
            registry.RegisterInputElement(this.horizontalMountingElement);
            registry.RegisterInputElement(this.sectionHeaderElement);
            // Ok and Cancel come from the inherited properties set in Initialize, not from fields
            // of this class.
            registry.RegisterInputElement(this.OkButtonElement);
            registry.RegisterInputElement(this.CancelButtonElement);
            registry.RegisterInputElement(this.startingModeElement);
            registry.RegisterInputElement(this.torqueControlElement);
            registry.RegisterInputElement(this.breakawayTorqueElement);
            registry.RegisterInputElement(this.softTorqueElement);
            registry.RegisterInputElement(this.specialFunctionsElement);
            registry.RegisterInputElement(this.motorOverloadProtectionElement);
            registry.RegisterInputElement(this.thermistorMotorProtectionElement);
            registry.RegisterInputElement(this.deviceOverloadProtectionElement); 
            registry.RegisterInputElement(this.motorHeatingElement); 
            registry.RegisterInputElement(this.slowSpeedModeElement); 
            registry.RegisterInputElement(this.autoparameterizationElement);
            registry.RegisterInputElement(this.pumpCleaningElement);
            registry.RegisterInputElement(this.analogOutputElement);
            registry.RegisterInputElement(this.conditionMonitoringElement);
            registry.RegisterInputElement(this.fullSpeedReverseElement);
            registry.RegisterInputElement(this.alternativeStoppingElement);
            registry.RegisterInputElement(this.stoppingModeElement);
            registry.RegisterInputElement(this.stoppingTimeElement);
            registry.RegisterInputElement(this.communicationModulesElement);
            registry.RegisterInputElement(this.certificationsElement);
            registry.RegisterInputElement(this.atexCertificationElement);
            registry.RegisterInputElement(this.accessoriesElement);
            registry.RegisterInputElement(this.integratedDisplayElement);
            registry.RegisterInputElement(this.externalDisplayElement);
            registry.RegisterInputElement(this.displayConnectionCableElement);
            registry.RegisterInputElement(this.hmiTypeElement);
            registry.RegisterInputElement(this.ip65DoorMountingKitElement);
            registry.RegisterInputElement(this.externalBypassOperationElement);
            registry.RegisterInputElement(this.failsafeFunctionalityElement);
            registry.RegisterInputElement(this.safetyLevelElement);
            registry.RegisterInputElement(this.webServerElement);
            registry.RegisterInputElement(this.opcUaServerElement);
            registry.RegisterInputElement(this.communicationParametersElement);
            // The three ATEX sub-options are registered near the end, after the communication
            // parameters caption, and reset is registered last.
            registry.RegisterInputElement(this.atexCertificationWithMotorOverloadProtection);
            registry.RegisterInputElement(this.atexCertificationWithCompleteMotorProtection);
            registry.RegisterInputElement(this.atexCertificationWithThermistorMotorProtection);
            registry.RegisterInputElement(this.resetAdditionalFunctions);
        }
    }
}
