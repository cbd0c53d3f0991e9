/*
 * Checks the audio. Sound-effect volume and cue slots are read from private fields by reflection
 * through GameDriver.Field. The music is read from MediaPlayer's queue, volume and repeat flag as
 * the screens change. Volumes are steps from 0 to 10 on the settings screen and reach the audio as
 * fractions, so 4 becomes 0.4.
 */
using System;
using FlappyAvatar;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static FlappyAvatar.Tests.GameHarness;

namespace FlappyAvatar.Tests
{
    public class SoundTests
    {
        [Fact]
        public void CuesPlayAtTheSoundVolumeAndEndedOnesFreeTheirSlots()
        {
            Play(g =>
            {
                g.ToMainMenu();
                // Y opens settings and DPadDown moves to the sound row. Six lefts take the sound
                // volume from 10 down to 4.
                g.Press(Buttons.Y);
                g.Press(Buttons.DPadDown);
                for (int i = 0; i < 6; i++)
                    g.Press(Buttons.DPadLeft);
                Assert.Equal(4, FlappyAvatarGame.SoundVolume);
                // Alternating up and down moves the menu 24 times, and each move plays a cue, so
                // some cues end while others are still starting.
                for (int i = 0; i < 24; i++)
                    g.Press(i % 2 == 0 ? Buttons.DPadUp : Buttons.DPadDown);
                object category = GameDriver.Field<object>(FlappyAvatarGame.Sounds, "soundEffectCategory");
                // The category's first volume entry should be 0.4 for a setting of 4, to three
                // decimal places.
                Assert.Equal(0.4f, GameDriver.Field<float[]>(category, "_volume")[0], 3);
                Cue[] cues = GameDriver.Field<Cue[]>(FlappyAvatarGame.Sounds, "SoundCue");
                // Fewer non-null entries than slots shows that finished cues were set back to null
                // instead of filling the array.
                Assert.True(Array.FindAll(cues, c => c != null).Length < cues.Length, "ended cues give their slots back");
                Assert.Contains(cues, c => c != null && c.Name == "ButtonClick");
            });
        }

        [Fact]
        public void SongsFollowTheScreensAndRepeatAtTheMusicVolume()
        {
            Play(g =>
            {
                g.ToMainMenu();
                Assert.Equal("MainMenu", MediaPlayer.Queue.ActiveSong.Name);
                // The default music volume of 5 reaches MediaPlayer as 0.5.
                Assert.Equal(0.5f, MediaPlayer.Volume, 3);
                Assert.True(MediaPlayer.IsRepeating);
                g.Frames(200); //longer than the two-second song
                // The song is still playing after running longer than its own length, which is
                // only possible because repeat is on.
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // From the main menu, A brings the gameplay song. A second A starts the round,
                // which ends with no flaps.
                g.Press(Buttons.A);
                Assert.Equal("Gameplay", MediaPlayer.Queue.ActiveSong.Name);
                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                Assert.Equal("GameOver", MediaPlayer.Queue.ActiveSong.Name);
                // The test waits for the save to finish and no load to be pending before B opens
                // the scoreboard.
                g.Until(() => FlappyAvatarGame.ScoreSaved && !FlappyAvatarGame.ScoreLoadRequested, "the score to be saved");
                g.Press(Buttons.B);
                Assert.Equal("Scoreboard", MediaPlayer.Queue.ActiveSong.Name);
                g.Press(Buttons.B);
                Assert.Equal("MainMenu", MediaPlayer.Queue.ActiveSong.Name);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }, beforeStart: Guide.Purchase);
        }
    }
}
