/*
 * Static helpers that each take a Task, a signature that fits Task.ContinueWith(Action<Task>).
 */
using System;
using System.Threading.Tasks;
using EltaTo.Analytics;

namespace EltaTo.Helpers
{
    /// <summary>
    /// Task helper
    /// </summary>
    public class TaskHelper
    {
        static public void ExceptionHandler(Task task)
        {
            if (task.Exception != null)
            {
            }
        }

        /// <summary>
        /// Returns at once without reading the task.
        /// </summary>
        static public void EmptyExceptionHandler(Task task)
        {
        }
    }
}
