/*
 * Defines delegate shapes for a unit of work and its completion callback. The read-only struct
 * pairs a work delegate with an optional callback and an integer id.
 */
namespace Lotus.Threading
{
    public delegate void ThreadTaskDelegate();
    public delegate void TaskFinishedDelegate(int taskId);

    public struct ThreadTask
    {
        private ThreadTaskDelegate task;
        private TaskFinishedDelegate taskFinished;
        private int taskId;

        public ThreadTaskDelegate Task { get { return task; } }
        public TaskFinishedDelegate TaskFinished { get { return taskFinished; } }
        public int TaskId { get { return taskId; } }

        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished, int taskId)
        {
            this.task = task;
            this.taskFinished = taskFinished;
            this.taskId = taskId;
        }

        /// <summary>
        /// The shorter constructors fill in -1 as the id. When no callback is given, they also pass
        /// null for it.
        /// </summary>
        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished)
            : this(task, taskFinished, -1) { }

        public ThreadTask(ThreadTaskDelegate task)
            : this(task, null, -1) { }
    }
}
