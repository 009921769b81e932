/*
 * Four checks on the game's drawing and paddle, each a GameRun script run in a child process that
 * reads and sets the game's fields by name: baked splatters stay in the background texture, the
 * clear colour keeps changing, each slide shows a new fact, and the paddle answers the stick.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonkeyPartSplatter;
using Xunit;

namespace AngerManagementTemplate.Tests
{
    /// <summary>The baked field, the clear colour, the transition facts and the paddle: one test each.</summary>
    public class FieldAndScreenTests
    {
        /// <summary>
        /// The bare field's colour; any other pixel counts as splatter.
        /// </summary>
        static readonly Color Main = new Color(154, 154, 154);

        [Fact]
        public void EachBakeKeepsTheFieldAndEveryEarlierSplatter() { GameRun.Play(Bake); }

        static IEnumerable<object> Bake(GameRun run)
        {
            yield return run.ToGame();
            // Each check square spans ±150 px around its origin, so y runs from 200 to 500 and the
            // pixel at (640, 700) stays bare field.
            Point[] origins = { new Point(300, 350), new Point(640, 350), new Point(980, 350) };
            foreach (Point origin in origins)
            {
                run.Call("AddPartExplosion", origin.ToVector2());
                // Waits on every explosion so far, not only the newest, so each bake ends before
                // the next begins.
                yield return () => run.Get<List<BodyPartExplosion>>("PartExplosions").All(e => e.Done && e.Drawn);
            }
            Texture2D background = run.Get<Texture2D>("BackgroundTexture");
            Color[] pixels = new Color[background.Width * background.Height];
            background.GetData(pixels);
            Assert.Equal(Main, pixels[700 * background.Width + 640]);
            // All three squares are read after the last bake, so a bake that dropped earlier
            // splatters fails here.
            foreach (Point origin in origins)
            {
                bool splattered = false;
                for (int y = origin.Y - 150; y < origin.Y + 150; y++)
                    for (int x = origin.X - 150; x < origin.X + 150; x++)
                        splattered |= pixels[y * background.Width + x] != Main;
                Assert.True(splattered, "no splatter at " + origin);
            }
        }

        [Fact]
        public void TheClearColourChangesEveryUpdate() { GameRun.Play(ClearColour); }

        static IEnumerable<object> ClearColour(GameRun run)
        {
            Color first = run.Get<Color>("VariableColor");
            yield return run.Frames(10);
            Assert.NotEqual(first, run.Get<Color>("VariableColor"));
        }

        [Fact]
        public void EachTransitionShowsTheNextFact() { GameRun.Play(Facts); }

        static IEnumerable<object> Facts(GameRun run)
        {
            yield return () => run.Get<bool>("EverythingLoaded");
            List<Color[]> shown = new List<Color[]>();
            foreach (string next in new[] { "Menu", "Credits" })
            {
                run.Call("ActivateTransition", next);
                // From -300 on, the captured area's left edge, x + 300, is at least 0.
                yield return () => run.Get<float>("TransitionX") >= -300;
                float x = run.Get<float>("TransitionX");
                // x comes from this update; the capture itself runs in the next Draw, after the
                // game drew its frame.
                yield return run.OnDraw(() => shown.Add(run.Drawn(new Rectangle((int)x + 300, 380, 900, 60))));
                Assert.Contains(Color.White, shown.Last());
                yield return run.Until(next);
            }
            Assert.Equal(2, run.Get<int>("factIndex"));
            Assert.NotEqual(shown[0], shown[1]);
        }

        [Fact]
        public void ThePaddleFollowsTheStickUnlessReversed() { GameRun.Play(Paddle); }

        static IEnumerable<object> Paddle(GameRun run)
        {
            // Cheating keeps handicap rolls from starting (as the handicap test shows), so only
            // the Reversed set below can flip the paddle.
            run.Set("Cheating", true);
            yield return run.ToGame();
            foreach (int direction in new[] { -1, 1 })
            {
                run.Set("paddle.Reversed", direction == 1);
                int start = run.Get<Rectangle>("paddle.PositionRectangle").X;
                run.Pad("LEFTX -32768");
                yield return run.Frames(5);
                run.Pad("LEFTX 0");
                yield return run.Frames(3);
                // Stick full left: not reversed, X must fall; reversed, X must rise.
                Assert.Equal(direction, System.Math.Sign(run.Get<Rectangle>("paddle.PositionRectangle").X - start));
            }
        }
    }
}
