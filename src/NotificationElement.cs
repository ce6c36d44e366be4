/*
 * Shows presenter notifications through one bindable Value and throttles bursts, so only the
 * newest message in each 600 ms window is displayed. OnNotificationRaised stores the latest
 * message and its sender in shared fields and starts the timer if it is idle. When the timer
 * elapses, ShowLastNotification takes the pending message and publishes it, or publishes a blank
 * value if none is left. Messages from AdditionalFunctionsFormPresenter skip the timer and are
 * shown at once. Field ids are translated per sender type before display, and Value may change on
 * a thread-pool thread.
 */
using STS_3RW.Presenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Timers;
using STS_3RW.Helpers;
namespace Ralranor.Engine
{
    public class NotificationElement : InputElementBase, IDisposable
    {
        NotificationValue notification;
        [JsonIgnore]
        STS_3RW.Model.NotificationMessage lastNotification;  
        [JsonIgnore]
        object lastNotifier; 
        [JsonIgnore]
        private readonly Timer notificationTimer;

        public NotificationValue Value 
        {
            get
            {
                return notification;
            }
            internal set
            {
                notification = value;
                // Raises PropertyChanged on every set, with no equality check, so even a repeated
                // or blank value reaches listeners.
                OnPropertyChanged(nameof(Value));
            }
        }

        public NotificationElement()
        {
            // AutoReset stays at its default, which is why ShowLastNotification stops the timer
            // first, so that each start yields one display.
            notificationTimer = new Timer
            {
                Interval = 600
            };
            notificationTimer.Elapsed += ShowLastNotification;
        }

        /// <summary>
        /// Handles a notification event from a presenter. It records or clears the pending message
        /// and then ensures one timer window is running. For example, if messages arrive at 0 ms
        /// and 200 ms, the timer starts at 0 and at 600 ms only the 200 ms message is shown.
        /// </summary>
        public void OnNotificationRaised(object sender, NotificationRaisedEventArgs args)
        {
            ArgumentHelper.IsArgumentNull(args);
            ArgumentHelper.IsArgumentNull(sender);

            // A sender with messages replaces whatever is pending. The newest message in its list
            // wins.
            if (args.Notification.HasNotifications)
            {
                //Special routing: Make special notifications for AdditionalFunctions with special fieldIds
                if (sender.GetType().Name == "AdditionalFunctionsFormPresenter")
                {
                    if (args.Notification.NotificationMessages != null)
                    {
                        lastNotifier = sender;
                        // Shown immediately and returned before the timer code, so the pending
                        // message and the timer are left untouched. If the message list is null,
                        // the code falls through and only starts the timer.
                        Value = GenerateNotificationValue(args.Notification.NotificationMessages.Last());
                        return;
                    }
                }
                else
                {

                    lastNotifier = sender;
                    lastNotification = args.Notification.NotificationMessages.Last();
                }
            }
            else if (lastNotifier == sender)
            {
                lastNotification = null;
            }

            // While a window is open, new messages only overwrite the pending one. The window is
            // never restarted, so a steady stream still gets shown every 600 ms.
            if (notificationTimer.Enabled)
            {
                return;
            }
            notificationTimer.Start();
        }

        /// <summary>
        /// Copies the message into the bound value shape. The type becomes its string form, and the
        /// field id is translated for the current notifier.
        /// </summary>
        private NotificationValue GenerateNotificationValue(STS_3RW.Model.NotificationMessage notif)
        {
            return new NotificationValue
            {
                Text = notif.Message,
                Type = notif.Type.ToString(),
                NotificationId = notif.NotificationId,
                FieldId = MapNotificationFieldId(notif.FieldId),
                Router = notif.Router
            };
        }

        /// <summary>
        /// Timer callback that ends a throttle window and publishes its outcome to Value.
        /// </summary>
        private void ShowLastNotification(object sender, EventArgs e)
        {
            notificationTimer.Stop();
            // Taken and reset in one step, so the next window starts with nothing pending and a
            // message raised meanwhile on another thread is kept for it.
            var pending = System.Threading.Interlocked.Exchange(ref lastNotification, null);
            if (pending != null)
            {
                Value = GenerateNotificationValue(pending);
            }
            else
            {
                // Nothing is pending, so a blank value replaces the old message rather than
                // leaving it on screen.
                Value = new NotificationValue { Text = "", Type = "" };
            }
        }

