/*
 * Tests of the high-score screen. Each one plays the real game in a child process through
 * GameHarness.Play and checks three things: the game's state, the table that
 * HighscoreComponent.Global holds, and pixels of the drawn frame. Rounds are ended by scoring them
 * directly rather than by flying. Two Play calls in one test share a storage folder, so the second
 * call sees what the first one saved.
 */
using System.IO;
using FlappyAvatar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static FlappyAvatar.Tests.GameHarness;

namespace FlappyAvatar.Tests
{
    public class HighscoreTests
    {
        /// <summary>
        /// The colour of the panel that stands where the global list would be when it can't be
        /// viewed.
        /// </summary>
        static readonly Color CantView = new Color(200, 30, 30);

        /// <summary>Plays a round that ends with the given score, as if flown to it, and goes on to the game-over screen.</summary>
        static void RoundScoring(GameDriver g, int score)
        {
            // Starts from the main menu for the first round, or from the game-over screen when
            // rounds follow one another.
            g.Until(() => g.State == FlappyAvatarGame.gameState.mainMenu || g.State == FlappyAvatarGame.gameState.gameoverMenu, "a screen to start from");
            g.StartRound();
            // The score is written straight into the player once the round is running. No flaps
            // are sent, so the round is left to reach game over on its own.
            g.Players[0].score = score;
            g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
            // Waits for the save to finish and for the table to reload, so that Lines() reads the
            // new score.
            g.Until(() => FlappyAvatarGame.ScoreSaved && !FlappyAvatarGame.ScoreLoadRequested, "the score to be saved");
        }

        static string[] Lines()
        {
            // The table is read into a buffer of 100 entries, and only the first count are kept.
            // Each becomes "gamer score", for example "*Not_Signed_In* 12".
            Highscore[] scores = new Highscore[100];
            int count = HighscoreComponent.Global.GetHighscores(scores);
            return System.Array.ConvertAll(scores[..count], h => h.Gamer + " " + h.Score);
        }

        static bool TextIn(Color[] screen, int top, int bottom)
        {
            // Scans rows top to bottom-1, across columns 232 to 799 of the 1280-wide back buffer.
            // A pixel with both red and green above 200 counts as text.
            for (int y = top; y < bottom; y++)
                for (int x = 232; x < 800; x++)
                    if (screen[y * 1280 + x].R > 200 && screen[y * 1280 + x].G > 200) //white or yellow letters
                        return true;
            return false;
        }

        [Fact]
        public void RoundsAreListedHighestFirstWithMedalAndViewsFollowLive()
        {
            Play(g =>
            {
                g.ToMainMenu();
                RoundScoring(g, 3);
                RoundScoring(g, 12);
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.highscoreMenu, g.State);
                // The 12 comes before the 3, so the table is ordered highest first whatever order
                // the rounds were played in.
                Assert.Equal(new[] { "*Not_Signed_In* 12", "*Not_Signed_In* 3" }, Lines());
                // global scores need LIVE: the panel shows and no list
                AssertColor(CantView, g.Pixel(640, 424));
                // A switches the view and reloads the table. Without a LIVE gamer the local list
                // shows, so the panel's place shows the background colour.
                g.Press(Buttons.A);
                g.Until(() => !FlappyAvatarGame.ScoreLoadRequested, "the table to reload");
                Color[] screen = g.Screen();
                AssertColor(new Color(112, 197, 206), screen[424 * 1280 + 640]);
                Assert.True(TextIn(screen, 358, 380), "the local list shows the first line");
                AssertColor(new Color(205, 127, 50), screen[365 * 1280 + 212]); // bronze medal of 12
                // Nothing drawn below row 420 means only the two scored rounds are listed.
                Assert.False(TextIn(screen, 420, 720), "two lines only");

                SignedInGamer.SignIn(PlayerIndex.One, "Flapper", true, true);
                g.Press(Buttons.A);
                g.Until(() => !FlappyAvatarGame.ScoreLoadRequested, "the table to reload");
                screen = g.Screen();
                Assert.True(TextIn(screen, 358, 380), "the global list shows for a LIVE gamer");

                // The Text[] is kept so that the reload after X can be checked to build a new
                // array rather than reuse this one.
                Text[] lines = GameDriver.Field<Text[]>(g.TheGame, "data_");
                g.Press(Buttons.X);
                g.Until(() => !FlappyAvatarGame.ScoreLoadRequested, "the table to reload");
                Assert.NotSame(lines, GameDriver.Field<Text[]>(g.TheGame, "data_")); //rebuilt
                g.Hold(Buttons.DPadDown, true);
                g.Frames(30);
                g.Hold(Buttons.DPadDown, false);
                Assert.True(FlappyAvatarGame.offsetY > 0, "scrolled down");
                g.Stick(0, 1);
                g.Frames(30);
                g.Stick(0, 0);
                // Holding the stick up for as many frames as DPadDown was held brings offsetY back
                // to exactly 0.
                Assert.Equal(0, FlappyAvatarGame.offsetY);
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);
            }, beforeStart: Guide.Purchase);
        }

        [Fact]
        public void ResetClearsTheTableForGoodOnlyWhenConfirmed()
        {
            // First start: resetting is only confirmed by A. B and Back both return to the table
            // with its one line kept.
            Play(g =>
            {
                g.ToMainMenu();
                RoundScoring(g, 4);
                g.Press(Buttons.B);
                g.Press(Buttons.Y);
                Assert.Equal(FlappyAvatarGame.gameState.confirmScoreReset, g.State);
                // The confirm screen's dark red placeholder shows over the background at the
                // centre.
                AssertColor(OverBackground(90, 0, 0), g.Pixel(640, 360));
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.highscoreMenu, g.State);
                g.Press(Buttons.Y);
                g.Press(Buttons.Back);
                Assert.Equal(FlappyAvatarGame.gameState.highscoreMenu, g.State);
                Assert.Single(Lines());
                g.Press(Buttons.Y);
                g.Press(Buttons.A);
                // Waits until the emptied table has been saved and read back.
                g.Until(() => !FlappyAvatarGame.ScoreSaveRequested && !FlappyAvatarGame.ScoreLoadRequested, "the table to be saved");
                Assert.Equal(FlappyAvatarGame.gameState.highscoreMenu, g.State);
                Assert.Empty(Lines());
            }, beforeStart: Guide.Purchase);
            // Second start on the same storage folder, which stands for a restart. An empty table
            // here shows the reset was saved rather than only cleared in memory.
            Play(g =>
            {
                g.ToMainMenu();
                g.Press(Buttons.DPadRight);
                g.Press(Buttons.A);
                // HasReadFile makes sure the table came from the saved file before it is checked.
                g.Until(() => g.State == FlappyAvatarGame.gameState.highscoreMenu && HighscoreComponent.Global.HasReadFile, "the table");
                Assert.Empty(Lines());
            }, beforeStart: Guide.Purchase);
        }
    }
}
