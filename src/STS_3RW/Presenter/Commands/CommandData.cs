using System;
using STS_3RW.Model;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the motor selection form for the model's supply; MotorSelected gets the motor chosen
    /// with OK (not called on Cancel).
    /// </summary>
    public record SelectMotorManualCommandData(CalculationModel Model, Motor Current, Action<Motor> MotorSelected);

    /// <summary>
    /// Opens the load selection form; LoadSelected gets the load chosen with OK (not on Cancel).
    /// </summary>
    public record SelectLoadCommandData(MetricSystem Metric, Load Current, Action<Load> LoadSelected);
}