        /// <summary>
        /// Translates a presenter's internal field name into the id used by the displayed form. The
        /// outer key is the type name of lastNotifier at call time, and the inner key is the field
        /// name. The map is rebuilt on each call, and the keys come from nameof, so renaming those
        /// members keeps the map in step.
        /// </summary>
        private string MapNotificationFieldId(string internalId)
        {
            Dictionary<string, Dictionary<string, string>> notificationMap = new Dictionary<string, Dictionary<string, string>>
            {
                {
                    nameof(DataTabPresenter),
                    new Dictionary<string,string>
                    {
                        { nameof(DataTabPresenter.ModelPropertyDescription_MomentOfInertiaStartingTime), "DataTab.Load.StartingTimeElement" },
                        { nameof(DataTabPresenter.ModelPropertyDescription_MomentOfInertiaLoad), "DataTab.Load.LoadShaftElement" },
                        { nameof(DataTabPresenter.RatedPower_Description), "DataTab.Motor.RatedPowerElement" },
                        { nameof(DataTabPresenter.RatedCurrent_Description), "DataTab.Motor.RatedCurrentElement" },
                        { nameof(DataTabPresenter.LoadTorqueAtRatedSpeed_Description), "DataTab.Load.TorqueAtRatedSpeedElement" }
                    }
                },
                {
                    nameof(MotorDataFormPresenter),
                    new Dictionary<string,string>
                    {
                        { nameof(MotorDataFormPresenter.OrderNoColumn_Description), "MotorDataForm.ArticleNumber" },
                        { nameof(MotorDataFormPresenter.Manufacturer_Description), "MotorDataForm.Manufacturer" },
                        { nameof(MotorDataFormPresenter.RatedPower_Description), "MotorDataForm.RatedPower" },
                        { nameof(MotorDataFormPresenter.MomentOfInertiaColumn_Description), "MotorDataForm.MomentOfInertia" },
                        { nameof(MotorDataFormPresenter.StartingCurrentFactorColumn_Description), "MotorDataForm.StartingCurrentFactor" },
                        { nameof(MotorDataFormPresenter.RatedTorque_Description), "MotorDataForm.RatedTorque" },
                        { nameof(MotorDataFormPresenter.ModelPropertyDescription_RelativeStartingTorque), "MotorDataForm.RelativeStartingTorque" },
                        { nameof(MotorDataFormPresenter.RelativeBreakdownTorque_Description), "MotorDataForm.RelativeBreakdownTorque" },
                        { nameof(MotorDataFormPresenter.RelativeBreakdownSpeed_Description), "MotorDataForm.RelativeBreakdownSpeed" },
                        { nameof(MotorDataFormPresenter.ModelPropertyDescription_RelativePullUpSpeed), "MotorDataForm.RelativePullUpSpeed" },
                        { nameof(MotorDataFormPresenter.ModelPropertyDescription_RelativePullUpTorque), "MotorDataForm.RelativePullUpTorque" },
                        { nameof(MotorDataFormPresenter.RatedSpeed_Description), "MotorDataForm.RatedSpeed" },
                        { nameof(MotorDataFormPresenter.RatedCurrent_Description), "MotorDataForm.RatedCurrent" },
                    }
                },
                {
                    nameof(LoadDataFormPresenter),
                    new Dictionary<string,string>
                    {
                        { nameof(LoadDataFormPresenter.LoadName_Description), "LoadDataForm.LoadName" },
                        { nameof(LoadDataFormPresenter.ModelPropertyDescription_MomentOfInertiaLoad), "LoadDataForm.MomentOfInertia" },
                        { nameof(LoadDataFormPresenter.RatedSpeed_Description), "LoadDataForm.RatedSpeed" },
                        { nameof(LoadDataFormPresenter.RatedPower_Description), "LoadDataForm.RatedPower" },
                        { nameof(LoadDataFormPresenter.AbsLoadTorque_Description), "LoadDataForm.LoadTorqueAtRatedSpeed" },
                    }
                },
                {
                    nameof(SelectionTabPresenter),
                    new Dictionary<string,string>
                    {
                        { nameof(SelectionTabPresenter.ModelPropertyDescription_NumberOfStartsPerHour), "SelectionTab.NumOfStarts" },
                        { nameof(SelectionTabPresenter.ModelPropertyDescription_OnPeriod), "SelectionTab.OnPeriod" },
                    }
                },
                {
                    nameof(GraphTabPresenter),
                    new Dictionary<string,string>
                    {
                        { nameof(GraphTabPresenter.ApplicationParameters_StartingTime_Description), "GraphTab.StartingTime" },
                        { nameof(GraphTabPresenter.ApplicationParameters_RealStartingTime_Description), "GraphTab.RealStartingTime" },
                        { nameof(GraphTabPresenter.ModelPropertyDescription_AbsoluteStartingCurrentLimit), "GraphTab.AbsStartingCurrent" },
                        { nameof(GraphTabPresenter.ModelPropertyDescription_RelativeStartingCurrent), "GraphTab.RelStartingCurrent" },
                        { nameof(GraphTabPresenter.ApplicationParameters_StartingVoltage_Description), "GraphTab.StartingVoltage" },
                        { nameof(GraphTabPresenter.ApplicationParameters_RelativeStartingTorque_Description), "GraphTab.RelStartingTorque" },
                        { nameof(GraphTabPresenter.ApplicationParameters_AbsoluteStartingTorque_Description), "GraphTab.AbsStartingTorque" }
                    }
                },
                {
                    nameof(AdditionalFunctionsFormPresenter),
                    new Dictionary<string,string>
                    {
                        { nameof(AdditionalFunctionsFormPresenter.RampDownTime_Description), "AdditionalFunctions.StoppingTime" }
                    }
                },
            };

            // Two-level lookup. For example, a DataTabPresenter sender with RatedPower_Description
            // yields "DataTab.Motor.RatedPowerElement".
            if (notificationMap.TryGetValue(lastNotifier.GetType().Name, out var innerDict))
            {
                if (innerDict.TryGetValue(internalId, out var stsID))
                {
                    return stsID;
                }
            }

            // Unknown senders or field names pass through unchanged.
            return internalId;
        }

        /// <summary>
        /// Values reach this element only through OnNotificationRaised and the internal Value
        /// setter.
        /// </summary>
        public override void UpdateValue(object value)
        {
            //nop
        }

        /// <summary>
        /// Standard dispose pattern. Disposing stops further timer callbacks from being scheduled.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Virtual so that subclasses can release their own resources and then call this base
        /// method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                notificationTimer?.Dispose();
            }
        }

    }
}
