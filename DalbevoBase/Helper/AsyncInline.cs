using System;
using System.Threading.Tasks;

namespace Dalbevo.Base.Helper
{
    public static class AsyncInline
    {
        /// <summary>
        /// Runs an async function to its result on the calling thread; its continuations run on
        /// the pool, so a caller on a UI context does not deadlock.
        /// </summary>
        public static T Run<T>(Func<Task<T>> function)
        {
            return Task.Run(function).GetAwaiter().GetResult();
        }
    }
}
