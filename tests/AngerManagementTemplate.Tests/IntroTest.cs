/*
 * Checks the intro's Start press and the slide to the menu by reading TransitionX as it moves.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace AngerManagementTemplate.Tests
{
    public class IntroTest
    {
        [Fact]
        public void StartMakesThePadPlayerOneAndSlidesToTheMenu()
        {
            GameRun.Play(Script);
        }

        static IEnumerable<object> Script(GameRun run)
        {
            yield return () => run.Get<bool>("EverythingLoaded");
            // Set to Four first, so reading One after the press shows that Start made the virtual
            // pad player one.
            run.Set("firstPlayerIndex", PlayerIndex.Four);
            run.Pad("START 1");
            yield return () => run.Get<bool>("TransitionActive");
            run.Pad("START 0");
            Assert.Equal(PlayerIndex.One, run.Get<PlayerIndex>("firstPlayerIndex"));
            // The state turns from Intro to Menu between -270 and -250, in mid-slide; the slide
            // ends only once past 1280.
            yield return () => run.Get<float>("TransitionX") >= -270;
            Assert.Equal("Intro", run.State);
            yield return () => run.Get<float>("TransitionX") >= -250;
            Assert.Equal("Menu", run.State);
            Assert.True(run.Get<bool>("TransitionActive"));
            yield return () => !run.Get<bool>("TransitionActive");
            Assert.True(run.Get<float>("TransitionX") > 1280);
        }
    }
}
