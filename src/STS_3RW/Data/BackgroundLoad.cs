using System;
using System.Threading.Tasks;

namespace STS_3RW.Data
{
    /// <summary>
    /// A catalogue read at once or on a background task, so start-up does not wait for the tables;
    /// the first use waits for the task (and throws its read error).
    /// </summary>
    internal class BackgroundLoad<T>
    {
        private readonly Task<T> task;

        public BackgroundLoad(Func<T> load, bool loadAsync)
        {
            task = loadAsync ? Task.Run(load) : Task.FromResult(load());
        }

        public T Value => task.GetAwaiter().GetResult();
    }
}
