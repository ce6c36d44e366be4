/*
 * Stands in for the custom-motor repository as one that holds no motors. Both GetMotors overloads
 * return an empty array, and GetSuitableMotor returns null whatever the arguments. Every other
 * method, including the lookups, adds, updates and deletes, throws NotImplementedException, so
 * only these three query methods can be called on it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using STS_3RW.Data;
using STS_3RW.Model;

namespace Ralranor.Engine
{
    public class MockCustomMotorRepository : ICustomMotorRepository
    {
        /// <summary>
        /// Has no setter or initializer, so it is always false.
        /// </summary>
        public bool IsReadOnly { get; }
        public bool PrimaryKeyAvailable(string primaryKey)
        {
            throw new NotImplementedException();
        }

        public void Add(Motor item)
        {
            throw new NotImplementedException();
        }

        public bool Contains(Motor item, IEqualityComparer<Motor> comparer = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(string primaryKey)
        {
            throw new NotImplementedException();
        }

        public void Update(string primaryKey, Motor item)
        {
            throw new NotImplementedException();
        }

        public Motor GetById(Guid id)
        {
            throw new NotImplementedException();
        }

        public Motor GetByComparer(Motor item, IEqualityComparer<Motor> comparer = null)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Motor> GetMotors(MetricSystem metric)
        {
            // A new empty array is returned on each call, so callers can enumerate the result
            // without a null check.
            return new Motor[0];
        }

        public IEnumerable<Motor> GetMotors(MetricSystem metric, double voltage, double frequency, double numberOfPoles)
        {
            return new Motor[0];
        }

        public Motor GetSuitableMotor(MetricSystem metric, double voltage, double frequency, double numberOfPoles, double ratedValue, Expression<Func<Motor, double>> selector)
        {
            // Returns null instead of a motor, so any caller that uses the result needs a null
            // check.
            return null;
        }

        public double MaxValue(MetricSystem metric, double voltage, double frequency, double numberOfPoles, Expression<Func<Motor, double>> selector)
        {
            throw new NotImplementedException();
        }

        public Motor GetByOrderNo(string orderNo)
        {
            throw new NotImplementedException();
        }

        public bool OrderNoAvailable(string orderNo)
        {
            throw new NotImplementedException();
        }
    }
}
