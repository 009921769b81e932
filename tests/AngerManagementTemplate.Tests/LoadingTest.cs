/*
 * Checks that a game run is in the Intro state at first, then yields a condition on its
 * EverythingLoaded flag.
 */
using System.Collections.Generic;
using Xunit;

namespace AngerManagementTemplate.Tests
{
    public class LoadingTest
    {
        [Fact]
        public void WorkerThreadLoadsEveryAssetWhileTheIntroDraws()
        {
            GameRun.Play(Script);
        }

        static IEnumerable<object> Script(GameRun run)
        {
            Assert.Equal("Intro", run.State);
            yield return () => run.Get<bool>("EverythingLoaded");
        }
    }
}
