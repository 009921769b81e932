using System.Collections.Generic;
using System.Threading;

namespace Lotus.Threading
{
    /// <summary>
    /// One worker thread that runs ThreadTasks in the order they were added, calling each task's
    /// TaskFinished, when set, with its TaskId after the task has run. The thread is a background
    /// thread, so it never keeps the process running on its own.
    /// </summary>
    public class ManagedThread
    {
        private Queue<ThreadTask> tasks = new Queue<ThreadTask>();
        private bool killed = false;
        private int processor;

        /// <summary>
        /// processor is the hardware thread the work is meant for. The Xbox 360 pinned a thread to
        /// one of its hardware threads; on the desktop the operating system schedules the thread,
        /// so the value is kept but not used.
        /// </summary>
        public ManagedThread(int processor)
        {
            this.processor = processor;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Queues a task. Tasks added after Kill or KillImmediately never run.</summary>
        public void AddTask(ThreadTask task)
        {
            lock (tasks)
            {
                if (!killed)
                {
                    tasks.Enqueue(task);
                    Monitor.Pulse(tasks);
                }
            }
        }

        /// <summary>
        /// Ends the thread once the tasks already added have run.
        /// </summary>
        public void Kill()
        {
            lock (tasks)
            {
                killed = true;
                Monitor.Pulse(tasks);
            }
        }

        /// <summary>
        /// Ends the thread without running the tasks still waiting. A task already running cannot
        /// be interrupted on .NET, so it finishes on the background thread, which does not keep
        /// the process alive.
        /// </summary>
        public void KillImmediately()
        {
            lock (tasks)
            {
                killed = true;
                tasks.Clear();
                Monitor.Pulse(tasks);
            }
        }

        private void Run()
        {
            while (true)
            {
                ThreadTask task;
                lock (tasks)
                {
                    while (tasks.Count == 0 && !killed)
                    {
                        Monitor.Wait(tasks);
                    }
                    if (tasks.Count == 0)
                    {
                        return;
                    }
                    task = tasks.Dequeue();
                }
                task.Task();
                if (task.TaskFinished != null)
                {
                    task.TaskFinished(task.TaskId);
                }
            }
        }
    }
}
