/*
 * Plays the game's jobs through GameRun scripts on the virtual pad, with one keyboard key, reading
 * and setting the game's fields by name. Miss and Roll are helper scripts that other scripts
 * yield, and GameRun runs each to its end before going on. Trial mode and sign-in are
 * process-wide, so tests that change them rely on each run having its own process. Longer scripts
 * pass a limit of 5000 updates instead of 3000.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MonkeyPartSplatter;
using WelleLix;
using Xunit;

namespace AngerManagementTemplate.Tests
{
    /// <summary>One test a job of the game, played on the virtual pad.</summary>
    public class JobTests
    {
        [Fact]
        public void MenuWrapsAndItsQuitScreenEndsTheGame()
        {
            // Play returns false only when the game exits before the script ends; this script's
            // last condition never holds, so only the quit screen can end the run.
            Assert.False(GameRun.Play(Menu), "the game should end itself");
        }

        static IEnumerable<object> Menu(GameRun run)
        {
            yield return run.ToMenu();
            // Up lands on 2 and Down from 2 on 0, so the selection wraps at both ends; index 2 is
            // the quit entry used below.
            foreach (var (button, index) in new[] { ("DPAD_UP", 2), ("DPAD_DOWN", 0), ("DPAD_UP", 2) })
            {
                yield return run.Press(button);
                Assert.Equal(index, run.Get<int>("MainMenuSelectedIndex"));
            }
            yield return run.Press("A");
            Assert.True(run.Get<bool>("ExitMode"));
            yield return run.Press("B");
            Assert.False(run.Get<bool>("ExitMode"));
            yield return run.Press("A");
            // A is held and never released: the game must exit on this press.
            run.Pad("A 1");
            yield return () => false;
        }

        [Fact]
        public void AngerMeterFollowsTheStickWithinTrialMode() { GameRun.Play(Anger, 5000); }

        static IEnumerable<object> Anger(GameRun run)
        {
            yield return run.ToMenu();
            yield return run.Press("A");
            yield return run.Until("AngerMeter");
            Assert.Equal(2, run.Get<int>("AngerLevel"));
            run.Pad("LEFTX 32767");
            yield return run.Frames(60);
            // Sixty frames of full right stick, still in trial mode, must leave currentVib in this
            // narrow band.
            Assert.InRange(run.Get<float>("currentVib"), .45f, .456f);
            run.Pad("LEFTX -32768");
            yield return () => run.Get<float>("currentVib") < .3f;
            run.Pad("LEFTX 0");
            yield return run.Frames(2);
            Assert.Equal(1, run.Get<int>("AngerLevel"));
            // Still in trial mode with nobody signed in, X raises the sign-in notice.
            yield return run.Press("X");
            Assert.True(run.Get<bool>("DisplaySignInNotification"));
            // Stays off for the rest of this process only, since each run has a process of its
            // own.
            Guide.SetTrialMode(false);
            run.Pad("LEFTX 32767");
            yield return run.Frames(160);
            run.Pad("LEFTX 0");
            yield return run.Frames(2);
            // Out of trial mode, 160 frames of full right stick take currentVib to 1 and the level
            // to 5.
            Assert.Equal(1f, run.Get<float>("currentVib"));
            Assert.Equal(5, run.Get<int>("AngerLevel"));
            yield return run.Press("B");
            yield return run.Until("Menu");
            yield return run.Press("A");
            yield return run.Until("AngerMeter");
            yield return run.Press("A");
            // The pitch sound stopped on leaving stays stopped through the slide.
            yield return run.Frames(10);
            Assert.Equal(SoundState.Stopped, run.Get<SoundEffectInstance>("OOinst").State);
            yield return run.Until("Game");
        }

        [Fact]
        public void CreditsGoBackToTheMenuOnBOrBack() { GameRun.Play(Credits, 5000); }

        static IEnumerable<object> Credits(GameRun run)
        {
            yield return run.ToMenu();
            // One step down selects Credits; the selection is kept across each visit, since the
            // second A opens Credits again.
            yield return run.Press("DPAD_DOWN");
            foreach (string back in new[] { "B", "BACK" })
            {
                yield return run.Press("A");
                yield return run.Until("Credits");
                yield return run.Press(back);
                yield return run.Until("Menu");
            }
        }

        [Fact]
        public void BallLaunchesBreaksBricksAndBouncesOffThePaddle() { GameRun.Play(Play); }

        static IEnumerable<object> Play(GameRun run)
        {
            // Cheating keeps handicap rolls from changing the paddle or ball during the checks
            // below.
            run.Set("Cheating", true);
            yield return run.ToGame();
            Rectangle paddle = run.Get<Rectangle>("paddle.PositionRectangle");
            Assert.True(run.Get<bool>("ball.OnPaddle"));
            Assert.Equal(new Vector2(paddle.Center.X, paddle.Y - 20), run.Get<Vector2>("ball.Position"));
            // The ball rises straight into brick 14 (row 2, column 4); it takes two hits here.
            object brick = run.Get<IList>("Bricks")[14];
            GameRun.Write(brick, "Health", 2);
            yield return run.Press("A");
            Assert.False(run.Get<bool>("ball.OnPaddle"));
            // Speed turning downward marks the bounce off the brick; with Health 2 it survives at
            // 1, so all 22 bricks remain.
            yield return () => run.Get<Vector2>("ball.Speed").Y > 0;
            Assert.Equal(1, GameRun.Read<int>(brick, "Health"));
            Assert.Equal(22, run.Get<IList>("Bricks").Count);
            run.Set("ball.Speed", new Vector2(0, -5));
            yield return () => run.Get<IList>("Bricks").Count == 21;
            Assert.DoesNotContain(brick, run.Get<IList>("Bricks").Cast<object>());
            Assert.Contains(run.Get<List<BodyPartExplosion>>("PartExplosions"), e => !e.Done && e.Position == new Vector2(480, 230));
            // Both effects centre on (480, 230): the rock animation's 400 px square starts at 480
            // - 200 = 280 and 230 - 200 = 30.
            Assert.Contains(run.Get<List<MovieInstance>>("RockExplosions"), m => !m.done && m.destinationRect == new Rectangle(280, 30, 400, 400));
            // Back on the paddle 10 px right of its centre: up again, with a spin of 10 / 10.
            yield return () => run.Get<Vector2>("ball.Speed").Y < 0;
            Assert.Equal(new Vector2(1, -5), run.Get<Vector2>("ball.Speed"));
            // A ball over two bricks hits each once and bounces once, also when the first goes.
            object[] pair = run.Get<IList>("Bricks").Cast<object>().Take(2).ToArray();
            GameRun.Write(pair[0], "Health", 1);
            GameRun.Write(pair[1], "Health", 2);
            // One rectangle covering both bricks, checked once by calling CheckBrickBall directly,
            // outside the game's own Update.
            run.Set("ball.CollisionRectangle", Rectangle.Union(GameRun.Read<Rectangle>(pair[0], "BrickRectangle"), GameRun.Read<Rectangle>(pair[1], "BrickRectangle")));
            run.Call("CheckBrickBall");
            Assert.DoesNotContain(pair[0], run.Get<IList>("Bricks").Cast<object>());
            Assert.Equal(1, GameRun.Read<int>(pair[1], "Health"));
            // Speed was -5 on the way up; one bounce makes it 5, while two would have left -5.
            Assert.Equal(5, run.Get<Vector2>("ball.Speed").Y);
        }

        /// <summary>
        /// Drops the ball from (640, 640) straight down at 5 and waits until the game has taken one
        /// life.
        /// </summary>
        static IEnumerable<object> Miss(GameRun run)
        {
            int lives = run.Get<int>("Lives");
            run.Set("ball.OnPaddle", false);
            run.Set("ball.Position", new Vector2(640, 640));
            run.Set("ball.Speed", new Vector2(0, 5));
            yield return () => run.Get<int>("Lives") == lives - 1;
        }

        [Fact]
        public void LivesRunOutAndLevelsLeadToTheWinScreen() { GameRun.Play(LivesAndLevels, 5000); }

        static IEnumerable<object> LivesAndLevels(GameRun run)
        {
            run.Set("Cheating", true);
            yield return run.ToGame();
            // The first ten misses leave the game running; the eleventh pauses it on the Lose
            // screen.
            for (int miss = 1; miss <= 11; miss++)
            {
                Assert.False(run.Get<bool>("Paused"));
                yield return Miss(run);
            }
            Assert.True(run.Get<bool>("Paused"));
            Assert.Equal("Lose", run.Get<object>("currentPauseState").ToString());
            yield return run.Press("A");
            Assert.False(run.Get<bool>("Paused"));
            Assert.Equal(10, run.Get<int>("Lives"));
            for (int level = 1; level <= 4; level++)
            {
                Assert.Equal(level, run.Get<int>("Level"));
                // Each level adds 22 bricks: 22, 44, 66, 88. Clearing the list empties the level
                // at once, and two frames let the game reach the next one.
                Assert.Equal(22 * level, run.Get<IList>("Bricks").Count);
                run.Get<IList>("Bricks").Clear();
                yield return run.Frames(2);
            }
            // Clearing level 4 ends on the Win screen; B there slides to the menu.
            Assert.True(run.Get<bool>("Paused"));
            Assert.Equal("Win", run.Get<object>("currentPauseState").ToString());
            yield return run.Press("B");
            yield return run.Until("Menu");
        }

        [Fact]
        public void PauseScreenResumesRestartsOrLeaves() { GameRun.Play(Pause, 5000); }

        static IEnumerable<object> Pause(GameRun run)
        {
            run.Set("Cheating", true);
            yield return run.ToGame();
            // Enter resumes where the game stood.
            run.Set("Level", 3);
            yield return run.Press("START");
            yield return run.Press(Keys.Enter);
            Assert.False(run.Get<bool>("Paused"));
            Assert.Equal(3, run.Get<int>("Level"));
            // Each pair pauses with the first button and answers the pause screen with the second:
            // B resumes, X restarts, and A heads for the menu, which the final Until waits for.
            foreach (var (pause, leave) in new[] { ("START", "B"), ("BACK", "X"), ("B", "A") })
            {
                run.Set("Level", 3);
                yield return run.Press(pause);
                Assert.True(run.Get<bool>("Paused"));
                Assert.Equal("Pause", run.Get<object>("currentPauseState").ToString());
                yield return run.Press(leave);
                Assert.False(run.Get<bool>("Paused"));
                Assert.Equal(leave == "X" ? 1 : 3, run.Get<int>("Level"));
                if (leave == "X")
                {
                    // Unplugging the pad pauses the game; the three frames after plugging it back
                    // let SDL report it before B resumes.
                    StartupHook.Detach();
                    yield return () => run.Get<bool>("Paused");
                    StartupHook.Attach();
                    yield return run.Frames(3);
                    yield return run.Press("B");
                }
            }
            yield return run.Until("Menu");
        }

        /// <summary>
        /// Fields that show a handicap when true, except paddle.Shown, which shows one when false.
        /// </summary>
        static readonly string[] Handicaps = { "paddle.Reversed", "paddle.Shown", "paddle.slow", "paddle.fast", "ball.Slow", "ball.fast", "CloneActive", "ClonesActive" };

        /// <summary>Forces a roll on each of the next updates; returns the handicaps that started.</summary>
        static IEnumerable<object> Roll(GameRun run, int angerLevel, HashSet<string> started)
        {
            run.Set("AngerLevel", angerLevel);
            int rolls = 0;
            // Runs once per update, after the game's own Update. The first call only zeroes
            // AngerCount, since no roll has followed yet; calls 2 to 301 each record the handicaps
            // that are on, allowing at most one at a time, and call 301 returns true.
            yield return () =>
            {
                if (rolls++ > 0)
                {
                    // paddle.Shown is a handicap when false.
                    string[] on = Handicaps.Where(h => run.Get<bool>(h) != (h == "paddle.Shown")).ToArray();
                    Assert.True(on.Length <= 1, string.Join(",", on));
                    started.UnionWith(on);
                }
                run.Set("AngerCount", 0);
                return rolls > 300;
            };
            run.Set("AngerCount", 1000);
        }

        [Fact]
        public void HandicapsFollowAngerLevelAndStopAfterTheCheat() { GameRun.Play(Handicap, 5000); }

        static IEnumerable<object> Handicap(GameRun run)
        {
            yield return run.ToGame();
            HashSet<string> started = new HashSet<string>();
            yield return Roll(run, 5, started);
            // At anger level 5, the 300 rolls must start all eight handicaps.
            Assert.Equal(Handicaps.Length, started.Count);
            started.Clear();
            yield return Roll(run, 0, started);
            // At level 0 only these three may start; the expected list is in ordinal order to
            // match the sort.
            Assert.Equal(new[] { "paddle.Reversed", "paddle.Shown", "paddle.slow" }, started.OrderBy(h => h, StringComparer.Ordinal));
            run.Set("paddle.Reversed", true);
            run.Set("ClonesActive", true);
            // Losing a life ends running handicaps, so both set here are off after the miss.
            yield return Miss(run);
            Assert.False(run.Get<bool>("paddle.Reversed") || run.Get<bool>("ClonesActive"));
            // Down on the pad, the stick full left and the right trigger held together for three
            // frames turn on Cheating.
            run.Pad("DPAD_DOWN 1", "LEFTX -32768", "TRIGGERRIGHT 32767");
            yield return run.Frames(3);
            run.Pad("DPAD_DOWN 0", "LEFTX 0", "TRIGGERRIGHT 0");
            Assert.True(run.Get<bool>("Cheating"));
            started.Clear();
            yield return Roll(run, 5, started);
            Assert.Empty(started);
        }

        [Fact]
        public void TellAFriendAsksForSignInUnlessSignedIn() { GameRun.Play(TellAFriend); }

        static IEnumerable<object> TellAFriend(GameRun run)
        {
            run.Set("Cheating", true);
            yield return run.ToGame();
            yield return run.Press("START");
            yield return run.Press("Y");
            // Nobody is signed in, so Y on the pause screen raises the sign-in notice.
            Assert.True(run.Get<bool>("DisplaySignInNotification"));
            // The game draws (and so times out) the notice only on the menu and the dial.
            run.Set("DisplaySignInNotification", false);
            // Signs in on pad one to LIVE for this process only; after that, Y raises no notice.
            Gamer.SignIn(PlayerIndex.One, true);
            yield return run.Press("Y");
            Assert.False(run.Get<bool>("DisplaySignInNotification"));
        }
    }
}
