using GamePlayer;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    // Plays the way the player does: a button clicked, then the frame it leads to.
    static class Play
    {
        public static void Click(string name, int index = 0)
        {
            Assert.True(Engine.Click(name, index), "could not click " + name);
            Engine.Frame();
        }

        public static void NoErrors()
        {
            Assert.Empty(Engine.Errors);
        }
    }
}
