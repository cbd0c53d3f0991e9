using System;
using FlappyAvatar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static FlappyAvatar.Tests.GameHarness;

namespace FlappyAvatar.Tests
{
    public class RoundTests
    {
        static void StartRound(GameDriver g)
        {
            g.ToMainMenu();
            g.Press(Buttons.A);
            g.Until(() => g.State == FlappyAvatarGame.gameState.getreadyMenu, "the get-ready screen");
            g.Press(Buttons.A);
            g.Until(() => g.State == FlappyAvatarGame.gameState.ingame, "the round");
        }

        [Fact]
        public void NoFlapFallsToTheFloorAndEndsWithNothing()
        {
            Play(g =>
            {
                StartRound(g);
                float start = g.Players[0].height;
                g.Frames(20);
                Assert.True(g.Players[0].height < start, "gravity pulls the avatar down");
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                Assert.Equal(0, g.Players[0].score);
                AssertColor(new Color(0, 0, 73), g.Pixel(20, 20)); //the game-over screen
            });
        }

        [Fact]
        public void FlappingThroughGapsScoresEachPairThenAPipeCrashes()
        {
            Play(g =>
            {
                StartRound(g);
                g.FlyTo(1);
                Assert.Equal(1, g.Players[0].score);
                g.FlyTo(3);
                Assert.Equal(3, g.Players[0].score);
                // stop flapping: the avatar falls onto the next bottom pipe
                g.Until(() => g.Players[0].crashed, "the crash");
                Assert.True(g.Players[0].crashLocation.Y > 0, "crashed on a pipe, not on the floor");
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                Assert.Equal(3, g.Players[0].score);
            });
        }
    }
}
