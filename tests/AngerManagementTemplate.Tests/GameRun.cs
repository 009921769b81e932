using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using AngerManagementTemplate;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AngerManagementTemplate.Tests
{
    /// <summary>
    /// Runs Game1 as Program runs it, each run in a process of its own (MonoGame cannot start a
    /// second game in one process under Mesa), with one more component whose Update, called after
    /// each of the game's, steps a test script. The script yields a condition (or a list of them)
    /// and goes on once it holds. Pad commands go to the virtual pad, which SDL samples once a
    /// frame (a Draw), and a slow frame may hold several updates.
    /// </summary>
    class GameRun : DrawableGameComponent
    {
        public readonly Game1 Game1;
        Stack<IEnumerator<object>> script = new Stack<IEnumerator<object>>();
        Func<bool> waiting;
        int updates;
        int draws;
        int limit;
        Exception failure;
        bool ScriptEnded;

        GameRun(Game1 game, int limit) : base(game) { Game1 = game; this.limit = limit; }

        /// <summary>
        /// Plays a static script in a new process; fails on an assert, an exception or after limit
        /// updates. Returns false when the game ended itself before the script did.
        /// </summary>
        public static bool Play(Func<GameRun, IEnumerable<object>> script, int limit = 3000)
        {
            ProcessStartInfo start = new ProcessStartInfo(Environment.ProcessPath);
            foreach (string argument in new[] { typeof(GameRun).Assembly.Location, script.Method.DeclaringType.FullName, script.Method.Name, limit.ToString() })
                start.ArgumentList.Add(argument);
            start.RedirectStandardError = true;
            using (Process child = Process.Start(start))
            {
                string errors = child.StandardError.ReadToEnd();
                child.WaitForExit();
                Assert.True(child.ExitCode <= 1, "game run failed (" + child.ExitCode + "): " + errors);
                return child.ExitCode == 0;
            }
        }

        /// <summary>The child process: runs one script; exit code 0 when it ended, 1 when the game did.</summary>
        static int Main(string[] args)
        {
            MethodInfo method = typeof(GameRun).Assembly.GetType(args[0]).GetMethod(args[1], BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            GameRun run;
            using (Game1 game = new Game1())
            {
                run = new GameRun(game, int.Parse(args[2]));
                run.script.Push(((IEnumerable<object>)method.Invoke(null, new object[] { run })).GetEnumerator());
                game.Components.Add(run);
                game.Run();
            }
            if (run.failure != null)
            {
                Console.Error.WriteLine("at update " + run.updates + ": " + run.failure);
                return 2;
            }
            return run.ScriptEnded ? 0 : 1;
        }

        public override void Draw(GameTime gameTime) { draws++; }

        public override void Update(GameTime gameTime)
        {
            try
            {
                if (updates++ == 0)
                    StartupHook.Attach();
                if (updates > limit)
                    throw new TimeoutException("script still waiting");
                while (waiting == null || waiting())
                {
                    waiting = null;
                    if (script.Count == 0)
                    {
                        ScriptEnded = true;
                        Game.Exit();
                        return;
                    }
                    if (!script.Peek().MoveNext())
                        script.Pop();
                    else if (script.Peek().Current is IEnumerable<object> steps)
                        script.Push(steps.GetEnumerator());
                    else
                        waiting = (Func<bool>)script.Peek().Current;
                }
            }
            catch (Exception e)
            {
                failure = e;
                Game.Exit();
            }
        }

        public void Pad(params string[] commands)
        {
            foreach (string command in commands)
                Assert.True(StartupHook.Apply(command), command);
        }

        /// <summary>A condition that holds after n more frames.</summary>
        public Func<bool> Frames(int n)
        {
            int end = draws + n;
            return () => draws >= end;
        }

        /// <summary>Presses and releases a button over a few frames.</summary>
        public IEnumerable<object> Press(string button)
        {
            Pad(button + " 1");
            yield return Frames(3);
            Pad(button + " 0");
            yield return Frames(3);
        }

        public T Get<T>(string field) { return (T)Field(field).GetValue(Game1); }

        public void Set(string field, object value) { Field(field).SetValue(Game1, value); }

        public string State { get { return Field("CurrentGameState").GetValue(Game1).ToString(); } }

        public IEnumerable<object> Until(string state)
        {
            yield return () => State == state && !Get<bool>("TransitionActive");
        }

        static FieldInfo Field(string name)
        {
            return typeof(Game1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }
    }
}
