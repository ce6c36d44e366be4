using System;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// Brings a motor read from the custom motor file into the form the repository keeps: files of
    /// older versions lack ids and service factors.
    /// </summary>
    public class CustomMotorRepositoryReader
    {
        public void Repair(Motor motor)
        {
            if (motor.Id == Guid.Empty)
            {
                motor.Id = Guid.NewGuid();
            }

            if (motor.ServiceFactor <= 0)
            {
                motor.ServiceFactor = 1.0;
            }
        }
    }
}
