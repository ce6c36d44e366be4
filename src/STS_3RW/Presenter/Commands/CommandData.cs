using System;
using STS_3RW.Model;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the motor selection form for the model's supply; motorSelected gets the motor
    /// chosen with OK (not called on Cancel).
    /// </summary>
    public class SelectMotorManualCommandData
    {
        public SelectMotorManualCommandData(CalculationModel model, Motor current, Action<Motor> motorSelected)
        {
            Model = model;
            Current = current;
            MotorSelected = motorSelected;
        }

        public CalculationModel Model { get; }

        public Motor Current { get; }

        public Action<Motor> MotorSelected { get; }
    }

    /// <summary>
    /// Opens the load selection form in the given unit system; loadSelected gets the load
    /// chosen with OK (not called on Cancel).
    /// </summary>
    public class SelectLoadCommandData
    {
        public SelectLoadCommandData(MetricSystem metric, Load current, Action<Load> loadSelected)
        {
            Metric = metric;
            Current = current;
            LoadSelected = loadSelected;
        }

        public MetricSystem Metric { get; }

        public Load Current { get; }

        public Action<Load> LoadSelected { get; }
    }
}
