using FlappyAvatar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static FlappyAvatar.Tests.GameHarness;

namespace FlappyAvatar.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroPlaysThenAReachesMainMenu()
        {
            Play(g =>
            {
                g.Frames(10);
                Assert.True(FlappyAvatarGame.videoPlaying);
                g.Until(() => FlappyAvatarGame.splashDone, "the intro to end");
                Assert.Equal(FlappyAvatarGame.gameState.controllingPlayerMenu, g.State);
                Color seen = g.Pixel(640, 360);
                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.mainMenu, "the main menu");
                Assert.NotEqual(seen, g.Pixel(640, 360));
            });
        }
    }
}
