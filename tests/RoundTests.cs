/*
 * Plays whole rounds through the shared harness and checks the outcome in player and pipe fields,
 * the game state and sampled screen pixels. Each test gives Play a script that reaches a state by
 * button presses and frame steps, then asserts. Tests that check paid-only screens pass
 * Guide.Purchase as beforeStart. Tests without it expect trial behaviour such as the demo limit
 * and the sell screen. Screen reads index a flat array as y * 1280 + x, so they rely on a back
 * buffer 1280 pixels wide.
 */
using System;
using System.IO;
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
        /// <summary>
        /// Keeps the way from start-up into a one-player round in one place, so every test that
        /// needs a plain round begins the same way.
        /// </summary>
        static void StartRound(GameDriver g)
        {
            g.ToMainMenu();
            g.StartRound();
        }

        [Fact]
        public void NoFlapFallsToTheFloorAndEndsWithNothing()
        {
            Play(g =>
            {
                StartRound(g);
                // The start height is read before any frame runs, so a lower value after 20 idle
                // frames can only come from the fall.
                float start = g.Players[0].height;
                g.Frames(20);
                Assert.True(g.Players[0].height < start, "gravity pulls the avatar down");
                // The test waits on the state rather than a fixed frame count, because the fall
                // time depends on the start height.
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                Assert.Equal(0, g.Players[0].score);
                // Two more frames let the game-over screen be drawn before the buffer is captured.
                g.Frames(2);
                Color[] screen = g.Screen();
                AssertColor(new Color(0, 0, 73), screen[20 * 1280 + 20]); //the game-over screen
                // unpaid: "Trial Mode" in red where the best would be
                Assert.Contains(screen, c => c.R > 150 && c.G < 60 && c.B < 100);
            });
        }

        [Fact]
        public void FlappingThroughGapsScoresEachPairThenAPipeCrashes()
        {
            Play(g =>
            {
                StartRound(g);
                // The score goes up by one for each pipe pair passed, so reaching 1 and then 3
                // checks both a first pass and a run of two more.
                g.FlyTo(1);
                Assert.Equal(1, g.Players[0].score);
                g.FlyTo(3);
                Assert.Equal(3, g.Players[0].score);
                // stop flapping: the avatar falls onto the next bottom pipe
                g.Until(() => g.Players[0].crashed, "the crash");
                // The test treats a crash point with Y above zero as a hit on a pipe rather than
                // on the floor.
                Assert.True(g.Players[0].crashLocation.Y > 0, "crashed on a pipe, not on the floor");
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                // The crash takes nothing away: the score stays at the three pairs already passed.
                Assert.Equal(3, g.Players[0].score);
            });
        }

        [Fact]
        public void GameOverMedalFollowsTheScore()
        {
            Play(g =>
            {
                StartRound(g);
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                // Each entry pairs a score with the medal colour expected at (290, 420). The
                // entries probe the edges 9/10 and 49/50, and gold at 100.
                var medals = new[] { (9, new Color(128, 128, 128)), (10, new Color(205, 127, 50)), (49, new Color(205, 127, 50)),
                    (50, new Color(192, 192, 192)), (100, new Color(255, 215, 0)) };
                foreach (var (score, medal) in medals)
                {
                    // The score is written straight into the player while the game-over screen is
                    // up, and the medal is expected to follow that field without a new round.
                    g.Players[0].score = score;
                    g.Frames(2); //the new best is saved first, behind the loading screen
                    AssertColor(medal, g.Pixel(290, 420));
                }
                // The loop left the score at 100, raised during game over, and this is expected to
                // count as a new best with the yellow marker at (900, 360).
                Assert.True(g.Players[0].newBest);
                AssertColor(new Color(255, 255, 0), g.Pixel(900, 360)); //new best
            }, beforeStart: Guide.Purchase);
        }

        [Fact]
        public void GameOverAPlaysAgainAndUnpaidBOpensTheSellScreen()
        {
            Play(g =>
            {
                StartRound(g);
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                // A on game over leads straight to the get-ready screen, not the main menu, and
                // the avatar is reset to height 5.
                g.Press(Buttons.A);
                Assert.Equal(FlappyAvatarGame.gameState.getreadyMenu, g.State);
                Assert.Equal(5, g.Players[0].height);
                // A second A starts the next round, which ends with no flaps. Without the
                // purchase, B then opens the sell screen.
                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.sellScreen, g.State);
            });
        }

        [Fact]
        public void StartPausesAndResumesBackLeavesForTheMenu()
        {
            Play(g =>
            {
                StartRound(g);
                g.Press(Buttons.Start);
                Assert.Equal(FlappyAvatarGame.gameState.pauseGame, g.State);
                // The pipe X and the avatar height are recorded to prove that 30 paused frames
                // change neither of them.
                float x = g.Pipes[0].position.X, height = g.Players[0].height;
                g.Frames(30);
                Assert.Equal(x, g.Pipes[0].position.X);
                Assert.Equal(height, g.Players[0].height);
                // While paused, the centre pixel shows the grey pause overlay.
                AssertColor(new Color(50, 50, 50), g.Pixel(640, 360));
                g.Press(Buttons.Start);
                Assert.Equal(FlappyAvatarGame.gameState.ingame, g.State);
                g.Frames(5);
                // After resuming, five frames are enough for the pipes to move left again.
                Assert.True(g.Pipes[0].position.X < x, "the pipes move again");

                // The round is paused again to reach settings. Y opens settings from the pause
                // screen, B returns to pause rather than the main menu, and Back then leaves the
                // round for the main menu.
                g.Press(Buttons.Start);
                g.Press(Buttons.Y);
                Assert.Equal(FlappyAvatarGame.gameState.settingsMenu, g.State);
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.pauseGame, g.State);
                g.Press(Buttons.Back);
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);
            });
        }

        [Fact]
        public void UnpaidRoundStopsOnTheDemoLimitAtTwentyPoints()
        {
            Play(g =>
            {
                StartRound(g);
                // Starting at 19 means a single pair passed reaches the trial cap of 20.
                g.Players[0].score = 19;
                // FlyTo runs only while the state is ingame. Once the round stops, the check ends
                // the wait instead of flying on into the demo-limit screen.
                g.Until(() =>
                {
                    if (g.State == FlappyAvatarGame.gameState.ingame)
                        g.FlyTo(20);
                    return g.State != FlappyAvatarGame.gameState.ingame;
                }, "the round to stop");
                Assert.Equal(FlappyAvatarGame.gameState.demoLimitMenu, g.State);
                Assert.Equal(20, g.Players[0].score);
                AssertColor(OverBackground(220, 20, 60), g.Pixel(640, 360));
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);
            });
        }

        [Fact]
        public void TwoPadsJoinFlapTheirOwnAvatarsAndBothScore()
        {
            Play(g =>
            {
                g.ToMainMenu();
                // DPadDown then A picks the second main-menu entry, which leads to the multiplayer
                // screen.
                g.Press(Buttons.DPadDown);
                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.multiplayerMenu, "the multiplayer screen");
                // Each pad's A joins only its own slot: after pad zero, slot one is still
                // inactive.
                g.Press(Buttons.A, 0);
                Assert.True(g.Players[0].active);
                Assert.False(g.Players[1].active);
                g.Press(Buttons.A, 1);
                Assert.True(g.Players[1].active);
                // The second pad to join is mapped to PlayerIndex.Two for slot one.
                Assert.Equal(PlayerIndex.Two, FlappyAvatarGame.controllingPlayer[1]);
                g.Press(Buttons.Start);
                g.Until(() => g.State == FlappyAvatarGame.gameState.getreadyMenu, "the get-ready screen");
                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.ingame, "the round");

                // Only pad two flaps, so only avatar two rises above the other.
                g.Press(Buttons.A, 1);
                Assert.True(g.Players[1].height > g.Players[0].height, "pad two flapped avatar two only");
                // Both avatars are expected to pass the first pair and score one each.
                g.FlyTo(1, 0, 1);
                Assert.Equal(1, g.Players[0].score);
                Assert.Equal(1, g.Players[1].score);
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over");
                g.Frames(2); //the scores are saved first, behind the loading screen
                // The expected corner colour is (75, 0, 130) scaled by 170/255. In integer maths,
                // 75 * 170 / 255 = 50 and 130 * 170 / 255 = 86.
                AssertColor(new Color(75 * 170 / 255, 0, 130 * 170 / 255), g.Pixel(20, 20));
                // Both save flags must clear before the files are read, or the files may not be
                // written yet.
                g.Until(() => !FlappyAvatarGame.LocalScoreSaveRequested && !FlappyAvatarGame.ScoreSaveRequested, "the scores to be saved");
                Assert.True(File.Exists(Path.Combine(StorageFolder, "FlappyAvatar Local Scores", "Score_Player1.save")));
                // Player two's file holds the score 1 as an XML points element.
                Assert.Contains("<points>1</points>", File.ReadAllText(Path.Combine(StorageFolder, "FlappyAvatar Local Scores", "Score_Player2.save")));
            }, pads: 2, beforeStart: Guide.Purchase);
        }

        [Fact]
        public void FlapPlaysTheFlapAnimationThenFliesAgain()
        {
            Play(g =>
            {
                StartRound(g);
                // A round opens in the Fly animation. The animations array is indexed by the
                // AnimationType value, and the Crash slot holds the custom player type.
                Assert.Equal(AnimationType.Fly, g.Players[0].currentType);
                Assert.IsType<CustomAvatarAnimation.CustomAvatarAnimationPlayer>(g.Players[0].animations[(int)AnimationType.Crash]);
                // A flap switches to Flap at once. After five frames, its position has moved past
                // zero.
                g.Press(Buttons.A);
                Assert.Equal(AnimationType.Flap, g.Players[0].currentType);
                g.Frames(5);
                Assert.True(g.Players[0].animations[(int)AnimationType.Flap].CurrentPosition > TimeSpan.Zero);
                // Within 60 frames the flap ends and Fly returns, restarted from zero.
                g.Until(() => g.Players[0].currentType == AnimationType.Fly, "flying again", 60);
                Assert.Equal(TimeSpan.Zero, g.Players[0].animations[(int)AnimationType.Fly].CurrentPosition);
            });
        }

        [Fact]
        public void FromTwentyPointsTheNewPipesMove()
        {
            Play(g =>
            {
                StartRound(g);
                // The score is set to 20 so that the pairs brought in after this point are the
                // ones expected to move.
                g.Players[0].score = 20;
                g.FlyTo(23); //the first pair leaves the screen before the third is reached, and a new pair comes in
                // A pair is two pipes, so at least two moving entries show that one new pair
                // moves.
                Assert.True(g.Pipes.FindAll(p => p.moving).Count >= 2, "a new pair moves");
            }, beforeStart: Guide.Purchase);
        }
    }
}
