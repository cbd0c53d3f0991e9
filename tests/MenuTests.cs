/*
 * Tests of the main menu. The colour at pixel (10, 60) tells which choice is selected, and the
 * colour at (640, 20) tells whether the purchase banner shows. The tests also cover the sell
 * screens the unpaid game opens, buying with and without a signed-in gamer, and how signing in and
 * out changes the player name, global scores and the score file. Tests that pass Guide.Purchase
 * run it before the game starts; the others start the game unpaid.
 */
using FlappyAvatar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static FlappyAvatar.Tests.GameHarness;

namespace FlappyAvatar.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Outline colours that mark the selected choice: Start, Scores and Multiplayer.
        /// </summary>
        static readonly Color StartOutline = new Color(0, 200, 0), ScoresOutline = new Color(255, 140, 0), MultiplayerOutline = new Color(200, 0, 200);

        [Fact]
        public void PadMovesTheOutlineAndOpensSettingsAndGoesBack()
        {
            Play(g =>
            {
                g.ToMainMenu();
                // Start is selected when the menu opens. Right moves to Scores, down from there to
                // Multiplayer, and up goes back to Start.
                AssertColor(StartOutline, g.Pixel(10, 60));
                g.Press(Buttons.DPadRight);
                AssertColor(ScoresOutline, g.Pixel(10, 60));
                g.Press(Buttons.DPadDown);
                AssertColor(MultiplayerOutline, g.Pixel(10, 60));
                g.Press(Buttons.DPadUp);
                AssertColor(StartOutline, g.Pixel(10, 60));
                // Each stick push is released back to the centre before the next one, so that
                // every push counts as a separate move.
                g.Stick(1, 0);
                g.Stick(0, 0);
                AssertColor(ScoresOutline, g.Pixel(10, 60));
                g.Stick(-1, 0);
                g.Stick(0, 0);
                AssertColor(StartOutline, g.Pixel(10, 60));
                // Pushing down from Start selects Multiplayer, just as DPadDown did from Scores.
                g.Stick(0, -1);
                g.Stick(0, 0);
                AssertColor(MultiplayerOutline, g.Pixel(10, 60));

                g.Press(Buttons.Y);
                Assert.Equal(FlappyAvatarGame.gameState.settingsMenu, g.State);
                AssertColor(OverBackground(110, 110, 110), g.Pixel(640, 200));
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);
                // Back leaves the main menu for the screen that picks the controlling player,
                // which shows its teal placeholder at the centre.
                g.Press(Buttons.Back);
                Assert.Equal(FlappyAvatarGame.gameState.controllingPlayerMenu, g.State);
                AssertColor(OverBackground(0, 128, 128), g.Pixel(640, 360));
            });
        }

        [Fact]
        public void UnpaidMenuShowsPurchaseAndSellsEveryPaidChoice()
        {
            Play(g =>
            {
                g.ToMainMenu();
                // A game started without Guide.Purchase shows the purchase banner in this colour.
                AssertColor(new Color(255, 200, 0), g.Pixel(640, 20));
                g.Press(Buttons.X);
                Assert.Equal(FlappyAvatarGame.gameState.sellScreen, g.State);
                AssertColor(OverBackground(128, 0, 0), g.Pixel(640, 360));
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);
                g.Press(Buttons.DPadRight);
                // Scores is a paid choice, so A on it opens the sell screen. Multiplayer, reached
                // with down, opens a sell screen of its own.
                g.Press(Buttons.A);
                Assert.Equal(FlappyAvatarGame.gameState.sellScreen, g.State);
                g.Press(Buttons.B);
                g.Press(Buttons.DPadDown);
                g.Press(Buttons.A);
                Assert.Equal(FlappyAvatarGame.gameState.multiplayerSellScreen, g.State);
                AssertColor(OverBackground(160, 0, 160), g.Pixel(640, 360));
                g.Press(Buttons.B);
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);
            });
        }

        [Fact]
        public void PaidMenuHasNoPurchaseOverlay()
        {
            Play(g =>
            {
                g.ToMainMenu();
                // With the game paid for, the top of the screen shows a blue placeholder instead
                // of the banner, and X leaves the state unchanged.
                AssertColor(OverBackground(30, 60, 200), g.Pixel(640, 20));
                g.Press(Buttons.X);
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);
            }, beforeStart: Guide.Purchase);
        }

        [Fact]
        public void BuyingIsRefusedWithoutTheRightAndNeverMakesTheGamePaid()
        {
            Play(g =>
            {
                g.ToMainMenu();
                // With no one signed in, X and X fail to buy. The game prints "Cannot purchase!",
                // plays the UIerror1 cue found among the sound cues, and stays on the menu.
                g.Press(Buttons.X);
                g.Press(Buttons.X);
                Assert.Contains("Cannot purchase!", g.Printed);
                Cue[] cues = GameDriver.Field<Cue[]>(FlappyAvatarGame.Sounds, "SoundCue");
                Assert.Contains(cues, c => c != null && c.Name == "UIerror1");
                Assert.Equal(FlappyAvatarGame.gameState.mainMenu, g.State);

                SignedInGamer.SignIn(PlayerIndex.One, "Buyer", true, true);
                g.Press(Buttons.X);
                g.Press(Buttons.X);
                // Once signed in, buying reaches the Marketplace, but the game stays in trial mode
                // and the banner still shows.
                Assert.Contains("Marketplace", g.Printed);
                Assert.True(Guide.IsTrialMode);
                AssertColor(new Color(255, 200, 0), g.Pixel(640, 20));
            });
        }

        [Fact]
        public void SignInAndOutChangeNameAndGlobalScoreRight()
        {
            Play(g =>
            {
                g.ToMainMenu();
                // Player one's default name is Player1 until a gamer signs in.
                Assert.Equal("Player1", FlappyAvatarGame.playerName[0]);
                SignedInGamer.SignIn(PlayerIndex.One, "Flapper", true, true);
                Assert.Equal("Flapper", FlappyAvatarGame.playerName[0]);
                Assert.True(FlappyAvatarGame.canViewGlobalScores);
                // Signing in asks for the local scores to be reloaded, and they are read from a
                // file named after the gamer.
                Assert.True(FlappyAvatarGame.LocalScoreLoadRequested, "scores reload");
                g.Until(() => !FlappyAvatarGame.LocalScoreLoadRequested, "the scores to reload");
                Assert.Equal("Score_Flapper.save", FlappyAvatarGame.LocalScoreFilename);

                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.getreadyMenu, "the get-ready screen");
                // The avatar renderer is Ready once the get-ready screen is reached.
                Assert.Equal(AvatarRendererState.Ready, g.Players[0].avatarRenderer.State);

                // Signing out restores the default name and turns global scores off, while the
                // renderer stays Ready.
                SignedInGamer.SignOut(PlayerIndex.One);
                Assert.Equal("Player1", FlappyAvatarGame.playerName[0]);
                Assert.False(FlappyAvatarGame.canViewGlobalScores);
                Assert.Equal(AvatarRendererState.Ready, g.Players[0].avatarRenderer.State);
            });
        }
    }
}
