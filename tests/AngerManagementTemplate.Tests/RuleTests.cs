/*
 * Checks the game's rules for sprite-sheet movies, body-part explosions, smoke particles, brick
 * layouts and ball walls. Each test hands an iterator script to GameRun.Play, and GameRun's Read,
 * Write, Invoke, Get, Set and Call helpers reach members by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonkeyPartSplatter;
using ParticleEffects;
using WelleLix;
using Xunit;

namespace AngerManagementTemplate.Tests
{
    /// <summary>The rules the jobs rest on, each group in a game run for its graphics device.</summary>
    public class RuleTests
    {
        static GameTime At(double ms, double elapsed = 0)
        {
            return new GameTime(TimeSpan.FromMilliseconds(ms), TimeSpan.FromMilliseconds(elapsed));
        }

        [Fact]
        public void MovieFramesStepWrapRowsAndEndUnlessLooping() { GameRun.Play(Movie); }

        static IEnumerable<object> Movie(GameRun run)
        {
            // A 900 by 400 sheet cut into 9 columns and 4 rows gives 100 by 100 frames, 36 in all.
            Texture2D sheet = new Texture2D(run.GraphicsDevice, 900, 400);
            MovieInstance movie = new MovieInstance(9, 4, ref sheet, true);
            movie.Activate(new Vector2(500, 300), 3);
            // The 400 by 400 destination is centred on the point: 500 − 200 = 300 and 300 − 200 =
            // 100.
            Assert.Equal(new Rectangle(300, 100, 400, 400), movie.destinationRect);
            movie.Update(At(0, 20));
            Assert.Equal(new Rectangle(0, 0, 100, 100), movie.sourceRect);
            // After two 20 ms updates the source moves from frame 0 to frame 1, so a frame lasts
            // 40 ms.
            movie.Update(At(0, 20));
            Assert.Equal(new Rectangle(100, 0, 100, 100), movie.sourceRect);
            // Eight more 40 ms steps reach frame 9, which wraps past the 9 columns to row 1,
            // column 0.
            for (int frame = 2; frame <= 9; frame++)
                movie.Update(At(0, 40));
            Assert.Equal(new Rectangle(0, 100, 100, 100), movie.sourceRect);
            // 27 more steps reach 9 + 27 = 36, the frame count, so done turns true only after the
            // last step and the source resets to frame 0.
            for (int frame = 10; frame <= 36; frame++)
            {
                Assert.False(movie.done);
                movie.Update(At(0, 40));
            }
            Assert.True(movie.done);
            Assert.Equal(new Rectangle(0, 0, 100, 100), movie.sourceRect);
            movie.loop = true;
            movie.Activate();
            for (int frame = 0; frame < 100; frame++)
                movie.Update(At(0, 40));
            Assert.False(movie.done);
            yield break;
        }

        [Fact]
        public void BodyPartsBurstStopAndSplatterOnlyWhileFast() { GameRun.Play(Parts); }

        static IEnumerable<object> Parts(GameRun run)
        {
            Texture2D body = new Texture2D(run.GraphicsDevice, 96, 96), blood = body;
            BodyPartExplosion explosion = new BodyPartExplosion();
            explosion.Load(ref body, ref blood, 3, 3, 3, 3, 5);
            HashSet<int> counts = new HashSet<int>();
            // Five thousand bursts sample the random part count, which must span exactly 4 to 11.
            for (int burst = 0; burst < 5000; burst++)
            {
                explosion.Activate(new Vector2(400, 300), .5f);
                counts.Add(GameRun.Read<IList>(explosion, "Parts").Count);
            }
            Assert.Equal(4, counts.Min());
            Assert.Equal(11, counts.Max());
            List<BodyPart> parts = GameRun.Read<List<BodyPart>>(explosion, "Parts");
            // Done stays false while any part moves; one further update after they all stop sets
            // it.
            while (parts.Any(p => p.Moving))
            {
                Assert.False(explosion.Done);
                explosion.Update();
            }
            explosion.Update();
            Assert.True(explosion.Done);

            Random random = new Random(1);
            List<BloodSplatter> splatters = new List<BloodSplatter>();
            BodyPart part = new BodyPart(ref random, 3, 3, ref body, 3, 3, ref blood, 1f);
            // Only the fast update, at 3 rather than .1, may add a splatter, so exactly one entry
            // is expected.
            foreach (float speed in new[] { .1f, 3f })
            {
                part.Velocity = new Vector2(speed / .97f, 0);
                part.Scale = 0;
                part.ScaleUp = false;
                part.Update(ref random, ref splatters);
            }
            Assert.Single(splatters);
            yield break;
        }

        [Fact]
        public void EmitterAddsOneParticleEvery50msUpTo50AndRespawnsOnlyWhileActive() { GameRun.Play(Smoke); }

        static IEnumerable<object> Smoke(GameRun run)
        {
            GameTime time = At(1);
            ParticleEmitter emitter = new ParticleEmitter(run.Game1.Content, ref time, Vector2.Zero);
            IList particles = GameRun.Read<IList>(emitter, "particle");
            // Pairs of end time and expected count: one particle at 1 ms and still one at 40, two
            // at 52, so one per 50 ms, and a cap of 50 by 3000 ms.
            foreach (var (ms, count) in new[] { (1, 1), (40, 1), (52, 2), (3000, 50) })
            {
                // Steps are 10 ms apart; the last case runs from 60 to 3000, 295 updates.
                for (double t = ms == 3000 ? 60 : ms; t <= ms; t += 10)
                {
                    time = At(t);
                    emitter.Update(run.Game1.Content, ref time);
                }
                Assert.Equal(count, particles.Count);
            }
            time = At(5000);
            emitter.Update(run.Game1.Content, ref time);
            // By 5000 ms every particle is inactive; reactivating the emitter and updating once
            // brings each back.
            Assert.DoesNotContain(particles.Cast<Particle>(), p => p.Active);
            emitter.Active = true;
            emitter.Update(run.Game1.Content, ref time);
            Assert.All(particles.Cast<Particle>(), p => Assert.True(p.Active));
            yield break;
        }

        [Fact]
        public void BrickRowsAndToughBricksFollowTheLevel() { GameRun.Play(Bricks); }

        static IEnumerable<object> Bricks(GameRun run)
        {
            yield return () => run.Get<bool>("EverythingLoaded");
            // Level, indices of two-hit bricks and of three-hit bricks; level 5 only checks the
            // brick count.
            foreach (var (level, twoHit, threeHit) in new[] { (1, "8,17", "20"), (4, "5,11,17,23,29,35,41,47,53,59,65,71,77,83", "14"), (5, null, null) })
            {
                run.Set("Level", level);
                run.Call("ReloadBricks");
                int[] health = run.Get<IList>("Bricks").Cast<object>().Select(b => GameRun.Read<int>(b, "Health")).ToArray();
                // Eleven bricks per row and two rows per level up to 10: 22 bricks at level 1, 88
                // at level 4, 110 at level 5.
                Assert.Equal(11 * Math.Min(10, 2 * level), health.Length);
                if (twoHit == null)
                    continue;
                Assert.Equal(twoHit, string.Join(",", Enumerable.Range(0, health.Length).Where(i => health[i] == 2)));
                Assert.Equal(threeHit, string.Join(",", Enumerable.Range(0, health.Length).Where(i => health[i] == 3)));
            }
        }

        [Fact]
        public void BallBouncesOffThreeWallsAndOnlyTheMainBallDiesAtTheBottom() { GameRun.Play(Walls); }

        static IEnumerable<object> Walls(GameRun run)
        {
            yield return () => run.Get<bool>("EverythingLoaded");
            object ball = run.Get<object>("ball");
            object clone = Activator.CreateInstance(ball.GetType(), run.Get<Texture2D>("BallTexture"), run.Get<Rectangle>("FieldRectangle"), Vector2.Zero);
            // Position, starting speed and expected speed: left wall at x 195, right at 1070, top
            // at y 145, bottom at 640; x of 640 marks the vertical cases.
            foreach (var (x, y, speed, after) in new[] { (195, 400, -5, 5), (1070, 400, 5, -5), (640, 145, -5, 5), (640, 640, 5, -5) })
            {
                Vector2 start = x == 640 ? new Vector2(0, speed) : new Vector2(speed, 0);
                foreach (object which in new[] { ball, clone })
                {
                    GameRun.Write(which, "CollisionRectangle", new Rectangle(x, y, 20, 20));
                    GameRun.Write(which, "Speed", start);
                    GameRun.Invoke(which, "Update");
                    Vector2 bounced = x == 640 ? new Vector2(0, after) : new Vector2(after, 0);
                    // Only the main ball dies at the bottom and keeps its speed; the clone bounces
                    // there as off any wall.
                    bool dies = which == ball && y == 640;
                    Assert.Equal(dies, GameRun.Read<bool>(which, "Dead"));
                    Assert.Equal(dies ? start : bounced, GameRun.Read<Vector2>(which, "Speed"));
                }
            }
            // A speed of 30 on each axis comes back as 10 with its sign kept.
            GameRun.Write(clone, "Speed", new Vector2(30, -30));
            GameRun.Invoke(clone, "Update");
            Assert.Equal(new Vector2(10, -10), GameRun.Read<Vector2>(clone, "Speed"));
        }
    }
}
