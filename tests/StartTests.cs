/*
 * Covers start-up: the intro video, the screen that waits for a controller, and the main menu.
 * Each step is checked by state flags, real elapsed time, centre-pixel colours and the music
 * queue.
 */
using System.Diagnostics;
using FlappyAvatar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static FlappyAvatar.Tests.GameHarness;

namespace FlappyAvatar.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroPlaysForItsLengthThenAReachesMainMenu()
        {
            Play(g =>
            {
                // The stopwatch measures real time, so an intro that ends in under 2.5 real
                // seconds fails even if the frame count looks right.
                Stopwatch clock = Stopwatch.StartNew();
                g.Frames(10);
                Assert.True(FlappyAvatarGame.videoPlaying);
                g.Until(() => FlappyAvatarGame.splashDone, "the intro to end");
                Assert.True(clock.Elapsed.TotalSeconds > 2.5, "the three-second intro ended early");
                Assert.Equal(FlappyAvatarGame.gameState.controllingPlayerMenu, g.State);
                AssertColor(OverBackground(0, 128, 128), g.Pixel(640, 360));
                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.mainMenu, "the main menu");
                AssertColor(OverBackground(30, 60, 200), g.Pixel(640, 360));
            });
        }

        [Fact]
        public void AnyPadBecomesPlayerOneWithStorageAndMenuMusic()
        {
            Play(g =>
            {
                g.Until(() => FlappyAvatarGame.splashDone, "the intro to end");
                // A on pad index 1 claims the first slot, so controllingPlayer[0] becomes
                // PlayerIndex.Two.
                g.Press(Buttons.A, 1);
                // Waiting for the settings load as well makes sure storage is ready before the
                // device is checked.
                g.Until(() => g.State == FlappyAvatarGame.gameState.mainMenu && !FlappyAvatarGame.SettingsLoadRequested, "the main menu");
                Assert.Equal(PlayerIndex.Two, FlappyAvatarGame.controllingPlayer[0]);
                Assert.Equal("Player2", FlappyAvatarGame.playerName[1]);
                Assert.True(FlappyAvatarGame.storageDeviceManager.Device.IsConnected);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal("MainMenu", MediaPlayer.Queue.ActiveSong.Name);
                // the main menu answers player one's pad only
                g.Press(Buttons.DPadDown, 0);
                // The pixel at (10, 60) keeps its colour after pad zero's press and changes only
                // when the controlling pad moves the selection.
                AssertColor(new Color(0, 200, 0), g.Pixel(10, 60));
                g.Press(Buttons.DPadDown, 1);
                AssertColor(new Color(200, 0, 200), g.Pixel(10, 60));
            }, pads: 2);
        }
    }
}
