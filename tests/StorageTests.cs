/*
 * Checks that settings and best scores last between runs. A test that needs this calls Play twice:
 * the second call starts fresh and reads what the first wrote under StorageFolder. Slider
 * positions are found by pixel colour, and score digits are told apart by counting yellow pixels.
 */
using System.IO;
using FlappyAvatar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static FlappyAvatar.Tests.GameHarness;

namespace FlappyAvatar.Tests
{
    public class StorageTests
    {
        static readonly Color Slider = new Color(255, 255, 255);

        /// <summary>
        /// Maps a volume of 0 to 10 onto the track from x 448 to 832. For example, 5 gives 448 +
        /// 0.5 * 384 = 640, and 7 gives 716.8, which is cut to 716.
        /// </summary>
        static int SliderX(int volume)
        {
            return (int)MathHelper.Lerp(448, 448 + 64 * 6, volume / 10f);
        }

        /// <summary>
        /// Counts pixels with red above 200 and blue under 60 in an 80 by 80 box centred on
        /// centerX, rows 400 to 479. Columns showing different digits give different counts.
        /// </summary>
        static int YellowIn(Color[] screen, int centerX)
        {
            int count = 0;
            for (int y = 400; y < 480; y++)
                for (int x = centerX - 40; x < centerX + 40; x++)
                    if (screen[y * 1280 + x].R > 200 && screen[y * 1280 + x].B < 60)
                        count++;
            return count;
        }

        [Fact]
        public void SettingsChangeWithinBoundsAreSavedAndLoadAtTheNextStart()
        {
            Play(g =>
            {
                g.ToMainMenu();
                Assert.Equal(5, FlappyAvatarGame.MusicVolume);
                g.Press(Buttons.Y);
                AssertColor(Slider, g.Pixel(SliderX(5), 384));
                g.Press(Buttons.DPadRight);
                Assert.Equal(6, FlappyAvatarGame.MusicVolume);
                Assert.Equal(0.6f, MediaPlayer.Volume, 3);
                AssertColor(Slider, g.Pixel(SliderX(6), 384));
                // Four presses take the volume from 6 to 10, so the fifth must leave it at 10,
                // which checks the upper bound.
                for (int i = 0; i < 5; i++)
                    g.Press(Buttons.DPadRight);
                Assert.Equal(10, FlappyAvatarGame.MusicVolume);
                // DPadDown moves to the sound row, drawn 128 pixels lower. Three lefts take it
                // from 10 to 7.
                g.Press(Buttons.DPadDown);
                AssertColor(Slider, g.Pixel(SliderX(10), 384 + 128));
                g.Press(Buttons.DPadLeft);
                g.Press(Buttons.DPadLeft);
                g.Press(Buttons.DPadLeft);
                Assert.Equal(7, FlappyAvatarGame.SoundVolume);
                AssertColor(Slider, g.Pixel(SliderX(7), 384 + 128));
                g.Press(Buttons.B);
                // B leaves settings and starts a save. Both flags must clear before the file is
                // checked.
                g.Until(() => !FlappyAvatarGame.SettingsSaveRequested && !FlappyAvatarGame.SettingsLoadRequested, "the settings to be saved");
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);
                Assert.True(File.Exists(Path.Combine(StorageFolder, "FlappyAvatar Settings", "Game.settings")));
            });
            // This second run has to load the file written by the first one.
            Play(g =>
            {
                g.ToMainMenu();
                Assert.Equal(10, FlappyAvatarGame.MusicVolume);
                Assert.Equal(7, FlappyAvatarGame.SoundVolume);
                // A loaded music volume of 10 reaches MediaPlayer as 1.
                Assert.Equal(1f, MediaPlayer.Volume, 3);
                g.Press(Buttons.Y);
                g.Press(Buttons.DPadDown);
                // Nine lefts from 7 would reach -2, so ending at 0 checks the lower bound.
                g.Press(Buttons.DPadLeft);
                for (int i = 0; i < 8; i++)
                    g.Press(Buttons.DPadLeft);
                Assert.Equal(0, FlappyAvatarGame.SoundVolume);
            });
        }

        [Fact]
        public void SettingsFileThatIsNotXmlDoesNotStopTheGame()
        {
            Play(g =>
            {
                g.ToMainMenu();
                g.Press(Buttons.Y);
                Assert.Equal(FlappyAvatarGame.gameState.settingsMenu, g.State);
            }, beforeStart: () =>
            {
                Directory.CreateDirectory(Path.Combine(StorageFolder, "FlappyAvatar Settings"));
                File.WriteAllText(Path.Combine(StorageFolder, "FlappyAvatar Settings", "Game.settings"), "not xml");
            });
        }

        [Fact]
        public void BestScoreIsSavedPerPlayerAndShownAfterARestart()
        {
            Play(g =>
            {
                g.ToMainMenu();
                g.StartRound();
                g.FlyTo(1);
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                // The test waits for the local save to finish and the saved flag to be set before
                // reading the file.
                g.Until(() => !FlappyAvatarGame.LocalScoreSaveRequested && FlappyAvatarGame.ScoreSaved, "the best to be saved");
                Assert.True(g.Players[0].newBest);
                Assert.Contains("<points>1</points>", File.ReadAllText(Path.Combine(StorageFolder, "FlappyAvatar Local Scores", "Score_Player1.save")));
            }, beforeStart: Guide.Purchase);
            Play(g =>
            {
                g.ToMainMenu();
                // The best of 1 from the first run is loaded into the player at this fresh start.
                Assert.Equal(1, g.Players[0].best);
                g.StartRound();
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                g.Frames(2);
                Assert.Equal(1, g.Players[0].best);
                Assert.False(g.Players[0].newBest);
                AssertColor(new Color(0, 0, 73), g.Pixel(900, 360)); //no "new best"
                // the score column shows 0, the best column 1
                Color[] screen = g.Screen();
                // The score column at 654 shows 0 and the best column at 964 shows 1, so their
                // yellow counts differ.
                Assert.NotEqual(YellowIn(screen, 654), YellowIn(screen, 964));
            }, beforeStart: Guide.Purchase);
        }
    }
}
