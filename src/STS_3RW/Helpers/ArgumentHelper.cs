using System;
using System.Runtime.CompilerServices;

namespace STS_3RW.Helpers
{
    /// <summary>
    /// Guard clauses for public entry points.
    /// </summary>
    public static class ArgumentHelper
    {
        /// <summary>
        /// Throws ArgumentNullException when <paramref name="argument"/> is null. Callable as
        /// ArgumentHelper.IsArgumentNull(x) or x.IsArgumentNull(); the exception names the
        /// expression passed in.
        /// </summary>
        public static void IsArgumentNull(this object argument,
            [CallerArgumentExpression(nameof(argument))] string argumentName = null)
        {
            if (argument is null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }
}
