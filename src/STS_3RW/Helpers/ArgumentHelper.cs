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
        /// Throws ArgumentNullException naming the expression passed in when it is null.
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
