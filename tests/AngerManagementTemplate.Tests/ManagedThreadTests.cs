/*
 * Tests ManagedThread's order and kill rules with tasks that block on one shared gate and log
 * their ids into a shared list when done. While the gate stays shut, a test can queue tasks or
 * kill the thread before any task finishes. Setting the gate releases them, and WaitFor then polls
 * the list.
 */
using System.Collections.Generic;
using System.Threading;
using Lotus.Threading;
using Xunit;

namespace AngerManagementTemplate.Tests
{
    public class ManagedThreadTests
    {
        List<int> finished = new List<int>();
        ManualResetEvent gate = new ManualResetEvent(false);

        /// <summary>A task that waits at the gate, then reports its id when finished.</summary>
        ThreadTask Task(int id)
        {
            return new ThreadTask(() => gate.WaitOne(), taskId => { lock (finished) finished.Add(taskId); }, id);
        }

        /// <summary>
        /// Polls at most 50 times at 10 ms, about half a second, and returns early once enough ids
        /// have arrived; on timeout the assertion sees a short list.
        /// </summary>
        void WaitFor(int count)
        {
            for (int i = 0; i < 50 && finished.Count < count; i++)
                Thread.Sleep(10);
        }

        [Fact]
        public void TasksRunInOrderAndReportTheirIds()
        {
            ManagedThread thread = new ManagedThread(3);
            thread.AddTask(Task(7));
            thread.AddTask(Task(2));
            thread.AddTask(Task(5));
            gate.Set();
            WaitFor(3);
            Assert.Equal(new[] { 7, 2, 5 }, finished);
        }

        [Fact]
        public void KillRunsWhatWasAddedAndNothingAfter()
        {
            ManagedThread thread = new ManagedThread(3);
            thread.AddTask(Task(1));
            thread.AddTask(Task(2));
            thread.Kill();
            thread.AddTask(Task(3));
            gate.Set();
            WaitFor(3);
            Assert.Equal(new[] { 1, 2 }, finished);
        }

        [Fact]
        public void KillImmediatelyDropsTheTasksStillWaiting()
        {
            ManagedThread thread = new ManagedThread(3);
            thread.AddTask(Task(1));
            thread.AddTask(Task(2));
            // The pause lets task 1 start and block at the gate, so task 2 is the only one still
            // queued when the kill comes.
            Thread.Sleep(100);
            thread.KillImmediately();
            gate.Set();
            WaitFor(2);
            Assert.Equal(new[] { 1 }, finished);
        }
    }
}
