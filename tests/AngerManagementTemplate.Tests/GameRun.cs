using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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
        Action drawCheck;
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

        public override void Draw(GameTime gameTime)
        {
            draws++;
            try
            {
                if (drawCheck != null)
                    drawCheck();
            }
            catch (Exception e)
            {
                Fail(e);
            }
            drawCheck = null;
        }

        /// <summary>A condition that holds once check has run in a Draw, after the game drew.</summary>
        public Func<bool> OnDraw(Action check)
        {
            drawCheck = check;
            return () => drawCheck == null;
        }

        /// <summary>The colours drawn in a part of the back buffer (during OnDraw).</summary>
        public Color[] Drawn(Rectangle area)
        {
            Color[] pixels = new Color[area.Width * area.Height];
            GraphicsDevice.GetBackBufferData(area, pixels, 0, pixels.Length);
            return pixels;
        }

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
                        // Ending the game while the worker thread still loads would fail the load.
                        if (Get<bool>("EverythingLoaded"))
                        {
                            ScriptEnded = true;
                            Game.Exit();
                        }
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
                Fail(e);
            }
        }

        void Fail(Exception e)
        {
            failure = e;
            Game.Exit();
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

        /// <summary>Presses and releases a key over a few frames, in the list MonoGame's keyboard reads.</summary>
        public IEnumerable<object> Press(Keys key)
        {
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            keys.Add(key);
            yield return Frames(3);
            keys.Remove(key);
            yield return Frames(3);
        }

        /// <summary>Reads a field of the game, or of its objects: "paddle.PositionRectangle".</summary>
        public T Get<T>(string path) { return Read<T>(Game1, path); }

        public void Set(string path, object value) { Write(Game1, path, value); }

        public static T Read<T>(object owner, string path) { return (T)Resolve(path, ref owner).GetValue(owner); }

        public static void Write(object owner, string path, object value) { Resolve(path, ref owner).SetValue(owner, value); }

        /// <summary>Calls a method of the game; enum arguments of the game are given by name.</summary>
        public object Call(string method, params object[] arguments) { return Invoke(Game1, method, arguments); }

        public static object Invoke(object owner, string method, params object[] arguments)
        {
            foreach (MethodInfo candidate in owner.GetType().GetMethods(Any))
            {
                ParameterInfo[] parameters = candidate.GetParameters();
                if (candidate.Name != method || parameters.Length != arguments.Length)
                    continue;
                for (int i = 0; i < arguments.Length; i++)
                    if (parameters[i].ParameterType.IsEnum && arguments[i] is string name)
                        arguments[i] = Enum.Parse(parameters[i].ParameterType, name);
                return candidate.Invoke(owner, arguments);
            }
            throw new MissingMethodException(method);
        }

        public string State { get { return Get<object>("CurrentGameState").ToString(); } }

        /// <summary>Leaves the intro with Start once loaded, and waits for the menu.</summary>
        public IEnumerable<object> ToMenu()
        {
            yield return () => Get<bool>("EverythingLoaded");
            yield return Press("START");
            yield return Until("Menu");
        }

        /// <summary>Slides to the game once loaded, and leaves the how-to-play screen with A.</summary>
        public IEnumerable<object> ToGame()
        {
            yield return () => Get<bool>("EverythingLoaded");
            Call("ActivateTransition", "Game");
            yield return Until("Game");
            yield return Frames(2);
            Assert.Equal("HowToPlay", Get<object>("currentPauseState").ToString());
            yield return Press("A");
            Assert.False(Get<bool>("Paused"));
        }

        /// <summary>A condition that holds once the state is reached and the slide is over.</summary>
        public Func<bool> Until(string state)
        {
            return () => State == state && !Get<bool>("TransitionActive");
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        static FieldInfo Resolve(string path, ref object owner)
        {
            string[] names = path.Split('.');
            for (int i = 0; i < names.Length - 1; i++)
                owner = owner.GetType().GetField(names[i], Any).GetValue(owner);
            return owner.GetType().GetField(names[names.Length - 1], Any);
        }
    }
}
