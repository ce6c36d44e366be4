using System;
using System.Threading.Tasks;

namespace STS_3RW.Data
{
    /// <summary>
    /// Holds a catalogue that is read either at once or on a background task. In the background
    /// case the first use waits for the task, so start-up does not wait for the tables but no
    /// caller ever sees a half-read one; a read error is thrown at that first use.
    /// </summary>
    internal class BackgroundLoad<T>
    {
        private readonly Task<T> task;

        public BackgroundLoad(Func<T> load, bool loadAsync)
        {
            task = loadAsync ? Task.Run(load) : Task.FromResult(load());
        }

        /// <summary>
        /// The loaded value, waiting for the background task when it is still running.
        /// </summary>
        public T Value => task.GetAwaiter().GetResult();
    }
}
