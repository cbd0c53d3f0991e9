/*
 * Runs a side-scrolling avatar game for up to two players on a fixed 1280×720 back buffer. Update
 * first lets the intro video finish. It then works through pending storage requests: settings,
 * each gamer's local best score and the online highscore list. Each request is a static flag, and
 * they share one BeginOpenContainer handle. After that, Update dispatches on currentGameState to
 * one input handler per screen, and Draw switches on the same state to render that screen. During
 * play, ResetEverything seeds pipe pairs, Update scrolls, scores and collides them against player
 * slots 0 and 1, and a new pair is appended whenever the list drops back to six pipes. Avatars
 * load per slot, either from the signed-in gamer or at random, and draw after the sprite batch
 * ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace FlappyAvatar
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    /// 
    public class FlappyAvatarGame : Microsoft.Xna.Framework.Game
    {
        //game
        public static bool videoStarted = false;
        /// <summary>
        /// videoStarted is set on the first Update; videoPlaying stays true until the video player
        /// reports Stopped, and while it does Update returns early and Draw shows only the current
        /// video frame.
        /// </summary>
        public static bool videoPlaying = false;
        public static bool splashDone = false;
        /// <summary>
        /// Effects are played by cue name, such as "Point", "SmashPipe", "Flap", "ButtonClick" or
        /// "ButtonCancel", and every such call in this class is guarded by SoundON.
        /// </summary>
        public static SoundLIB Sounds = new SoundLIB("Content\\Audio\\Sounds.xgs","Content\\Audio\\Wave Bank.xwb", "Content\\Audio\\Sound Bank.xsb"); //Hold the sounds
        /// <summary>
        /// Every music switch in this class follows the same steps: clear MusicReady and
        /// MusicPlaying, then, if MusicON, set MediaPlayer.Volume, load the song named by
        /// currentSong, play it on repeat and set MusicReady. The settings-load path starts the
        /// menu song only while both flags are false.
        /// </summary>
        public static Boolean MusicPlaying = false;
        public static Boolean MusicReady = false;
        public static Boolean MusicON = true;
        /// <summary>
        /// MusicVolume runs from 0 to 10 and is applied as MediaPlayer.Volume = MusicVolume * 0.1f,
        /// so the default 5 gives 0.5; the settings menu clamps both volumes into 0..10 and the
        /// settings file stores both.
        /// </summary>
        public static int MusicVolume = 5;
        public static Boolean SoundON = true;
        public static int SoundVolume = 10;
        public static Song BackgroundMusic;

        /// <summary>
        /// At 20 points a trial run is cut off to the demo limit screen, while a full run switches
        /// the pipe spawner from the Easy sets to the harder sets and makes every new pair move.
        /// </summary>
        private const int MaxDemoPoints = 20;
        /// <summary>
        /// A flap's target height is clamped into MinHeight..MaxHeight; for example height 7.6 plus
        /// boost 0.7 is 8.3, which becomes 8, and height 0.1 plus 0.7 becomes 1.
        /// </summary>
        private const int MaxHeight = 8;
        private const int MinHeight = 1;
        public const float SafeAreaPortion = 0.05f;

        /// <summary>
        /// multiplayer is set by main menu choice 2 and cleared by choice 1; it decides whether
        /// slot 1's score is saved and loaded, and whether game over waits for both players to
        /// crash.
        /// </summary>
        public bool multiplayer;
        public bool setupScoreboard;
        public static FlappyAvatarGame Global;
        public static StorageDeviceManager storageDeviceManager;
        public HighScoreData _highScoreData;
        /// <summary>
        /// Only one container request is in flight at a time: every storage path calls
        /// BeginOpenContainer only when this is null and sets it back to null after
        /// EndOpenContainer, and the Update exception handler also clears it.
        /// </summary>
        public IAsyncResult asyncResult;
        public object stateobj;
        public static Rectangle safeBounds;
        public bool isWindows;
        public string HighScoresFilename = "highscores.lst";
        /// <summary>
        /// gotStorageForScores latches true the first frame of a full game in which storage is
        /// open, no settings or local score request is pending, a device is present and the Guide
        /// is hidden.
        /// </summary>
        private bool gotStorageForScores;
        /// <summary>
        /// Copied from Guide.IsTrialMode at construction and cleared once a storage device is found
        /// in a full game; the game over screen accepts input without a saved score while it is
        /// true.
        /// </summary>
        private bool isTrial = Guide.IsTrialMode;

        //player details
        public static PlayerIndex[] controllingPlayer = { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four }; // Specifies which player controls the menu.
        public static bool splashShown = false; //if the splash screen is shown or not.
        public static bool gamersSignedIn = false; //if the gamers are signed in
        /// <summary>
        /// playerName is indexed by pad number, not by slot: slot 0's name lives at
        /// playerName[(int)controllingPlayer[0]], so if pad three controls the menu the name is
        /// stored at index 2.
        /// </summary>
        public static string[] playerName = { "Player1", "Player2", "Player3" , "Player4" }; //Player names
        public static Texture2D[] playerPic = new Texture2D[4]; //Ours players' picture
        /// <summary>
        /// Filled with exactly two Player objects in LoadContent, and every method indexes slots 0
        /// and 1 directly, so no Update or Draw path can run before LoadContent has added them.
        /// </summary>
        static List<Player> players = new List<Player>(); //Players themselves

        //gameStates
        public enum gameState //All gamestates that the game can be in.
        {
            /// <summary>
            /// Update and Draw each switch on these values; a state with no case there, such as
            /// splashScreen, runs only the storage work and the base calls.
            /// </summary>
            splashScreen,
            controllingPlayerMenu,
            mainMenu,
            highscoreMenu,
            gameoverMenu,
            getreadyMenu,
            ingame,
            sellScreen,
            pauseGame,
            settingsMenu,
            demoLimitMenu,
            multiplayerMenu,
            multiplayerSellScreen,
            confirmScoreReset,
        }

        /// <summary>
        /// The game starts on the pad-selection screen once the intro ends.
        /// </summary>
        public static gameState currentGameState = gameState.controllingPlayerMenu;
        /// <summary>
        /// Records the screen the settings menu was opened from; the settings B handler returns to
        /// mainMenu or pauseGame based on it.
        /// </summary>
        public static gameState previousGameState = gameState.controllingPlayerMenu;


        /// <summary>
        /// Medal tiers on the game over screen: below 10 no medal, 10 to 49 bronze, 50 to 99 silver
        /// and 100 or more gold, so a score of 57 shows silver. From Bronze_Score, new pipe pairs
        /// may also start moving.
        /// </summary>
        private const int Bronze_Score = 10;
        private const int Silver_Score = 50;
        private const int Gold_Score = 100;

        /// <summary>
        /// Holds the content path of the last song requested, such as "Music\\Gameplay", which is
        /// passed to Content.Load&lt;Song&gt;.
        /// </summary>
        public static string currentSong = "";

        //settings
        public static string SettingsFilename = "Game.settings";
        /// <summary>
        /// Request flags are serviced by Update once storage allows and are cleared when the work
        /// finishes. Draw overlays the loading screen while any of them is set and storage is open.
        /// The load flag starts true so settings are read as soon as a device is chosen.
        /// </summary>
        public static bool SettingsSaveRequested = false;
        public static bool SettingsLoadRequested = true;
        /// <summary>
        /// Chooses which slider the settings menu edits: true means music, false means sound. Any
        /// vertical edge toggles it.
        /// </summary>
        bool musicVolumeSelected = true;

        //storage
        public static string LocalScoreFilename = string.Format("Score_{0}.save",playerName[(int)controllingPlayer[0]]);
        /// <summary>
        /// LocalScoreFilename, declared just above, is rebuilt from the gamer's current name before
        /// every local save or load; for example, pad one with nobody signed in gives
        /// "Score_Player1.save", so each gamer has a separate file.
        /// </summary>
        public static bool LocalScoreSaveRequested = false;
        public static bool LocalScoreLoadRequested = true;
        /// <summary>
        /// Set when the first pad is picked and the storage device manager is created; nothing in
        /// Update touches storage until it is true.
        /// </summary>
        public static Boolean storageOpen = false;
        /// <summary>
        /// Refreshed on sign-in, sign-out and on entering the highscore screen; it is true only
        /// when slot 0's pad has a gamer signed in to Live.
        /// </summary>
        public static bool canViewGlobalScores = false;

        //scoreboard
        public static float textscale = 1.66640625f; //We chose this so that when we have a item with the size of (64) it occupies an entire square.
        public static List<string> currentHighscoreStrings = new List<string>(); //Current Highscore Strings
        public static bool contentLoaded = false; //if the game has loaded the content. for the scrolling text bars.
        /// <summary>
        /// Scroll offset of the highscore screen; Rebuild resets it to 0 and
        /// UpdateHighscoreMenuInput keeps it between 0 and (scoreCount - 1) *
        /// ScoreFont.LineSpacing.
        /// </summary>
        public static float offsetY = 0; //The scrolling of the text-bars
        public static int scoreCount = 0; //Amount of highscores in our table
        /// <summary>
        /// Three parallel arrays, where index i across PlayerName, Score and Level describes one
        /// entry.
        /// </summary>
        public struct HighScoreData
        {
            public string[] PlayerName;
            public int[] Score;
            public int[] Level;

            public int Count;

            /// <summary>
            /// Allocates all three arrays with the same length and records that length in Count.
            /// </summary>
            public HighScoreData(int count)
            {
                this.PlayerName = new string[count];
                this.Score = new int[count];
                this.Level = new int[count];

                this.Count = count;
            }
        }
        /// <summary>
        /// ScoreSaved is cleared when a run ends and set once the highscore component has finished
        /// writing; the game over screen waits for it before accepting A or B.
        /// </summary>
        public static bool ScoreSaved = false;
        /// <summary>
        /// ScoreSaveRequested is raised by the game over screen and by a score reset; after saving,
        /// Update raises ScoreLoadRequested so the list is rebuilt from the new data.
        /// </summary>
        public static bool ScoreSaveRequested = false;
        public static bool ScoreLoadRequested = true;

        /// <summary>
        /// Pixels per second for the highscore list, applied as speed * elapsed; at 60 frames a
        /// second that is about 7.8 pixels per frame.
        /// </summary>
        float menuScrollSpeed = 470f; //Speed of the scroling



        //Structures
        public struct LocalScoreData
        {
            /// <summary>
            /// Written to and read from the per-gamer score file with XmlSerializer, which stores
            /// these public fields.
            /// </summary>
            public int points;
            public string playerName;
        }
        /// <summary>
        /// Settings are serialized with XmlSerializer; a missing or unreadable file yields
        /// SoundVolume 10 and MusicVolume 5.
        /// </summary>
        public struct SettingsData
        {
            public int SoundVolume;
            public int MusicVolume;
        }

        //Rendering.
        private Video myVideoFile;
        /// <summary>
        /// Plays the Logo720 video loaded in LoadContent; Update polls its State to know when the
        /// intro has ended.
        /// </summary>
        private VideoPlayer videoPlayer;

        //Video
        GraphicsDeviceManager graphics;

        /// <summary>
        /// Menu screens, overlays and outlines are full-screen images drawn at (0, 0). The medals,
        /// pipes, crash sprite and slider are placed at explicit coordinates in Draw.
        /// </summary>
        Texture2D scoreReset_texture;
        Texture2D crash_texture;
        Texture2D loading_texture;
        Texture2D safeBounds_texture;
        Texture2D sliderTool_texture;
        Texture2D pauseMenu_texture;
        Texture2D mainMenu_texture;
        Texture2D settingsMenu_texture;
        Texture2D mainMenuPurchase_texture;
        Texture2D gameOver_texture;
        Texture2D gameOverMultiplayer_texture;
        Texture2D newBest_texture;
        Texture2D getReady_texture;
        Texture2D sellScreen_texture;
        Texture2D demoLimitScreen_texture;
        Texture2D multiplayerSellScreen_texture;
        Texture2D getControllingPlayer_texture;
        public static Texture2D highScore_texture;
        Texture2D pipe_texture;
        Texture2D pipeTop_texture;
        Texture2D hitBox_texture;
        public static Texture2D bronzeMedal_texture;
        public static Texture2D noMedal_texture;
        public static Texture2D silverMedal_texture;
        public static Texture2D goldMedal_texture;
        public static Texture2D cantViewHighscores;

        //Background
        Texture2D background_texture;

        //Outlines
        Texture2D startOutline_texture;
        Texture2D scoresOutline_texture;
        Texture2D multiplayerOutline_texture;
        Texture2D multiplayerMenu_texture;

        //Fonts
        public static SpriteFont LeaderboardFont;
        /// <summary>
        /// Font for the large in-game and game over score digits; ScoreFont only supplies line
        /// spacing for the highscore scroll limit.
        /// </summary>
        public SpriteFont spriteFont;
        public static SpriteFont ScoreFont;
        /// <summary>
        /// One SpriteBatch is shared by every Draw case; each case calls Begin and End itself.
        /// </summary>
        public static SpriteBatch spriteBatch;

        //pipesets
        PipeSize[] Pipe_Top_Set_Easy_1 = new PipeSize[] { PipeSize.Huge, PipeSize.Huge, PipeSize.Long, PipeSize.Small, PipeSize.Medium };
        /// <summary>
        /// Each set is a pair of five-entry arrays read at the same index: the top array gives the
        /// upper pipe's length and the bottom array the lower one's, in screen pixels. The gap
        /// between them is 720 minus their sum; index 0 here gives 720 - 400 - 64 = 256.
        /// </summary>
        PipeSize[] Pipe_Bottom_Set_Easy_1 = new PipeSize[] { PipeSize.Tiny, PipeSize.Tiny, PipeSize.Medium, PipeSize.Huge, PipeSize.Long };

        PipeSize[] Pipe_Top_Set_Easy_2 = new PipeSize[] { PipeSize.Tiny, PipeSize.Medium, PipeSize.Long, PipeSize.Medium, PipeSize.Huge };
        PipeSize[] Pipe_Bottom_Set_Easy_2 = new PipeSize[] { PipeSize.Huge, PipeSize.Long, PipeSize.Medium, PipeSize.Long, PipeSize.Tiny };

        PipeSize[] Pipe_Top_Set_Easy_3 = new PipeSize[] { PipeSize.Small, PipeSize.ExtraLong, PipeSize.Huge, PipeSize.Small, PipeSize.Long };
        PipeSize[] Pipe_Bottom_Set_Easy_3 = new PipeSize[] { PipeSize.Huge, PipeSize.Small, PipeSize.Tiny, PipeSize.ExtraLong, PipeSize.Medium };

        /// <summary>
        /// The harder sets replace the Easy set with the same number once player one reaches
        /// MaxDemoPoints; index 0 of set 1 gives 720 - 400 - 120 = 200, a narrower gap than the
        /// Easy sets usually leave.
        /// </summary>
        PipeSize[] Pipe_Top_Set_1 = new PipeSize[] { PipeSize.Huge, PipeSize.Long, PipeSize.Medium, PipeSize.Small, PipeSize.Long };
        PipeSize[] Pipe_Bottom_Set_1 = new PipeSize[] { PipeSize.Small, PipeSize.Medium, PipeSize.Long, PipeSize.Huge, PipeSize.Small };

        PipeSize[] Pipe_Top_Set_2 = new PipeSize[] { PipeSize.Medium,PipeSize.ExtraLong,PipeSize.Medium, PipeSize.Small, PipeSize.ExtraLong };
        PipeSize[] Pipe_Bottom_Set_2 = new PipeSize[] { PipeSize.Medium, PipeSize.Small, PipeSize.Long, PipeSize.ExtraLong, PipeSize.Small };

        PipeSize[] Pipe_Top_Set_3 = new PipeSize[] { PipeSize.Small, PipeSize.Long, PipeSize.Medium, PipeSize.Small, PipeSize.Huge };
        PipeSize[] Pipe_Bottom_Set_3 = new PipeSize[] { PipeSize.Huge, PipeSize.Medium, PipeSize.Long, PipeSize.ExtraLong, PipeSize.Small };

        /// <summary>
        /// Selects which numbered set ResetEverything and the spawner read (0, 1 or 2); it starts
        /// at 0.
        /// </summary>
        int currentPipeSet = 0;
        /// <summary>
        /// Walks 0 to 4 through the chosen set. After index 4 it jumps to random.Next(3), which is
        /// 0, 1 or 2. ResetEverything does not reset it, so a new run continues the sequence where
        /// the last one stopped.
        /// </summary>
        int currentPipeArrayPosition = 0;


        //Sizes of Pipes
        enum PipeSize
        {
            /// <summary>
            /// Each value is a pixel length that is cast to int and stored in Pipe.length; Draw
            /// uses that length as the pipe's drawn height.
            /// </summary>
            Tiny = 64,
            Small = 120,
            Medium = 244,
            Long = 304,
            ExtraLong = 368,
            Huge = 400,
        }



        //Gameplay
        List<Pipe> pipes = new List<Pipe>();
        /// <summary>
        /// Most screens shift this background by -(elapsed * 100) each frame, which is about -1.67
        /// at 60 frames a second. The pause and game over screens leave it still.
        /// </summary>
        ScrollingBackground bg = new ScrollingBackground();
        

        /// <summary>
        /// Sets up graphics, gamer services and sign-in events; content is loaded later in
        /// LoadContent.
        /// </summary>
        public FlappyAvatarGame()
        {
            graphics = new GraphicsDeviceManager(this);
            
            Content.RootDirectory = "Content";
            

            // The layout numbers used throughout, such as 1280 + 160 for new pipes and 720 -
            // length for bottom pipes, assume this 1280×720 buffer.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferMultiSampling = true;
            graphics.PreparingDeviceSettings += delegate(object s, PreparingDeviceSettingsEventArgs e)
            {
                e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4; //XNA took what the adapter has; the 32 MonoGame asks for fails
            };

            // Guide and SignedInGamer calls used throughout depend on this component being
            // registered with the game.
            Components.Add(new GamerServicesComponent(this));

          
            videoPlayer = new VideoPlayer();


            // With simulation off, Guide.IsTrialMode reflects the real license, which gates the
            // sell screens, the 20-point limit and score saving.
            Guide.SimulateTrialMode = false;
            // Both handlers refresh slot names and avatars, so a sign-in or sign-out during play
            // changes the name used for the next score file.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }


        /// <summary>
        /// Rising moves height toward destHeight at gravity / 2 = 2.25 units a second, and falling
        /// drops it at gravity * 0.75 = 3.375 units a second; boost is added to the height when a
        /// flap sets a new target.
        /// </summary>
        float gravity = 4.5f;
        float boost = .7f;
        /// <summary>
        /// These arrays are indexed by slot. Entry 0 is polled every frame from
        /// controllingPlayer[0], and entry 1 only while slot 1 is active. A press counts only on
        /// the frame it goes from Released to Pressed.
        /// </summary>
        GamePadState[] currentGamePadState = new GamePadState[4];
        GamePadState[] lastGamePadState = new GamePadState[4];

        /// <summary>
        /// random picks the restart index of the pipe sequence and rand decides whether new pairs
        /// move.
        /// </summary>
        Random random = new Random();
        Random rand = new Random();

        /// <summary>
        /// Unlike the slot-indexed arrays above, these are indexed by pad number 0 to 3 and are
        /// polled only on the pad-selection and multiplayer lobby screens.
        /// </summary>
        GamePadState[] currentGamepadState = new GamePadState[4];
        GamePadState[] previousGamepadState = new GamePadState[4];

        #region storage stuff related
        /// <summary>
        /// Both storage handlers answer StorageDeviceSelectorEventResponse.Force; they are attached
        /// when the device manager is created in UpdateControllingPlayerMenuInput.
        /// </summary>
        void DeviceDisconnected(object sender, StorageDeviceEventArgs e)
        {
            e.EventResponse = StorageDeviceSelectorEventResponse.Force;
        }
            void DeviceSelectorCanceled(object sender, StorageDeviceEventArgs e)
        {
            e.EventResponse = StorageDeviceSelectorEventResponse.Force;
        }

        #endregion

        /// <summary>
        /// Checks each of slots 0 and 1 against the gamer's pad. A matching slot with a signed-in
        /// gamer takes the gamertag and that avatar; otherwise it falls back to "PlayerN" and a
        /// random avatar. LoadAvatar and LoadRandomAvatar only build a renderer for an active slot.
        /// </summary>
        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            if (e.Gamer.PlayerIndex == controllingPlayer[0]) //If the player is equal to the signed in gamer
            {
                if (Gamer.SignedInGamers[controllingPlayer[0]] != null) 
                {
                    playerName[(int)controllingPlayer[0]] = Gamer.SignedInGamers[controllingPlayer[0]].Gamertag; 

                    LoadAvatar(e.Gamer, 0);
                }
                else
                {
                    // N is the pad number plus one, so a gamer on PlayerIndex.Two falls back to
                    // "Player2".
                    playerName[(int)controllingPlayer[0]] = String.Format("Player{0}", (int)e.Gamer.PlayerIndex + 1);
                    LoadRandomAvatar(0);
                }
            }
            if (e.Gamer.PlayerIndex == controllingPlayer[1]) //If the player is equal to the signed in gamer
            {
                if (Gamer.SignedInGamers[controllingPlayer[1]] != null)
                {
                    playerName[(int)controllingPlayer[1]] = Gamer.SignedInGamers[controllingPlayer[1]].Gamertag;

                    LoadAvatar(e.Gamer, 1);
                }
                else
                {
                    playerName[(int)controllingPlayer[1]] = String.Format("Player{0}", (int)e.Gamer.PlayerIndex + 1);
                    LoadRandomAvatar(1);
                }
            }

            // Score files are named after the player, so the local best and online lists are
            // reloaded for the possibly new name.
            canViewGlobalScores = CanPlayerViewLiveScores(controllingPlayer[0]);
            LocalScoreLoadRequested = true;
            ScoreLoadRequested = true;
        }

        /// <summary>
        /// Repeats the sign-in logic, so a slot whose pad no longer has a signed-in gamer falls
        /// back to the "PlayerN" name and a random avatar, and the score reloads follow the new
        /// name.
        /// </summary>
        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            if (e.Gamer.PlayerIndex == controllingPlayer[0]) //If the player is equal to the signed in gamer
            {
                if (Gamer.SignedInGamers[controllingPlayer[0]] != null)
                {
                    playerName[(int)controllingPlayer[0]] = Gamer.SignedInGamers[controllingPlayer[0]].Gamertag;

                    LoadAvatar(e.Gamer, 0);
                }
                else
                {
                    playerName[(int)controllingPlayer[0]] = String.Format("Player{0}", (int)e.Gamer.PlayerIndex + 1);
                    LoadRandomAvatar(0);
                }
            }
            if (e.Gamer.PlayerIndex == controllingPlayer[1]) //If the player is equal to the signed in gamer
            {
                if (Gamer.SignedInGamers[controllingPlayer[1]] != null)
                {
                    playerName[(int)controllingPlayer[1]] = Gamer.SignedInGamers[controllingPlayer[1]].Gamertag;

                    LoadAvatar(e.Gamer, 1);
                }
                else
                {
                    playerName[(int)controllingPlayer[1]] = String.Format("Player{0}", (int)e.Gamer.PlayerIndex + 1);
                    LoadRandomAvatar(1);
                }
            }
            canViewGlobalScores = CanPlayerViewLiveScores(controllingPlayer[0]);
            LocalScoreLoadRequested = true;
            ScoreLoadRequested = true;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Loads the intro video, fonts, screen textures and background, then builds both
            // player slots with their animations and camera projection. The video itself starts on
            // the first Update.
            myVideoFile = Content.Load<Video>("Logo720");

            LeaderboardFont = Content.Load<SpriteFont>("Scoreboard_XboxFont"); //Font used lower right corner
            spriteFont = Content.Load<SpriteFont>("SpriteFont"); //Our Score Font :D \o/
            ScoreFont = Content.Load<SpriteFont>("ScoreFont");

            // Draw shares this batch for every screen; it needs the graphics device, so it is
            // created here rather than in the constructor.
            spriteBatch = new SpriteBatch(GraphicsDevice);


            scoreReset_texture = Content.Load<Texture2D>("confirmResetScoresScreen");
            cantViewHighscores = Content.Load<Texture2D>("cantViewHighscores");
            crash_texture = Content.Load<Texture2D>("CrashTexture");
            loading_texture = Content.Load<Texture2D>("LoadingScreen");
            safeBounds_texture = Content.Load<Texture2D>("safebound_texture");
            sliderTool_texture = Content.Load<Texture2D>("SliderTool");
            mainMenu_texture = Content.Load<Texture2D>("MainMenu");
            settingsMenu_texture = Content.Load<Texture2D>("SettingsMenu");
            pauseMenu_texture = Content.Load<Texture2D>("PauseMenu");
            sellScreen_texture = Content.Load<Texture2D>("SellScreen");
            demoLimitScreen_texture = Content.Load<Texture2D>("demoLimitScreen");
            multiplayerSellScreen_texture = Content.Load<Texture2D>("multiplayerSellScreen");
            mainMenuPurchase_texture = Content.Load<Texture2D>("MainMenuPurchase");
            gameOver_texture = Content.Load<Texture2D>("GameOver");
            gameOverMultiplayer_texture = Content.Load<Texture2D>("GameOverMultiplayer");
            newBest_texture = Content.Load<Texture2D>("newBest");
            getReady_texture = Content.Load<Texture2D>("GetReady");
            getControllingPlayer_texture = Content.Load<Texture2D>("ControllingPlayerMenu");
            highScore_texture = Content.Load<Texture2D>("highScoreScreen");
            pipe_texture = Content.Load<Texture2D>("Pipe");
            pipeTop_texture = Content.Load<Texture2D>("PipeTop");
            hitBox_texture = Content.Load<Texture2D>("HitBox");
            noMedal_texture = Content.Load<Texture2D>("NoMedal");
            bronzeMedal_texture = Content.Load<Texture2D>("BronzeMedal");
            silverMedal_texture = Content.Load<Texture2D>("SilverMedal");
            goldMedal_texture = Content.Load<Texture2D>("GoldMedal");
            background_texture = Content.Load<Texture2D>("background_texture");
            multiplayerMenu_texture = Content.Load<Texture2D>("MultiplayerMenu");

            startOutline_texture = Content.Load<Texture2D>("StartOutline");
            scoresOutline_texture = Content.Load<Texture2D>("ScoresOutline");
            multiplayerOutline_texture = Content.Load<Texture2D>("MultiplayerOutline");

            // The background keeps the device and texture so it can draw itself while scrolling.
            bg.Load(graphics.GraphicsDevice, background_texture);

            // Exactly two slots are created here: slot 0 is the menu player and slot 1 the
            // multiplayer partner.
            players.Add(new Player());
            players.Add(new Player());

            // Each slot gets 12 animations. Indices 0 to 3 hold the built-in AvatarAnimationPreset
            // values 0 to 3, and 4 to 11 hold the custom clips Walk, Jump, Kick, Punch, Faint,
            // fly, flap and crash. AnimationType values index this array through an int cast, so
            // their order must match these slots.
            for(int i = 0; i < 2; i++)
            {
                players[i].animations = new IAvatarAnimation[12];

                for (int p = 0; p < 4; p++)
                {
                    // Wraps the built-in presets with values 0 to 3 as the first four entries.
                    players[i].animations[p] = new AvatarAnimation((AvatarAnimationPreset)p);
                }

                // ContentManager caches the loaded clip data by asset name, but each slot gets its
                // own player object, so the two avatars keep separate playback positions.
                CustomAvatarAnimation.CustomAvatarAnimationData animationData= Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("Walk");
                players[i].animations[4] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(
                    animationData.Name,
                    animationData.Length,
                    animationData.Keyframes,
                    animationData.ExpressionKeyframes);


                //Animations
                animationData = Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("Jump");
                players[i].animations[5] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(
                    animationData.Name,
                    animationData.Length,
                    animationData.Keyframes,
                    animationData.ExpressionKeyframes);

                //Animations
                animationData = Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("Kick");
                players[i].animations[6] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(
                    animationData.Name,
                    animationData.Length,
                    animationData.Keyframes,
                    animationData.ExpressionKeyframes);
               
                animationData = Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("Punch");
                players[i].animations[7] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(
                    animationData.Name,
                    animationData.Length,
                    animationData.Keyframes,
                    animationData.ExpressionKeyframes);

                animationData = Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("Faint");
                players[i].animations[8] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(
                    animationData.Name,
                    animationData.Length,
                    animationData.Keyframes,
                    animationData.ExpressionKeyframes);

                animationData = Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("fly");
                players[i].animations[9] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(
                    animationData.Name,
                    animationData.Length,
                    animationData.Keyframes,
                    animationData.ExpressionKeyframes);

                animationData = Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("flap");
                players[i].animations[10] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(
                    animationData.Name,
                    animationData.Length,
                    animationData.Keyframes,
                    animationData.ExpressionKeyframes);

                animationData = Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("crash");
                players[i].animations[11] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(
                    animationData.Name,
                    animationData.Length,
                    animationData.Keyframes,
                    animationData.ExpressionKeyframes);

                // Starts the Fly clip. The projection uses a 45 degree field of view, the
                // viewport's aspect ratio (1280 / 720 ≈ 1.78) and a depth range of 0.01 to 200.
                // Avatar renderers copy this projection when they are created, so it has to be set
                // first.
                PlayRandomIdle(i);
                players[i].projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), GraphicsDevice.Viewport.AspectRatio, 0.01f, 200f);
                players[i].world = Matrix.Identity;
            }
        }


        /// <summary>
        /// Clears the pipe list and seeds three pipe pairs to the right of the screen, then clears
        /// both slots' run state. It leaves every slot inactive, and callers set active afterwards.
        /// Best scores, the pipe set and the sequence position are kept.
        /// </summary>
        void ResetEverything() //Sets standard values
        {
            pipes.Clear();

            // Seeds three pairs, so the list holds six pipes when a run starts. The first in-game
            // frame then sees Count == 6 and appends a fourth pair.
            for (int p = 0; p < 3; p++)
            {

                switch (currentPipeSet)
                {

                    case 0:
                        //top
                        Pipe p_t = new Pipe();
                        p_t.length = (int)Pipe_Top_Set_Easy_1[currentPipeArrayPosition];
                        // Pairs start at x = 1440, 1952 and 2464, 512 pixels apart, all beyond the
                        // 1280-wide screen; top pipes hang from y = 0.
                        Vector2 p_t_p = new Vector2(1280 + 160 + p * 512, 0);
                        p_t.position = p_t_p;
                        p_t.onTop = true;
                        pipes.Add(p_t);


                        //bot
                        Pipe p_b = new Pipe();
                        p_b.length = (int)Pipe_Bottom_Set_Easy_1[currentPipeArrayPosition];
                        // Bottom pipes stand on the bottom edge, so a 64-pixel pipe starts at y =
                        // 656.
                        Vector2 p_b_p = new Vector2(1280 + 160 + p * 512, 720 - p_b.length);
                        p_b.position = p_b_p;
                        pipes.Add(p_b);

                        // Advances to the next pair in the set; after index 4 it restarts at 0, 1
                        // or 2 chosen at random.
                        currentPipeArrayPosition++;
                        if (currentPipeArrayPosition > 4)
                            currentPipeArrayPosition = random.Next(3);
                        break;

                    case 1:
                        //top
                        Pipe p_t2 = new Pipe();
                        p_t2.length = (int)Pipe_Top_Set_Easy_2[currentPipeArrayPosition];
                        Vector2 p_t2_p = new Vector2(1280 + 160 + p * 512, 0);
                        p_t2.position = p_t2_p;
                        p_t2.onTop = true;
                        pipes.Add(p_t2);

                        //bot
                        Pipe p_b2 = new Pipe();
                        p_b2.length = (int)Pipe_Bottom_Set_Easy_2[currentPipeArrayPosition];
                        Vector2 p_b2_p = new Vector2(1280 + 160 + p * 512, 720 - p_b2.length);
                        p_b2.position = p_b2_p;
                        pipes.Add(p_b2);

                        currentPipeArrayPosition++;
                        if (currentPipeArrayPosition > 4)
                            currentPipeArrayPosition = random.Next(3);
                        break;

                    case 2:
                        //top
                        Pipe p_t3 = new Pipe();
                        p_t3.length = (int)Pipe_Top_Set_Easy_3[currentPipeArrayPosition];
                        Vector2 p_t3_p = new Vector2(1280 + 160 + p * 512, 0);
                        p_t3.position = p_t3_p;
                        p_t3.onTop = true;
                        pipes.Add(p_t3);

                        //bot
                        Pipe p_b3 = new Pipe();
                        p_b3.length = (int)Pipe_Bottom_Set_Easy_3[currentPipeArrayPosition];
                        Vector2 p_b3_p = new Vector2(1280 + 160 + p * 512, 720 - p_b3.length);
                        p_b3.position = p_b3_p;
                        pipes.Add(p_b3);

                        currentPipeArrayPosition++;
                        if (currentPipeArrayPosition > 4)
                            currentPipeArrayPosition = random.Next(3);
                        break;

                }
            }

            // Slot 0 returns to height 5 with destHeight 5, score 0 and no crash. On the first
            // in-game frame height already equals destHeight, so the avatar starts falling until
            // the first flap.
            players[0].newBest = false;
            players[0].didCrashAnimation = false;
            players[0].active = false;
            players[0].crashScale = 1;
            players[0].crashed = false;
            players[0].crashTimer = 0;
            // Height is in avatar units and is mapped to the screen only through
            // projectedPosition.
            players[0].height = 5;
            players[0].destHeight = 5;
            players[0].score = 0;
            players[0].rotation = 0;

            players[1].newBest = false;
            players[1].didCrashAnimation = false;
            players[1].active = false;
            players[1].crashScale = 1;
            players[1].crashed = false;
            players[1].crashTimer = 0;
            players[1].height = 5;
            players[1].destHeight = 5;
            players[1].score = 0;
            players[1].rotation = 0;
        }



        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        /// 

        protected override void Update(GameTime gameTime)
        {
            #region VIDEOZ <3 !
            // The first call starts the intro at half volume. Until the player reports Stopped,
            // every call only runs base.Update and returns, so storage, input and gameplay all
            // wait for the video.
            if (!videoStarted) //if the video has NOT started
            {
                videoPlayer.Volume = 0.5f; //set the video-player volume
                videoPlayer.Play(myVideoFile); //Play the intro-movie
                videoStarted = true; //say that the movie has started
                videoPlaying = true; //say that the movie is playing
            }

            // Stopped is the only end condition, and once it is reached splashDone and the cleared
            // videoPlaying let the rest of Update run each frame.
            bool done = false; //done check
            if (videoPlayer.State == MediaState.Stopped) //if the movie is not running (and has been started)
                done = true; //set to done.
            if (done) //if the movie is done
            {
                videoPlaying = false; //say that the movie is done playin
                splashDone = true; //say that the splashscreen is done playing.

            }
            else
            {
                base.Update(gameTime);
                return;
            }
            #endregion 

            // Storage for scores is claimed only in a full game, and only after every settings and
            // local score request has drained, so the shared asyncResult is free.
            if (!Guide.IsTrialMode)
            {
                if (storageOpen && !gotStorageForScores)
                {
                    if (!SettingsLoadRequested && !SettingsSaveRequested &&
                    !LocalScoreLoadRequested && !LocalScoreSaveRequested)
                        if (storageDeviceManager.Device != null)
                        {
                            if (!Guide.IsVisible)
                            {
                                // The Guide check keeps the scoreboard from being set up while a
                                // system overlay is showing; isTrial is cleared even if the Guide
                                // is visible.
                                setupScoreboard = true;
                                gotStorageForScores = true; //we got access to the scoreboard IF there is a storage-device grabbed.
                            }
                            isTrial = false;
                        }
                }
            }


            // Storage work runs in a fixed order each frame: settings save, settings load, local
            // score save, local score load, then online scores. An exception anywhere skips the
            // remaining storage steps for this frame, and the flag that failed stays set.
            try
            {

                //Save Settings
                if (SettingsSaveRequested)
                {
                    // Settings save waits while the Guide is visible. It polls IsCompleted once
                    // per frame rather than blocking, so opening the container can take several
                    // frames.
                    if (storageOpen && !(Guide.IsVisible))
                    {
                        try
                        {
                            if (storageDeviceManager.Device != null)
                            {
                                if (storageDeviceManager.Device.IsConnected)
                                {
                                    if (storageOpen)
                                    {
                                        // Only begins a container open when none is in flight. If
                                        // another request left asyncResult set, this one reuses
                                        // that result.
                                        if (asyncResult == null)
                                        {
                                            asyncResult = storageDeviceManager.Device.BeginOpenContainer("FlappyAvatar Settings", null, null);
                                        }
                                        // The container is opened, written and disposed within one
                                        // frame once the async open completes.
                                        if (asyncResult.IsCompleted)
                                        {
                                            StorageContainer container = storageDeviceManager.Device.EndOpenContainer(asyncResult);

                                            try
                                            {
                                                SettingsData data;
                                                data.MusicVolume = MusicVolume;
                                                data.SoundVolume = SoundVolume;
                                                // SaveSettings also clears SettingsSaveRequested, so
                                                // the flag is cleared whether or not it throws.
                                                SaveSettings(data, container);
                                            }
                                            catch (Exception e)
                                            {
                                                //Error when saving the settings themselves...
                                            }


                                            container.Dispose();
                                            asyncResult = null;
                                            SettingsSaveRequested = false;
                                            // Requests a reload right after saving, so the volumes
                                            // in memory are read back from the file.
                                            SettingsLoadRequested = true;
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            throw new Exception("There was an error saving the settings!");
                        }
                    }
                }

                //load Settings
                if (SettingsLoadRequested)
                {
                    // Loading is polled the same way, one IsCompleted check per frame, and uses
                    // the same container name as the save.
                    if (storageOpen && (storageDeviceManager.Device != null) && storageDeviceManager.Device.IsConnected && storageOpen)
                    {
                        if (asyncResult == null)
                        {
                            asyncResult = storageDeviceManager.Device.BeginOpenContainer("FlappyAvatar Settings", null, null);
                        }

                        if (asyncResult.IsCompleted)
                        {
                            StorageContainer container = storageDeviceManager.Device.EndOpenContainer(asyncResult);

                            SettingsData data = LoadSettings(container);
                            // LoadSettings returns 10 and 5 when the file is missing or
                            // unreadable, so these assignments always get values within the slider
                            // range.
                            MusicVolume = data.MusicVolume;
                            SoundVolume = data.SoundVolume;
                            container.Dispose();
                            asyncResult = null;
                            SettingsLoadRequested = false;

                            // Menu music starts only after settings load, so the first menu song
                            // plays at the stored volume; it is skipped while any song is already
                            // marked ready or playing.
                            if (currentGameState == gameState.controllingPlayerMenu ||
                                currentGameState == gameState.mainMenu)
                            {
                                if (!MusicReady && !MusicPlaying)
                                {
                                    MusicReady = false;
                                    MusicPlaying = false;

                                    if (MusicON)
                                    {
                                        currentSong = "Music\\MainMenu";

                                        // Volume 0 to 10 becomes 0.0 to 1.0.
                                        MediaPlayer.Volume = MusicVolume * 0.1f;
                                        BackgroundMusic = Content.Load<Song>(currentSong);
                                        MediaPlayer.Play(BackgroundMusic);
                                        MediaPlayer.IsRepeating = true;

                                        MusicReady = true;
                                    }
                                }
                            }
                        }

                    }
                }

                //Save scores
                if (LocalScoreSaveRequested)
                {
                    // Unlike the settings paths, the local score paths block: each waits in a 300
                    // ms sleep loop until the container opens, so the frame stalls until it is
                    // ready.
                    if (storageOpen)
                        if (!Guide.IsVisible)
                        {
                            try
                            {
                                // Points the file name at slot 0's gamer before opening the
                                // container, so the save lands in that gamer's file.
                                LocalScoreFilename = String.Format("Score_{0}.save", playerName[(int)controllingPlayer[0]]);

                                if (storageDeviceManager.Device != null)
                                {
                                    if (storageDeviceManager.Device.IsConnected)
                                    {
                                        if (storageOpen)
                                        {
                                            if (asyncResult == null)
                                            {
                                                asyncResult = storageDeviceManager.Device.BeginOpenContainer("FlappyAvatar Local Scores", null, null);
                                            }

                                            // Blocks the game thread until the container opens,
                                            // checking every 300 ms.
                                            while (!asyncResult.IsCompleted)
                                                System.Threading.Thread.Sleep(300);
                                            if (asyncResult.IsCompleted)
                                            {
                                                StorageContainer container = storageDeviceManager.Device.EndOpenContainer(asyncResult);

                                                try
                                                {
                                                    LocalScoreData data = new LocalScoreData();
                                                    data.playerName = playerName[(int)controllingPlayer[0]];
                                                    data.points = players[0].score;
                                                    // UpdateGameOverMenuInput copies a higher score into
                                                    // best before raising the request, so equality
                                                    // passes. For example, a score of 12 over a best of
                                                    // 9 sets best to 12, and then 12 >= 12 writes the
                                                    // file.
                                                    if (data.points >= players[0].best)
                                                    {
                                                        SaveLocalScore(data, container);
                                                    }
                                                    else
                                                    {
                                                        LocalScoreSaveRequested = false;
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    //Error when saving the settings themselves...
                                                }
                                                container.Dispose();
                                                asyncResult = null;
                                                LocalScoreSaveRequested = false;
                                            }
                                        }
                                    }
                                }
                                // In multiplayer the same container is opened again for slot 1's
                                // file. asyncResult was nulled above, so a new open begins.
                                if (multiplayer)
                                {
                                    LocalScoreFilename = String.Format("Score_{0}.save", playerName[(int)controllingPlayer[1]]);

                                    if (storageDeviceManager.Device != null)
                                    {
                                        if (storageDeviceManager.Device.IsConnected)
                                        {
                                            if (storageOpen)
                                            {
                                                if (asyncResult == null)
                                                {
                                                    asyncResult = storageDeviceManager.Device.BeginOpenContainer("FlappyAvatar Local Scores", null, null);
                                                }

                                                while (!asyncResult.IsCompleted)
                                                    System.Threading.Thread.Sleep(300);
                                                if (asyncResult.IsCompleted)
                                                {
                                                    StorageContainer container = storageDeviceManager.Device.EndOpenContainer(asyncResult);

                                                    try
                                                    {
                                                        LocalScoreData data = new LocalScoreData();
                                                        data.playerName = playerName[(int)controllingPlayer[1]];
                                                        data.points = players[1].score;
                                                        if (data.points >= players[1].best)
                                                        {
                                                            SaveLocalScore(data, container);
                                                        }
                                                        else
                                                        {
                                                            LocalScoreSaveRequested = false;
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        //Error when saving the settings themselves...
                                                    }
                                                    container.Dispose();
                                                    asyncResult = null;
                                                    LocalScoreSaveRequested = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                throw new Exception("There was an error saving the settings!");
                            }
                        }
                }

                if (LocalScoreLoadRequested && storageOpen && !SettingsLoadRequested) //the settings request shares asyncResult
                {
                    // The file name must match slot 0's gamer before LoadLocalScore reads it,
                    // because LoadLocalScore uses the static name.
                    LocalScoreFilename = String.Format("Score_{0}.save", playerName[(int)controllingPlayer[0]]);

                    if (storageDeviceManager.Device != null)
                    {
                        if (storageDeviceManager.Device.IsConnected)
                        {
                            if (storageOpen)
                            {
                                if (asyncResult == null)
                                {
                                    asyncResult = storageDeviceManager.Device.BeginOpenContainer("FlappyAvatar Local Scores", null, null);
                                }

                                while (!asyncResult.IsCompleted)
                                    System.Threading.Thread.Sleep(300);

                                if (asyncResult.IsCompleted)
                                {
                                    StorageContainer container = storageDeviceManager.Device.EndOpenContainer(asyncResult);

                                    // A missing file yields the slot's current score, usually 0
                                    // after ResetEverything, so best falls back to that value.
                                    LocalScoreData data = LoadLocalScore(container, 0);
                                    players[0].best = data.points;
                                    container.Dispose();
                                    asyncResult = null;
                                    LocalScoreLoadRequested = false;
                                }

                            }
                        }
                    }

                    // Slot 1's best is loaded from its own file only in multiplayer; a single
                    // player run leaves slot 1's best untouched.
                    if (multiplayer)
                    {
                        LocalScoreFilename = String.Format("Score_{0}.save", playerName[(int)controllingPlayer[1]]);

                        if (storageDeviceManager.Device != null)
                        {
                            if (storageDeviceManager.Device.IsConnected)
                            {
                                if (storageOpen)
                                {
                                    if (asyncResult == null)
                                    {
                                        asyncResult = storageDeviceManager.Device.BeginOpenContainer("FlappyAvatar Local Scores", null, null);
                                    }

                                    while (!asyncResult.IsCompleted)
                                        System.Threading.Thread.Sleep(300);

                                    if (asyncResult.IsCompleted)
                                    {
                                        StorageContainer container = storageDeviceManager.Device.EndOpenContainer(asyncResult);

                                        LocalScoreData data = LoadLocalScore(container, 1);
                                        players[1].best = data.points;
                                        container.Dispose();
                                        asyncResult = null;
                                        LocalScoreLoadRequested = false;
                                    }
                                }
                            }
                        }
                    }
                }

 
                //Scoreboard
                if (!(Guide.IsVisible))
                {
                    // Online score work waits until no local score request is pending, and the
                    // nested Guide checks keep it from running while an overlay is shown.
                    if (!(LocalScoreSaveRequested) && !(LocalScoreLoadRequested))
                    {
                        if (ScoreSaveRequested)
                        {
                            if (storageOpen)
                                if (!Guide.IsVisible)
                                {
                                    // The score goes in under slot 0's pad with an empty message,
                                    // and slot 1's is added only in multiplayer.
                                    HighscoreComponent.Global.SetNewScore(controllingPlayer[0], players[0].score, "");
                                    if (multiplayer)
                                    {
                                        HighscoreComponent.Global.SetNewScore(controllingPlayer[1], players[1].score, "");
                                    }
                                    // The loop below drives the component's Update and the base
                                    // Draw by hand until it has read its file and has no save
                                    // pending, which keeps the frame inside this call until the
                                    // write finishes.
                                    ScoreSaveRequested = false;

                                    //wait till done
                                    while(!hsc_.HasReadFile || hsc_.SaveSoon)
                                    {
                                        hsc_.Update(gameTime);
                                        base.Draw(gameTime);
                                    }
                                    ScoreSaved = true;


                                    // Replaces the text manager and highscore component with fresh
                                    // ones. The new component has no HighscoresChanged handler
                                    // yet; the ScoreLoadRequested set below leads
                                    // InitOnlineHighscores to attach it.
                                    if (hsc_ != null)
                                    {
                                        Components.Remove(TextManager.Global); //XNA's Dispose took a component out of the game, MonoGame's does not
                                        TextManager.Global.Dispose();
                                        hsc_.Dispose();
                                        Components.Add(new TextManager(this));
                                        hsc_ = new HighscoreComponent(this, null, "FlappyAvatar");
                                        Components.Add(hsc_);//Makes sure that we have highscores displayed.
                                    }
                                    ScoreLoadRequested = true;
                                }
                        }

                        // Subscribes to changes, rebuilds the visible list and lets the component
                        // pick its storage device; this runs again each time a screen raises the
                        // flag.
                        if (ScoreLoadRequested)
                        {
                            if (storageOpen)
                            {
                                InitOnlineHighscores();
                                Rebuild();
                                HighscoreComponent.Global.InitDeviceSelector();
                                ScoreLoadRequested = false;
                            }

                        }


                    }
                }
            }
            catch (Exception)
            {
                asyncResult = null; //a failed request is begun anew
            }


            // Slot 0's pad is read every frame. Slot 1's pad is read only while that slot is
            // active, so a slot joining later starts from stale states.
            lastGamePadState[0] = currentGamePadState[0]; //Saves old
            currentGamePadState[0] = GamePad.GetState(controllingPlayer[0]); //Saves new :D <3 !

            if (players[1].active)
            {
                lastGamePadState[1] = currentGamePadState[1];
                currentGamePadState[1] = GamePad.GetState(controllingPlayer[1]);
            }

            // Every per-screen handler and the pipe movement are scaled by this frame time in
            // seconds.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            switch (currentGameState)
            {
                // The pipe block runs while any live player remains uncrashed. The pause, crash
                // timers, game over check and animations below it run on every in-game frame.
                case gameState.ingame:
                    // In a single run only slot 0 counts; in multiplayer the pipes keep moving
                    // until both slots have crashed.
                    if (!players[0].crashed ||
                        multiplayer && !players[1].crashed)
                    {
                        bg.UpdateX(-(elapsed * 100));
                        #region pipe functions

                        // Per pipe: optional vertical swing, a 250-pixel-a-second move to the
                        // left, scoring, collision with each live slot and removal once off
                        // screen.
                        foreach (Pipe p in pipes)
                        {
                            // A moving pipe swings its length by up to 64 pixels each way at 25
                            // pixels a second, so a full sweep from -64 to +64 takes 128 / 25 =
                            // 5.12 seconds.
                            float travel = 64; //the travel-distance
                            float travelSpeed = 25; //how fast they move


                            // Both pipes of a pair get the same moving and movingUP values. Moving
                            // up shortens the top pipe and lengthens the bottom one at the same
                            // rate, so the gap slides without changing size. Each bottom pipe's y
                            // is recomputed as 720 - length so it stays on the floor.
                            if (p.moving == true)
                            {
                                if (p.movingUP == true)
                                {
                                    if (p.onTop == true)
                                    {
                                        p.length -= travelSpeed * elapsed;
                                        p.position = new Vector2(p.position.X, 0);
                                    }
                                    if (p.onTop == false)
                                    {
                                        p.length += travelSpeed * elapsed;
                                        p.position = new Vector2(p.position.X, 720 - p.length);
                                    }
                                    // travelDistance counts the swing and flips direction when it
                                    // passes -64 or +64.
                                    p.travelDistance -= travelSpeed * elapsed;

                                    if (p.travelDistance <= -travel)
                                    {
                                        p.movingUP = false;
                                    }
                                }
                                else
                                {
                                    if (p.onTop == true)
                                    {
                                        p.length += travelSpeed * elapsed;
                                        p.position = new Vector2(p.position.X, 0);
                                    }
                                    if (p.onTop == false)
                                    {
                                        p.length -= travelSpeed * elapsed;
                                        p.position = new Vector2(p.position.X, 720 - p.length);
                                    }
                                    p.travelDistance += travelSpeed * elapsed;

                                    if (p.travelDistance >= travel)
                                    {
                                        p.movingUP = true;
                                    }
                                }
                            }

                            //move along
                            p.position = new Vector2(p.position.X - 250 * elapsed, p.position.Y);


                            //add score
                            if (p.alreadyCounted == false && (p.onTop == false))
                            {
                                // Only bottom pipes score, so each pair gives one point per live,
                                // uncrashed slot once its left edge crosses x = 512;
                                // alreadyCounted stops repeats.
                                if (p.position.X < 512)
                                {
                                    if(SoundON)
                                        Sounds.PlaySound("Point");
                                    if(players[0].active && !players[0].crashed)
                                        players[0].score++;
                                    if (players[1].active && !players[1].crashed)
                                        players[1].score++;
                                    p.alreadyCounted = true;
                                }
                            }


                            // The crash point is the centre of the overlap between the two
                            // rectangles; an overlap at (500, 300) sized 20 by 40 gives (510,
                            // 320).
                            if (players[0].active && !players[0].crashed)
                            {
                                if (p.collisionRectangle.Intersects(players[0].collisionRectangle) == true)
                                {
                                    Rectangle intersection = Rectangle.Intersect(p.collisionRectangle, players[0].collisionRectangle);
                                    players[0].crashLocation = new Vector2(intersection.X + (intersection.Width / 2), intersection.Y + (intersection.Height / 2));
                                    
                                    if (SoundON)
                                        Sounds.PlaySound("SmashPipe");
                                    players[0].crashScale = 1;
                                    // active stays true here so Draw can show the crash burst at
                                    // crashLocation. The break is needed because the slot's crash
                                    // ends this frame's pipe pass.
                                    players[0].crashed = true;

                                    break;
                                }
                            }
                            if (players[1].active && !players[1].crashed)
                            {
                                if (p.collisionRectangle.Intersects(players[1].collisionRectangle) == true)
                                {
                                    Rectangle intersection = Rectangle.Intersect(p.collisionRectangle, players[1].collisionRectangle);
                                    players[1].crashLocation = new Vector2(intersection.X + (intersection.Width / 2), intersection.Y + (intersection.Height / 2));

                                    if (SoundON)
                                        Sounds.PlaySound("SmashPipe");
                                    players[1].crashScale = 1;
                                    players[1].crashed = true;

                                    break;
                                }
                            }

                            // A pipe is dropped once it is 256 pixels past the left edge. The
                            // break ends the foreach at once, because removing from a list while
                            // enumerating it throws.
                            if (p.position.X < -256)
                            {
                                // The top and bottom of a pair share an x position, so they are
                                // removed on consecutive frames and the count drops from 8 to 7
                                // and then to 6.
                                pipes.Remove(p);
                                break;
                            }
                        }
                        // Reaching six pipes means a pair has just left, and the remaining three
                        // pairs end at pipes[5], the bottom pipe of the rightmost pair. The new
                        // pair is placed 448 pixels to its right.
                        if (pipes.Count == 6) //for each time we remove pipes
                        {
                            bool moving = false;
                            bool movingUP = false;

                            // From 10 points, rand.Next(1, 3) returns 1 or 2, giving a pair about
                            // a one-in-two chance to move and, independently, about a one-in-two
                            // chance to start moving up.
                            if (players[0].score >= Bronze_Score)
                            {
                                if (rand.Next(1, 3) == 1)
                                    moving = true;
                                if (rand.Next(1, 3) == 2)
                                    movingUP = true;
                            }
                            // rand.Next(1, 2) always returns 1, so from 20 points every new pair
                            // moves, and its direction comes from the draw above.
                            if (players[0].score >= MaxDemoPoints) //if they have passed the max demo points
                            {
                                if (rand.Next(1, 2) == 1)
                                    moving = true;
                                if (rand.Next(1, 2) == 2)
                                    movingUP = true;
                            }

                            // The pipe-set cases differ only in which arrays they read; the score
                            // checks below choose between the Easy and hard array for that set.
                            switch (currentPipeSet)
                            {
                                case 0:
                                    //top
                                    Vector2 p_t_p = new Vector2(pipes[5].position.X + 448, 0);
                                    // The top pipe hangs from y = 0 and takes its length from the
                                    // current index.
                                    Pipe p_t = new Pipe();
                                    // Difficulty follows only slot 0's score, even in multiplayer.
                                    if (players[0].score < MaxDemoPoints)
                                    {
                                        p_t.length = (int)Pipe_Top_Set_Easy_1[currentPipeArrayPosition];
                                    }
                                    else
                                    {
                                        p_t.length = (int)Pipe_Top_Set_1[currentPipeArrayPosition];
                                    }

                                    if (moving == true)
                                    {
                                        p_t.moving = true;
                                        p_t.movingUP = movingUP;
                                    }

                                    p_t.position = p_t_p;
                                    p_t.onTop = true;
                                    pipes.Add(p_t);

                                    //bot
                                    Pipe p_b = new Pipe();
                                    if (players[0].score < MaxDemoPoints)
                                    {
                                        p_b.length = (int)Pipe_Bottom_Set_Easy_1[currentPipeArrayPosition];
                                    }
                                    else
                                    {
                                        p_b.length = (int)Pipe_Bottom_Set_1[currentPipeArrayPosition];
                                    }

                                    if (moving == true)
                                    {
                                        p_b.moving = true;
                                        p_b.movingUP = movingUP;
                                    }

                                    // The bottom pipe's y is set after its length, so it rests on
                                    // the 720-pixel floor.
                                    Vector2 p_b_p = new Vector2(pipes[5].position.X + 448, 720 - p_b.length);
                                    p_b.position = p_b_p;
                                    pipes.Add(p_b);

                                    // The sequence advances once per pair, with the same wrap as
                                    // in ResetEverything.
                                    currentPipeArrayPosition++;
                                    if (currentPipeArrayPosition > 4)
                                        currentPipeArrayPosition = random.Next(3);
                                    break;

                                case 1:
                                    //top
                                    Vector2 p_t2_p = new Vector2(pipes[5].position.X + 448, 0);
                                    Pipe p_t2 = new Pipe();
                                    if (players[0].score < MaxDemoPoints)
                                    {
                                        p_t2.length = (int)Pipe_Top_Set_Easy_2[currentPipeArrayPosition];
                                    }
                                    else
                                    {
                                        p_t2.length = (int)Pipe_Top_Set_2[currentPipeArrayPosition];
                                    }

                                    if (moving == true)
                                    {
                                        p_t2.moving = true;
                                        p_t2.movingUP = movingUP;
                                    }

                                    p_t2.position = p_t2_p;
                                    p_t2.onTop = true;
                                    pipes.Add(p_t2);

                                    //bot
                                    Pipe p_b2 = new Pipe();
                                    if (players[0].score < MaxDemoPoints)
                                    {
                                        p_b2.length = (int)Pipe_Bottom_Set_Easy_2[currentPipeArrayPosition];
                                    }
                                    else
                                    {
                                        p_b2.length = (int)Pipe_Bottom_Set_2[currentPipeArrayPosition];
                                    }

                                    if (moving == true)
                                    {
                                        p_b2.moving = true;
                                        p_b2.movingUP = movingUP;
                                    }
                                    Vector2 p_b2_p = new Vector2(pipes[5].position.X + 448, 720 - p_b2.length);
                                    p_b2.position = p_b2_p;
                                    pipes.Add(p_b2);

                                    currentPipeArrayPosition++;
                                    if (currentPipeArrayPosition > 4)
                                        currentPipeArrayPosition = random.Next(3);
                                    break;

                                case 2:
                                    //top
                                    Vector2 p_t3_p = new Vector2(pipes[5].position.X + 448, 0);
                                    Pipe p_t3 = new Pipe();
                                    if (players[0].score < MaxDemoPoints)
                                    {
                                        p_t3.length = (int)Pipe_Top_Set_Easy_3[currentPipeArrayPosition];
                                    }
                                    else
                                    {
                                        p_t3.length = (int)Pipe_Top_Set_3[currentPipeArrayPosition];
                                    }

                                    if (moving == true)
                                    {
                                        p_t3.moving = true;
                                        p_t3.movingUP = movingUP;
                                    }

                                    p_t3.position = p_t3_p;
                                    p_t3.onTop = true;
                                    pipes.Add(p_t3);

                                    //bot
                                    Pipe p_b3 = new Pipe();
                                    if (players[0].score < MaxDemoPoints)
                                    {
                                        p_b3.length = (int)Pipe_Bottom_Set_Easy_3[currentPipeArrayPosition];
                                    }
                                    else
                                    {
                                        p_b3.length = (int)Pipe_Bottom_Set_3[currentPipeArrayPosition];
                                    }

                                    if (moving == true)
                                    {
                                        p_b3.moving = true;
                                        p_b3.movingUP = movingUP;
                                    }
                                    Vector2 p_b3_p = new Vector2(pipes[5].position.X + 448, 720 - p_b3.length);
                                    p_b3.position = p_b3_p;
                                    pipes.Add(p_b3);

                                    currentPipeArrayPosition++;
                                    if (currentPipeArrayPosition > 4)
                                        currentPipeArrayPosition = random.Next(3);
                                    break;
                            }
                        }
                    }

                        #endregion
                        // Start pauses on its press edge and returns immediately, so nothing else
                        // in Update runs for this frame, including base.Update.
                        GamePadButtons gp = currentGamePadState[0].Buttons;
                        if (gp.Start == ButtonState.Pressed &&
                            lastGamePadState[0].Buttons.Start == ButtonState.Released)
                        {
                            if (SoundON)
                                Sounds.PlaySound("ButtonCancel");
                            currentGameState = gameState.pauseGame;
                            return;
                        }

                        // Checks for an uncrashed active slot 0: a lost pad pauses, the trial
                        // limit ends the run, and touching the floor crashes it.
                        if (players[0].active && !players[0].crashed)
                        {
                            if (!currentGamePadState[0].IsConnected)
                            {
                                currentGameState = gameState.pauseGame;
                            }
                            // A trial run stops once slot 0 reaches MaxDemoPoints, switching to
                            // menu music and the demo limit screen.
                            if (Guide.IsTrialMode &&
                                players[0].score >= MaxDemoPoints)
                            {
                                MusicReady = false;
                                MusicPlaying = false;

                                if (MusicON)
                                {
                                    currentSong = "Music\\MainMenu";

                                    MediaPlayer.Volume = MusicVolume * 0.1f;
                                    BackgroundMusic = Content.Load<Song>(currentSong);
                                    MediaPlayer.Play(BackgroundMusic);
                                    MediaPlayer.IsRepeating = true;

                                    MusicReady = true;
                                }
                                currentGameState = gameState.demoLimitMenu;
                            }


                            // Height is clamped to 0 by UpdateAvatarMovement, so <= 0 means the
                            // avatar has reached the floor.
                            if (players[0].height <= 0)
                            {
                                if (SoundON)
                                    Sounds.PlaySound("SmashPipe");

                                // A floor crash parks the crash point off screen and also clears
                                // active; Draw shows the burst only for crashed slots that are
                                // still active.
                                players[0].crashLocation = new Vector2(-256, -256);
                                players[0].crashScale = 1;
                                players[0].crashed = true;
                                players[0].active = false;
                                break;
                            }
                        }
                        else
                        {
                            // This branch runs for any slot that is crashed or inactive. Once
                            // crashTimer reaches 1 and position.Y is at or below 0, the crash
                            // state closes and the slot is deactivated.
                            if (players[0].crashTimer >= 1 && players[0].position.Y <= 0)
                            {
                                players[0].crashScale = 1;
                                players[0].crashTimer = 0;
                                players[0].newBest = false;
                                players[0].active = false;
                            }
                            else
                            {
                                // crashTimer grows by 2.5 a second, so the burst scale falls from
                                // 1 to 0 in 0.4 seconds; the first frame it goes below 0 it is
                                // pinned to 0 and marked done.
                                players[0].crashScale = 1 - players[0].crashTimer;

                                if (players[0].crashScale < 0)
                                {
                                    players[0].crashScale = 0;
                                    players[0].didCrashAnimation = true;
                                }

                                players[0].crashTimer += 2.50f * elapsed;
                            }
                        }




                        // Slot 1 follows the same rules as slot 0 but has no trial cut-off of its
                        // own.
                        if (players[1].active && !players[1].crashed)
                        {

                            if (!currentGamePadState[1].IsConnected)
                            {
                                currentGameState = gameState.pauseGame;
                            }

                            if (players[1].height <= 0)
                            {
                                if (SoundON)
                                    Sounds.PlaySound("SmashPipe");

                                players[1].crashLocation = new Vector2(-256, -256);
                                players[1].crashScale = 1;
                                players[1].crashed = true;
                                players[1].active = false;
                                break;
                            }
                        }
                        else
                        {
                            if (players[1].crashTimer >= 1 && players[1].position.Y <= 0)
                            {
                                players[1].crashScale = 1;
                                players[1].crashTimer = 0;
                                players[1].newBest = false;
                                players[1].active = false;
                            }
                            else
                            {
                                players[1].crashScale = 1 - players[1].crashTimer;

                                if (players[1].crashScale < 0)
                                {
                                    players[1].crashScale = 0;
                                    players[1].didCrashAnimation = true;
                                }

                                players[1].crashTimer += 2.50f * elapsed;
                            }
                        }

                        // && binds tighter than ||, so this reads as either a single run whose
                        // slot 0 has crashed, with no local score load pending, or a multiplayer
                        // run in which both slots have crashed. position.Y must also be at or
                        // below 0 for each crashed slot.
                        if (LocalScoreLoadRequested == false && multiplayer == false && players[0].crashed == true &&
                            players[0].position.Y <= 0 ||
                            multiplayer == true && players[0].crashed == true &&
                            players[0].position.Y <= 0 && players[1].crashed == true && players[1].position.Y <= 0)
                        {
                            // Clearing ScoreSaved makes the game over screen request a new online
                            // save before it accepts input.
                            ScoreSaved = false;
                            MusicReady = false;
                            MusicPlaying = false;

                            if (MusicON)
                            {
                                currentSong = "Music\\GameOver";

                                MediaPlayer.Volume = MusicVolume * 0.1f;
                                BackgroundMusic = Content.Load<Song>(currentSong);
                                MediaPlayer.Play(BackgroundMusic);
                                MediaPlayer.IsRepeating = true;

                                MusicReady = true;
                            }
                            currentGameState = gameState.gameoverMenu;
                        }


                        // Avatar physics and the camera are updated after the pipes, so a crash
                        // found this frame already stops flaps in UpdateAvatarMovement.
                        HandleAvatarInput(gameTime);
                        HandleCameraInput();

                        // Only Walk loops; any other clip plays once, and when its position
                        // reaches its length the slot goes back to Fly.
                        bool loopAnimation = (players[0].currentType == AnimationType.Walk);
                        players[0].animations[(int)players[0].currentType].Update(gameTime.ElapsedGameTime, loopAnimation); //Starts the animation
                        if (!loopAnimation && players[0].animations[(int)players[0].currentType].CurrentPosition ==
                            players[0].animations[(int)players[0].currentType].Length)
                        {
                            PlayRandomIdle(0);
                        }
                        // Slot 1's animation advances only while that slot is active.
                        if (players[1].active)
                        {
                            loopAnimation = (players[1].currentType == AnimationType.Walk);
                            players[1].animations[(int)players[1].currentType].Update(gameTime.ElapsedGameTime, loopAnimation); //Starts the animation
                            if (!loopAnimation && players[1].animations[(int)players[1].currentType].CurrentPosition ==
                                players[1].animations[(int)players[1].currentType].Length)
                            {
                                PlayRandomIdle(1);
                            }
                        }
                    

                    break;
                // Menu screens scroll the background and delegate input; each handler uses the
                // slot 0 pad states read above.
                case gameState.mainMenu:
                    bg.UpdateX(-(elapsed * 100));
                    UpdateMainMenuInput(gameTime);
                    break;
                case gameState.multiplayerMenu:
                    bg.UpdateX(-(elapsed * 100));
                    UpdateMultiplayerMenuInput(gameTime);
                    break;
                case gameState.controllingPlayerMenu:
                    bg.UpdateX(-(elapsed * 100));
                    UpdateControllingPlayerMenuInput(gameTime);
                    break;

                case gameState.highscoreMenu:
                    bg.UpdateX(-(elapsed * 100));
                    UpdateHighscoreMenuInput(gameTime);
                    break;

                // On the get-ready screen the avatar physics run but flaps and falling are gated
                // on the ingame state, so the avatar stays at its reset height until A starts the
                // run.
                case gameState.getreadyMenu:
                    elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    bg.UpdateX(-(elapsed * 100));
                    HandleAvatarInput(gameTime);
                    HandleCameraInput();
                    UpdateGetReadyMenuInput(gameTime);
                    break;
                case gameState.gameoverMenu:
                    UpdateGameOverMenuInput(gameTime);
                    break;
                // Confirming a score reset is ignored in trial mode. After clearing, the component
                // is updated until its save finishes, the list is rebuilt, and a save request is
                // raised before returning to the list.
                case gameState.confirmScoreReset:
                    if (currentGamePadState[0].Buttons.A == ButtonState.Pressed &&
                        lastGamePadState[0].Buttons.A == ButtonState.Released && !Guide.IsTrialMode)
                    {
                        if (SoundON)
                            Sounds.PlaySound("ButtonClick");
                        hsc_.ClearHighscores();
                        // Spins the component's Update on this thread until it no longer has a
                        // save scheduled.
                        while(hsc_.SaveSoon)
                            hsc_.Update(gameTime);
                        Rebuild();
                        ScoreSaveRequested = true;
                        currentGameState = gameState.highscoreMenu;
                    }
                    // B or Back leaves the confirmation screen without touching the scores.
                    if (currentGamePadState[0].Buttons.B == ButtonState.Pressed &&
                        lastGamePadState[0].Buttons.B == ButtonState.Released ||
                        currentGamePadState[0].Buttons.Back == ButtonState.Pressed &&
                        lastGamePadState[0].Buttons.Back == ButtonState.Released)
                    {
                        if (SoundON)
                            Sounds.PlaySound("ButtonClick");
                        currentGameState = gameState.highscoreMenu;
                    }

                    break;
                case gameState.sellScreen:
                    bg.UpdateX(-(elapsed * 100));
                    UpdateSellScreenMenuInput(gameTime);
                    break;
                case gameState.demoLimitMenu:
                    bg.UpdateX(-(elapsed * 100));
                    UpdateDemoLimitScreenMenuInput(gameTime);
                    break;
                case gameState.multiplayerSellScreen:
                    bg.UpdateX(-(elapsed * 100));
                    UpdateMultiplayerSellScreenMenuInput(gameTime);
                    break;
                case gameState.pauseGame:
                    UpdatePauseMenuInput(gameTime);
                    break;
                case gameState.settingsMenu:
                    bg.UpdateX(-(elapsed * 100));
                    UpdateSettingsMenuInput(gameTime);
                    break;
            }
                // Components, including the storage manager and highscore component, are updated
                // here after the game's own logic.
                base.Update(gameTime);
            }

        #region scoreboard
        /// <summary>
        /// The first call creates the text manager and highscore component and subscribes to list
        /// changes. Later calls remove the handler before adding it again; delegates with the same
        /// target and method compare equal, so repeated calls keep exactly one subscription.
        /// </summary>
        public void InitOnlineHighscores()
        {
            if (hsc_ == null)
            {
                Components.Add(new TextManager(this));
                hsc_ = new HighscoreComponent(this, null, "FlappyAvatar");
                Components.Add(hsc_);//Makes sure that we have highscores displayed.
                hsc_.HighscoresChanged += new HighscoresChanged(hsc_HighscoresChanged);//This event catches us when we receive new highscores! :D!
            }
            else
            {
                hsc_.HighscoresChanged -= new HighscoresChanged(hsc_HighscoresChanged);
                hsc_.HighscoresChanged += new HighscoresChanged(hsc_HighscoresChanged);//This event catches us when we receive new highscores! :D!
            }
        }

        /// <summary>
        /// Rebuilds the on-screen highscore lines. It disposes the previous Text objects, fetches
        /// up to 100 entries, either global or filtered to slot 0's pad, and creates one line each.
        /// TextManager.Global and hsc_ must already exist, which InitOnlineHighscores ensures on
        /// the Update path.
        /// </summary>
        void Rebuild()
        {
            // Clean up
            offsetY = 0;
            // data_ is null only before the first rebuild, when instructions_ is also unset; the
            // null check inside the loop skips array slots beyond the last entry.
            if (data_ != null)
            {
                foreach (Text text in data_)
                {
                    if (text != null)
                    {
                        text.Dispose();
                    }
                }
                instructions_.Dispose();
            }

            // Room for 100 lines matches the 100-entry buffer filled below.
            data_ = new Text[100];

            // The header follows showingOwn_, which the highscore screen's A button toggles.
            instructions_ = TextManager.Global.NewText(showingOwn_ ? "Local highscores" : "Global highscores", new Vector2(150, 150));
            instructions_.Visible = true;
            // Build list
            Highscore[] hsvec = new Highscore[100];
            int num;
            // The personal list is filtered to slot 0's pad with the GENERAL type; num is the
            // number of entries actually filled.
            if (showingOwn_)
                num = hsc_.GetHighscores(hsvec, controllingPlayer[0], HighscoreType.GENERAL);
            else
                num = hsc_.GetHighscores(hsvec);
            // Entries whose gamer name matches slot 0's name are drawn in yellow, and all others
            // in white.
            string us = HighscoreComponent.NameFromPlayer((controllingPlayer[0]));
            // Each line is "gamer - score  (when message)" at x 150; line i sits at y = 250 + 30 *
            // i, so the fourth entry is at 340.
            for (int i = 0; i != num; ++i)
            {
                data_[i] = TextManager.Global.NewText(String.Format("{0} - {1}  ({2} {3})" 
                    ,hsvec[i].Gamer, hsvec[i].Score, hsvec[i].When, hsvec[i].Message  )
                    , new Vector2(150, 250 + i * 30), hsvec[i].Gamer == us ? Color.Yellow : Color.White, LeaderboardFont);
                data_[i].Visible = true;
            }
        }
        /// <summary>
        /// Handler attached by InitOnlineHighscores; it ignores highestScore and rebuilds the whole
        /// list.
        /// </summary>
        void hsc_HighscoresChanged(HighscoreComponent sender, Highscore highestScore)
        {
            Rebuild(); //Simple case, we re-do the entire thang tbh
        }
        /// <summary>
        /// Returns true for HighscoreComponent instances, including subclasses, so it can serve as
        /// a component filter.
        /// </summary>
        protected static bool FilterHighscore(IGameComponent gc)
        {
            return gc is HighscoreComponent;
        }
        /// <summary>
        /// Scans the signed-in gamers for the given pad and returns that gamertag, or
        /// "*Not_Signed_In*" when the pad has nobody signed in.
        /// </summary>
        public static string NameFromPlayer(PlayerIndex player)
        {
            string us = "*Not_Signed_In*";
            foreach (SignedInGamer sg in Gamer.SignedInGamers)
            {
                if (sg.PlayerIndex == player)
                {
                    us = sg.Gamertag;
                    break;
                }
            }
            return us;
        }

        /// <summary>
        /// Returns false when no gamer is on the pad or the gamer is signed in only locally;
        /// otherwise it returns true.
        /// </summary>
        public static bool CanPlayerViewLiveScores(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
                return false;
            if (!gamer.IsSignedInToLive)
                return false;
            return true;
        }

        /// <summary>
        /// Requires the same signed-in Live gamer as above, and in addition the
        /// AllowPurchaseContent privilege.
        /// </summary>
        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
                return false;
            if (!gamer.IsSignedInToLive)
                return false;
            return gamer.Privileges.AllowPurchaseContent;
        }

        #endregion

        /// <summary>
        /// Polls all four pads and gives the menu to the first one, by pad order, whose A goes from
        /// released to pressed. It sets slot 0's name and avatar, opens storage the first time,
        /// resets the run and moves to the main menu.
        /// </summary>
        void UpdateControllingPlayerMenuInput(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The return after a pick ends the loop, so higher-numbered pads are not polled again
            // on that frame.
            for(int i = 0; i < 4; i++)
            {
                previousGamepadState[i] = currentGamepadState[i];
                currentGamepadState[i] = GamePad.GetState((PlayerIndex)i); //We just change ONE player's name. not 2.
                if (currentGamepadState[i].Buttons.A == ButtonState.Pressed)
                {
                    if (previousGamepadState[i].Buttons.A == ButtonState.Released)
                    {
                        //Select the player
                        if (SoundON)
                            Sounds.PlaySound("ButtonClick");

                        // The chosen pad becomes slot 0 for every later screen, score file and
                        // highscore lookup.
                        controllingPlayer[0] = (PlayerIndex)i;
                        if (Gamer.SignedInGamers[controllingPlayer[0]] != null) //If the player is equal to the signed in gamer
                        {
                            playerName[(int)controllingPlayer[0]] = Gamer.SignedInGamers[controllingPlayer[0]].Gamertag; //Display Gamertag instead of "Player1, Player2(...)"

                            LoadAvatar(Gamer.SignedInGamers[controllingPlayer[0]], 0);
                        }
                        else
                        {
                            playerName[(int)controllingPlayer[0]] = String.Format("Player{0}", i + 1);
                            LoadRandomAvatar(0);
                        }

                        // Storage is opened only once per session. The DeviceSelected callback
                        // raises all three load flags, so settings, local best and online scores
                        // are read as soon as a device is picked.
                        if (!storageOpen)
                        {
                            storageOpen = true;
                            storageDeviceManager = new StorageDeviceManager(this);
                            this.Components.Add(storageDeviceManager);
                            storageDeviceManager.DeviceSelectorCanceled += new EventHandler<StorageDeviceEventArgs>(DeviceSelectorCanceled);
                            storageDeviceManager.DeviceDisconnected += new EventHandler<StorageDeviceEventArgs>(DeviceDisconnected);
                            storageDeviceManager.DeviceSelected += delegate(object s, EventArgs e)
                            {
                                storageOpen = true;
                                SettingsLoadRequested = true;
                                LocalScoreLoadRequested = true;
                                ScoreLoadRequested = true;
                            };
                            // Shows the device selector; no storage request can run until it
                            // produces a device.
                            storageDeviceManager.PromptForDevice();
                        }

                        // Bests are zeroed here and reloaded from the new gamer's file when the
                        // local score request runs.
                        ResetEverything();

                        players[0].best = 0;
                        players[1].best = 0;

                        currentMainMenuSelectionIDX = 0;

                        // Pauses the game thread for 300 ms before switching screens.
                        System.Threading.Thread.Sleep(300);

                        currentGameState = gameState.mainMenu;
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Main menu selection: 0 is start, 1 is scores and 2 is multiplayer, matching the outline
        /// Draw uses for each.
        /// </summary>
        private int currentMainMenuSelectionIDX = 0;

        /// <summary>
        /// Latches after the first main menu frame so the local best is requested only once from
        /// here.
        /// </summary>
        bool localScoresLoaded = false;

        /// <summary>
        /// Handles main menu navigation and selection for slot 0's pad and ignores all input while
        /// any storage request is pending. Start and scores sit side by side, with multiplayer
        /// below them.
        /// </summary>
        void UpdateMainMenuInput(GameTime gameTime)
        {
            if(!localScoresLoaded)
            {
                LocalScoreLoadRequested = true;
                localScoresLoaded = true;
            }

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Input is ignored while any settings or local score request is pending, so a run
            // cannot start before its best score is known.
            if (LocalScoreLoadRequested|
                LocalScoreSaveRequested||
                SettingsLoadRequested||
                SettingsSaveRequested)
                return;

            //go right
            if (currentGamePadState[0].DPad.Right == ButtonState.Pressed &&
                lastGamePadState[0].DPad.Right == ButtonState.Released ||
                currentGamePadState[0].ThumbSticks.Left.X > 0 &&
                lastGamePadState[0].ThumbSticks.Left.X <= 0)
            {
                // Right moves only from start to scores. A stick counts as an edge on the frame
                // its X crosses from <= 0 to above 0.
                if (currentMainMenuSelectionIDX == 0)
                {
                    if (SoundON)
                        Sounds.PlaySound("Flap");
                    currentMainMenuSelectionIDX = 1;
                }
            }

            //go left
            if (currentGamePadState[0].DPad.Left == ButtonState.Pressed &&
                lastGamePadState[0].DPad.Left == ButtonState.Released ||
                currentGamePadState[0].ThumbSticks.Left.X < 0 &&
                lastGamePadState[0].ThumbSticks.Left.X >= 0)
            {
                if (currentMainMenuSelectionIDX == 1)
                {
                    if (SoundON)
                        Sounds.PlaySound("Flap");
                    currentMainMenuSelectionIDX = 0;
                }
            }

            //go down
            if (currentGamePadState[0].DPad.Down == ButtonState.Pressed &&
                lastGamePadState[0].DPad.Down == ButtonState.Released ||
                currentGamePadState[0].ThumbSticks.Left.Y < 0 &&
                lastGamePadState[0].ThumbSticks.Left.Y >= 0)
            {
                // Down from either top item selects multiplayer, and up from multiplayer returns
                // to start.
                if (currentMainMenuSelectionIDX == 1 ||
                    currentMainMenuSelectionIDX == 0)
                {
                    if (SoundON)
                        Sounds.PlaySound("Flap");
                    currentMainMenuSelectionIDX = 2;
                }
            }

            //go up
            if (currentGamePadState[0].DPad.Up == ButtonState.Pressed &&
                lastGamePadState[0].DPad.Up == ButtonState.Released ||
                currentGamePadState[0].ThumbSticks.Left.Y > 0 &&
                lastGamePadState[0].ThumbSticks.Left.Y <= 0)
            {
                if (currentMainMenuSelectionIDX == 2)
                {
                    if (SoundON)
                        Sounds.PlaySound("Flap");
                    currentMainMenuSelectionIDX = 0;
                }
            }


            // Back returns to pad selection, where a different pad can take over.
            if (currentGamePadState[0].Buttons.Back == ButtonState.Pressed &&
            lastGamePadState[0].Buttons.Back == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonCancel");
                currentGameState = gameState.controllingPlayerMenu;
            }

            if (currentGamePadState[0].Buttons.A == ButtonState.Pressed &&
            lastGamePadState[0].Buttons.A == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonClick");

                // Both score loads are requested on any selection, so the list and best are fresh
                // for whatever follows.
                ScoreLoadRequested = true;
                LocalScoreLoadRequested = true;

                switch (currentMainMenuSelectionIDX)
                {
                    // Single player drops slot 1 if it was active, resets the run and activates
                    // slot 0 before loading its avatar, because avatar loads only build renderers
                    // for active slots.
                    case 0:
                        multiplayer = false;
                        if(players[1].active)
                        {
                            players[1].active = false;
                            UnloadAvatar(1);
                        }
                        ResetEverything();
                        players[0].active = true;

                        MusicReady = false;
                        MusicPlaying = false;

                        if (MusicON)
                        {
                            currentSong = "Music\\Gameplay";

                            MediaPlayer.Volume = MusicVolume * 0.1f;
                            BackgroundMusic = Content.Load<Song>(currentSong);
                            MediaPlayer.Play(BackgroundMusic);
                            MediaPlayer.IsRepeating = true;

                            MusicReady = true;
                        }

                        // Unlike the pad-selection screen, the fallback name here is always
                        // "Player1", whatever pad slot 0 uses.
                        if (Gamer.SignedInGamers[controllingPlayer[0]] != null) //If the player is equal to the signed in gamer
                        {
                            playerName[(int)controllingPlayer[0]] = Gamer.SignedInGamers[controllingPlayer[0]].Gamertag; //Display Gamertag instead of "Player1, Player2(...)"

                            LoadAvatar(Gamer.SignedInGamers[controllingPlayer[0]], 0);
                        }
                        else
                        {
                            playerName[(int)controllingPlayer[0]] = String.Format("Player{0}", 1);
                            LoadRandomAvatar(0);
                        }

                        
                        PlayRandomIdle(0);
                        // The projection is set again because renderers created later copy it.
                        players[0].projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), GraphicsDevice.Viewport.AspectRatio, 0.01f, 200f);
                        players[0].world = Matrix.Identity;

                        currentGameState = gameState.getreadyMenu;
                        break;

                    // In a full game the scores choice plays scoreboard music, refreshes Live
                    // access and opens the list; a trial shows the sell screen instead.
                    case 1:
                        if (!Guide.IsTrialMode)
                        {
                            MusicReady = false;
                            MusicPlaying = false;

                            if (MusicON)
                            {
                                currentSong = "Music\\Scoreboard";

                                MediaPlayer.Volume = MusicVolume * 0.1f;
                                BackgroundMusic = Content.Load<Song>(currentSong);
                                MediaPlayer.Play(BackgroundMusic);
                                MediaPlayer.IsRepeating = true;

                                MusicReady = true;
                            }
                            canViewGlobalScores = CanPlayerViewLiveScores(controllingPlayer[0]);
                            currentGameState = gameState.highscoreMenu;
                        }
                        else
                        {
                            currentGameState = gameState.sellScreen;
                        }
                        break;

                    // Multiplayer is set even in trial mode, where only the multiplayer sell
                    // screen follows. In a full game both avatars are dropped and the run reset,
                    // leaving both slots inactive until their pads join in the lobby.
                    case 2:
                        multiplayer = true;
                        if (Guide.IsTrialMode)
                        {
                            currentGameState = gameState.multiplayerSellScreen;
                        }
                        else
                        {
                            UnloadAvatar(0);
                            UnloadAvatar(1);
                            ResetEverything();
                            currentGameState = gameState.multiplayerMenu;
                        }
                        break;
                }
            }
            if (currentGamePadState[0].Buttons.A == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.A == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonClick");
            }
            if (currentGamePadState[0].Buttons.B == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.B == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonClick");
            }

            // Y opens settings and records the main menu as the screen to return to.
            if (currentGamePadState[0].Buttons.Y == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.Y == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonClick");
                previousGameState = currentGameState;
                currentGameState = gameState.settingsMenu;
            }


            // X opens the sell screen only in a trial.
            if (Guide.IsTrialMode)
            {
                if (currentGamePadState[0].Buttons.X == ButtonState.Pressed)
                {
                    if (lastGamePadState[0].Buttons.X == ButtonState.Released)
                    {
                        currentGameState = gameState.sellScreen;
                    }
                }
            }
        }


        /// <summary>
        /// Runs the multiplayer lobby. Slot 0's pad joins slot 0, and any other pad joins slot 1
        /// and becomes controllingPlayer[1]. Start begins only once both slots are active. Each
        /// frame it also places the two avatars and advances their looping animations.
        /// </summary>
        void UpdateMultiplayerMenuInput(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Back returns to the main menu without deactivating either slot.
            if (currentGamePadState[0].Buttons.Back == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.Back == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonCancel");
                currentGameState = gameState.mainMenu;
            }


            // Start from slot 0's pad needs both slots active; the run begins from the get-ready
            // screen with gameplay music.
            if (currentGamePadState[0].Buttons.Start == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.Start == ButtonState.Released &&
                players[0].active && players[1].active)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonClick");

                players[0].active = true;
                players[1].active = true;

                MusicReady = false;
                MusicPlaying = false;

                if (MusicON)
                {
                    currentSong = "Music\\Gameplay";

                    MediaPlayer.Volume = MusicVolume * 0.1f;
                    BackgroundMusic = Content.Load<Song>(currentSong);
                    MediaPlayer.Play(BackgroundMusic);
                    MediaPlayer.IsRepeating = true;

                    MusicReady = true;
                }

                currentGameState = gameState.getreadyMenu;
            }

            // Polls every pad by number, and the break after a join stops polling the rest for
            // that frame.
            for (int i = 0; i < 4; i++)
            {
                previousGamepadState[i] = currentGamepadState[i];
                currentGamepadState[i] = GamePad.GetState((PlayerIndex)i); //We just change ONE player's name. not 2.
                if (i == (int)controllingPlayer[0])
                { //P1
                    if (currentGamepadState[i].Buttons.A == ButtonState.Pressed)
                    {
                        if (previousGamepadState[i].Buttons.A == ButtonState.Released &&
                            players[0].active == false)
                        {
                            //Select the player
                            if (SoundON)
                                Sounds.PlaySound("ButtonClick");

                            // The slot is marked active before loading its avatar, so the renderer
                            // is built.
                            players[0].active = true;
                            if (Gamer.SignedInGamers[controllingPlayer[0]] != null) //If the player is equal to the signed in gamer
                            {
                                playerName[(int)controllingPlayer[0]] = Gamer.SignedInGamers[controllingPlayer[0]].Gamertag; //Display Gamertag instead of "Player1, Player2(...)"

                                LoadAvatar(Gamer.SignedInGamers[controllingPlayer[0]], 0);
                            }
                            else
                            {
                                playerName[(int)controllingPlayer[0]] = String.Format("Player{0}", 1);
                                LoadRandomAvatar(0);
                            }
                            PlayAnimation(AnimationType.Idle2, 0);
                            break;
                        }
                    }
                }
                // Any pad other than slot 0's can join as slot 1, but only while slot 1 is still
                // inactive.
                if (i != (int)controllingPlayer[0])
                { //Check others too!
                    if (currentGamepadState[i].Buttons.A == ButtonState.Pressed)
                    {
                        if (previousGamepadState[i].Buttons.A == ButtonState.Released &&
                            players[1].active == false)
                        {
                            //Select the player
                            if (SoundON)
                                Sounds.PlaySound("ButtonClick");

                            players[1].active = true;
                            controllingPlayer[1] = (PlayerIndex)i;
                            if (Gamer.SignedInGamers[controllingPlayer[1]] != null) //If the player is equal to the signed in gamer
                            {
                                playerName[(int)controllingPlayer[1]] = Gamer.SignedInGamers[controllingPlayer[1]].Gamertag; //Display Gamertag instead of "Player1, Player2(...)"

                                LoadAvatar(Gamer.SignedInGamers[controllingPlayer[1]], 1);
                            }
                            else
                            {
                                playerName[(int)controllingPlayer[1]] = String.Format("Player{0}", 2);
                                LoadRandomAvatar(1);
                            }

                            // A join requests the local score load, which in multiplayer also
                            // fills slot 1's best from its own file.
                            LocalScoreLoadRequested = true;

                            PlayAnimation(AnimationType.Idle2, 1);
                            break;
                        }
                    }
                }
            }

            // Lobby placement puts slot 0 at (2.25, 1.85, 0) and slot 1 at (-3.75, 1.75, 0).
            if (players[0].active)
            {
                if (players[0].avatarRenderer != null && players[0].avatarRenderer.State == AvatarRendererState.Ready)
                {
                    Vector3 pos;
                    pos = new Vector3(2.25f, 1.85f, 0);

                    // With every rotation at 0 degrees and scale 1, this is a plain translation to
                    // pos.
                    Matrix a1 =
                        Matrix.CreateRotationX(MathHelper.ToRadians(0)) *
                        Matrix.CreateRotationY(MathHelper.ToRadians(0)) *
                        Matrix.CreateRotationZ(MathHelper.ToRadians(0)) *
                        Matrix.CreateScale(1) *
                        Matrix.CreateTranslation(pos) *
                        Matrix.Identity; 

                    players[0].avatarRenderer.World = a1;
                }
            }
            if (players[1].active)
            {
                if (players[1].avatarRenderer != null && players[1].avatarRenderer.State == AvatarRendererState.Ready)
                {
                    Vector3 pos;
                    pos = new Vector3(-3.75f, 1.75f, 0);

                    Matrix a1 =
                        Matrix.CreateRotationX(MathHelper.ToRadians(0)) *
                        Matrix.CreateRotationY(MathHelper.ToRadians(0)) *
                        Matrix.CreateRotationZ(MathHelper.ToRadians(0)) *
                        Matrix.CreateScale(1) *
                        Matrix.CreateTranslation(pos) *
                        Matrix.Identity;

                    players[1].avatarRenderer.World = a1;
                }
            }


            // The camera and looping animations run only for active slots.
            HandleCameraInput();

            if (players[0].active)
            {
                players[0].animations[(int)players[0].currentType].Update(gameTime.ElapsedGameTime, true); //Starts the animation

            }
            if (players[1].active)
            {
                players[1].animations[(int)players[1].currentType].Update(gameTime.ElapsedGameTime, true); //Starts the animation

            }
        }

        /// <summary>
        /// Handles the settings screen. Vertical edges switch the selected slider, horizontal edges
        /// move it by one within 0..10, and B requests a save and returns to the screen the menu
        /// was opened from.
        /// </summary>
        void UpdateSettingsMenuInput(GameTime gameTime)
        {
            // Any vertical edge, up or down, on the d-pad or stick, toggles between the music and
            // sound sliders.
            if (currentGamePadState[0].DPad.Up == ButtonState.Pressed &&
            lastGamePadState[0].DPad.Up == ButtonState.Released ||
            currentGamePadState[0].DPad.Down == ButtonState.Pressed &&
            lastGamePadState[0].DPad.Down == ButtonState.Released ||
            currentGamePadState[0].ThumbSticks.Left.Y < 0 &&
            lastGamePadState[0].ThumbSticks.Left.Y >= 0 ||
            currentGamePadState[0].ThumbSticks.Left.Y > 0 &&
            lastGamePadState[0].ThumbSticks.Left.Y <= 0)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonClick");
                // True means the music slider is selected and false the sound slider.
                musicVolumeSelected = !musicVolumeSelected;
            }

            // Right raises the selected volume by one and clamps it, so 10 stays 10; music volume
            // goes to MediaPlayer at once.
            if (currentGamePadState[0].DPad.Right == ButtonState.Pressed &&
            lastGamePadState[0].DPad.Right == ButtonState.Released ||
            currentGamePadState[0].ThumbSticks.Left.X > 0 &&
            lastGamePadState[0].ThumbSticks.Left.X <= 0)
            {
                if (musicVolumeSelected)
                {
                    MusicVolume++;
                    MusicVolume = (int)MathHelper.Clamp(MusicVolume, 0, 10);
                    MediaPlayer.Volume = MusicVolume * 0.1f;
                }
                else
                {
                    SoundVolume++;
                    SoundVolume = (int)MathHelper.Clamp(SoundVolume, 0, 10);
                }
                if (SoundON)
                    Sounds.PlaySound("ButtonCancel");
            }

            if (currentGamePadState[0].DPad.Left == ButtonState.Pressed &&
            lastGamePadState[0].DPad.Left == ButtonState.Released ||
            currentGamePadState[0].ThumbSticks.Left.X < 0 &&
            lastGamePadState[0].ThumbSticks.Left.X >= 0)
            {
                if (musicVolumeSelected)
                {
                    MusicVolume--;
                    MusicVolume = (int)MathHelper.Clamp(MusicVolume, 0, 10);
                    MediaPlayer.Volume = MusicVolume * 0.1f;
                }
                else
                {
                    SoundVolume--;
                    SoundVolume = (int)MathHelper.Clamp(SoundVolume, 0, 10);
                }
                if (SoundON)
                    Sounds.PlaySound("ButtonCancel");
            }



            // Leaving settings always requests a save. Update then saves and raises a reload.
            if (currentGamePadState[0].Buttons.B == ButtonState.Pressed)
            {
                if (lastGamePadState[0].Buttons.B == ButtonState.Released)
                {
                    SettingsSaveRequested = true;
                    if (SoundON)
                        Sounds.PlaySound("ButtonCancel");


                    // Returning to the main menu restarts its song at the new volume; returning to
                    // pause leaves the music as it was.
                    switch (previousGameState)
                    {
                        case gameState.mainMenu:
                            MusicReady = false;
                            MusicPlaying = false;

                            if (MusicON)
                            {
                                currentSong = "Music\\MainMenu";

                                MediaPlayer.Volume = MusicVolume * 0.1f;
                                BackgroundMusic = Content.Load<Song>(currentSong);
                                MediaPlayer.Play(BackgroundMusic);
                                MediaPlayer.IsRepeating = true;

                                MusicReady = true;
                            }

                            currentGameState = gameState.mainMenu; 
                            break;
                        case gameState.pauseGame:
                            currentGameState = gameState.pauseGame; 
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Start resumes play. Back abandons the run for the main menu, without saving any score. Y
        /// opens settings and remembers the pause screen as the way back.
        /// </summary>
        void UpdatePauseMenuInput(GameTime gameTime)
        {
            if (currentGamePadState[0].Buttons.Start == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.Start == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonClick");
                currentGameState = gameState.ingame;
            }

            if (currentGamePadState[0].Buttons.Back == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.Back == ButtonState.Released)
            {

                if (SoundON)
                    Sounds.PlaySound("ButtonCancel");

                MusicReady = false;
                MusicPlaying = false;

                if (MusicON)
                {
                    currentSong = "Music\\MainMenu";

                    MediaPlayer.Volume = MusicVolume * 0.1f;
                    BackgroundMusic = Content.Load<Song>(currentSong);
                    MediaPlayer.Play(BackgroundMusic);
                    MediaPlayer.IsRepeating = true;

                    MusicReady = true;
                }

                currentGameState = gameState.mainMenu;
            }

            if (currentGamePadState[0].Buttons.Y == ButtonState.Pressed)
            {
                if (lastGamePadState[0].Buttons.Y == ButtonState.Released)
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonClick");
                    previousGameState = currentGameState;
                    currentGameState = gameState.settingsMenu;
                }
            }
        }



        /// <summary>
        /// A starts the run only when slot 0's avatar renderer is ready and no local score request
        /// is pending, so the best score shown at game over is already loaded.
        /// </summary>
        void UpdateGetReadyMenuInput(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            bool loadSettings = false;

            if (currentGamePadState[0].Buttons.A == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.A == ButtonState.Released)
            {
                if (players[0].avatarRenderer != null && players[0].avatarRenderer.State == AvatarRendererState.Ready || loadSettings == true) //if the avatar is ready... go to ingame and play !
                    if (!LocalScoreSaveRequested &&
                        !LocalScoreLoadRequested)
                    {
                        if (SoundON)
                            Sounds.PlaySound("ButtonClick");
                        currentGameState = gameState.ingame;
                    }
            }
        }

        /// <summary>
        /// Handles the highscore screen. B returns to the main menu with its music, A toggles local
        /// and global lists, X reloads, Y asks to reset, and the stick or d-pad scrolls.
        /// </summary>
        void UpdateHighscoreMenuInput(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            #region games used in gameoverscreen
            // B leaves the list for the main menu and switches back to the menu song.
            if (currentGamePadState[0].Buttons.B == ButtonState.Pressed &&
                        lastGamePadState[0].Buttons.B == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonCancel");
                MusicReady = false;
                MusicPlaying = false;

                if (MusicON)
                {
                    currentSong = "Music\\MainMenu";

                    MediaPlayer.Volume = MusicVolume * 0.1f;
                    BackgroundMusic = Content.Load<Song>(currentSong);
                    MediaPlayer.Play(BackgroundMusic);
                    MediaPlayer.IsRepeating = true;

                    MusicReady = true;
                }
                currentGameState = gameState.mainMenu;
            }
            #endregion

            #region scoreboard
            // A flips between local and global and rebuilds the list at once; the raised load flag
            // then refreshes it from the component.
            if (currentGamePadState[0].Buttons.A == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.A == ButtonState.Released)
            {
                if (SoundON)
                    Sounds.PlaySound("ButtonClick");
                ScoreLoadRequested = true;
                showingOwn_ = !showingOwn_; // :) Handy switch... Toggles us between global and personal scores
                Rebuild(); // Rebuild is a little cheesy, but it does the job
            }

            // X only requests a reload, and the Guide check keeps it from firing over a system
            // overlay.
            if(currentGamePadState[0].Buttons.X == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.X == ButtonState.Released)
            {
                if(!Guide.IsVisible)
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonClick");
                    ScoreLoadRequested = true;

                }
            }
            // Y leads to the confirmation screen; nothing is cleared until A is pressed there.
            if (currentGamePadState[0].Buttons.Y == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.Y == ButtonState.Released)
            {
                if (!Guide.IsVisible)
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonClick");
                    currentGameState = gameState.confirmScoreReset;
                }
            }

            // Scrolling uses the held state, not an edge, with a 0.2 stick dead zone; it moves
            // menuScrollSpeed * elapsed per frame.
            if (currentGamePadState[0].ThumbSticks.Left.Y < -0.2 || currentGamePadState[0].DPad.Down == ButtonState.Pressed)
            {
                // The lower limit is one line short of the full list, so scrolling stops with the
                // last entry still in view.
                if (offsetY < scoreCount * ScoreFont.LineSpacing - ScoreFont.LineSpacing)
                {
                    offsetY += menuScrollSpeed * elapsed;
                }
                else
                {
                    offsetY = scoreCount * ScoreFont.LineSpacing - ScoreFont.LineSpacing;
                }
            }
            // Scrolling up stops at 0, and any overshoot is snapped back to 0.
            if (currentGamePadState[0].ThumbSticks.Left.Y > 0.2 || currentGamePadState[0].DPad.Up == ButtonState.Pressed)
            {
                if (offsetY > 0)
                {
                    offsetY -= menuScrollSpeed * elapsed;
                }
                else
                {
                    offsetY = 0;
                }
            }
            #endregion
        }


        /// <summary>
        /// Handles the trial sell screen. X either explains that purchases are disabled for the
        /// account or opens the marketplace for slot 0's pad, and in both cases returns to the main
        /// menu with its music; B just returns.
        /// </summary>
        void UpdateSellScreenMenuInput(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            if (currentGamePadState[0].Buttons.X == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.X == ButtonState.Released)
            {
                // The message box runs asynchronously with an empty callback, so the game does not
                // wait for it to close.
                if (!CanPlayerBuyGame(controllingPlayer[0]))
                {
                    Guide.BeginShowMessageBox(
                      "Cannot purchase!",
                      "Purchases are disabled for this account.\nPlease login with a different account.",
                      new string[] { "Ok" }, 0,
                      MessageBoxIcon.Alert,
                      delegate(IAsyncResult ar)
                      { },
                      null);
                    if (SoundON)
                        Sounds.PlaySound("UIerror1");
                }
                else
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonClick");
                    Guide.ShowMarketplace(controllingPlayer[0]);
                }

                // The screen always returns to the main menu after X, whether or not the
                // marketplace opened.
                MusicReady = false;
                MusicPlaying = false;

                if (MusicON)
                {
                    currentSong = "Music\\MainMenu";

                    MediaPlayer.Volume = MusicVolume * 0.1f;
                    BackgroundMusic = Content.Load<Song>(currentSong);
                    MediaPlayer.Play(BackgroundMusic);
                    MediaPlayer.IsRepeating = true;

                    MusicReady = true;
                }

                currentGameState = gameState.mainMenu;
            }

            // B backs out to the main menu with its music.
            if (currentGamePadState[0].Buttons.B == ButtonState.Pressed)
            {
                if (lastGamePadState[0].Buttons.B == ButtonState.Released)
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonCancel");
                    MusicReady = false;
                    MusicPlaying = false;

                    if (MusicON)
                    {
                        currentSong = "Music\\MainMenu";

                        MediaPlayer.Volume = MusicVolume * 0.1f;
                        BackgroundMusic = Content.Load<Song>(currentSong);
                        MediaPlayer.Play(BackgroundMusic);
                        MediaPlayer.IsRepeating = true;

                        MusicReady = true;
                    }
                    currentGameState = gameState.mainMenu;
                }
            }
        }

        /// <summary>
        /// Same purchase flow as the sell screen, reached when a trial run hits the 20-point limit.
        /// </summary>
        void UpdateDemoLimitScreenMenuInput(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (currentGamePadState[0].Buttons.X == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.X == ButtonState.Released)
            {
                if (!CanPlayerBuyGame(controllingPlayer[0]))
                {
                    Guide.BeginShowMessageBox(
                      "Cannot purchase!",
                      "Purchases are disabled for this account.\nPlease login with a different account.",
                      new string[] { "Ok" }, 0,
                      MessageBoxIcon.Alert,
                      delegate(IAsyncResult ar)
                      { },
                      null);
                    if (SoundON)
                        Sounds.PlaySound("UIerror1");
                }
                else
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonClick");
                    Guide.ShowMarketplace(controllingPlayer[0]);
                }

                MusicReady = false;
                MusicPlaying = false;

                if (MusicON)
                {
                    currentSong = "Music\\MainMenu";

                    MediaPlayer.Volume = MusicVolume * 0.1f;
                    BackgroundMusic = Content.Load<Song>(currentSong);
                    MediaPlayer.Play(BackgroundMusic);
                    MediaPlayer.IsRepeating = true;

                    MusicReady = true;
                }

                currentGameState = gameState.mainMenu;
            }

            if (currentGamePadState[0].Buttons.B == ButtonState.Pressed)
            {
                if (lastGamePadState[0].Buttons.B == ButtonState.Released)
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonCancel");
                    MusicReady = false;
                    MusicPlaying = false;

                    if (MusicON)
                    {
                        currentSong = "Music\\MainMenu";

                        MediaPlayer.Volume = MusicVolume * 0.1f;
                        BackgroundMusic = Content.Load<Song>(currentSong);
                        MediaPlayer.Play(BackgroundMusic);
                        MediaPlayer.IsRepeating = true;

                        MusicReady = true;
                    }
                    currentGameState = gameState.mainMenu;
                }
            }
        }

        /// <summary>
        /// Same purchase flow, reached by choosing multiplayer in trial mode.
        /// </summary>
        void UpdateMultiplayerSellScreenMenuInput(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (currentGamePadState[0].Buttons.X == ButtonState.Pressed &&
                lastGamePadState[0].Buttons.X == ButtonState.Released)
            {
                if (!CanPlayerBuyGame(controllingPlayer[0]))
                {
                    Guide.BeginShowMessageBox(
                      "Cannot purchase!",
                      "Purchases are disabled for this account.\nPlease login with a different account.",
                      new string[] { "Ok" }, 0,
                      MessageBoxIcon.Alert,
                      delegate(IAsyncResult ar)
                      { },
                      null);
                    if (SoundON)
                        Sounds.PlaySound("UIerror1");
                }
                else
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonClick");
                    Guide.ShowMarketplace(controllingPlayer[0]);
                }

                MusicReady = false;
                MusicPlaying = false;

                if (MusicON)
                {
                    currentSong = "Music\\MainMenu";

                    MediaPlayer.Volume = MusicVolume * 0.1f;
                    BackgroundMusic = Content.Load<Song>(currentSong);
                    MediaPlayer.Play(BackgroundMusic);
                    MediaPlayer.IsRepeating = true;

                    MusicReady = true;
                }

                currentGameState = gameState.mainMenu;
            }

            if (currentGamePadState[0].Buttons.B == ButtonState.Pressed)
            {
                if (lastGamePadState[0].Buttons.B == ButtonState.Released)
                {
                    if (SoundON)
                        Sounds.PlaySound("ButtonCancel");
                    MusicReady = false;
                    MusicPlaying = false;

                    if (MusicON)
                    {
                        currentSong = "Music\\MainMenu";

                        MediaPlayer.Volume = MusicVolume * 0.1f;
                        BackgroundMusic = Content.Load<Song>(currentSong);
                        MediaPlayer.Play(BackgroundMusic);
                        MediaPlayer.IsRepeating = true;

                        MusicReady = true;
                    }
                    currentGameState = gameState.mainMenu;
                }
            }
        }

        /// <summary>
        /// Runs every frame on the game over screen. In a full game it keeps requesting the online
        /// save until it finishes and records any new best. It accepts A (play again) or B (scores,
        /// or the sell screen in a trial) only when no score request is pending and the save is
        /// done or the game is a trial.
        /// </summary>
        void UpdateGameOverMenuInput(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (!Guide.IsTrialMode)
            {
                // Re-raised every frame until Update marks the score saved.
                if (!ScoreSaved)
                    ScoreSaveRequested = true;

                // Best is updated on the first game over frame, so the test fails on later frames
                // and the new-best flag and local save are raised once.
                if (players[0].score > players[0].best) //if their recent score is higher than their 'best' we have a new best!
                {
                    players[0].newBest = true;
                    players[0].best = players[0].score;
                    LocalScoreSaveRequested = true;
                }

                if (multiplayer)
                {
                    if (players[1].score > players[1].best) //if their recent score is higher than their 'best' we have a new best!
                    {
                        players[1].newBest = true;
                        players[1].best = players[1].score;
                        LocalScoreSaveRequested = true;
                    }
                }
            }
            // Input waits for the online save and the reload that follows it; a trial skips the
            // save and is released through isTrial.
            if (!ScoreSaveRequested &&
                !ScoreLoadRequested)
                if (ScoreSaved || isTrial) //This is the starting triggerpoint. This SHOULD NOT be able to start UNLESS we finished saving the highscores <3 !
                {
                    if (currentGamePadState[0].Buttons.A == ButtonState.Pressed &&
                        lastGamePadState[0].Buttons.A == ButtonState.Released)
                    {
                        // Play again resets the pipes and slots, reactivates the same players and
                        // goes back to the get-ready screen with gameplay music.
                        ResetEverything();
                        players[0].active = true;
                        if (multiplayer)
                            players[1].active = true;

                        MusicReady = false;
                        MusicPlaying = false;

                        if (MusicON)
                        {
                            currentSong = "Music\\Gameplay";

                            MediaPlayer.Volume = MusicVolume * 0.1f;
                            BackgroundMusic = Content.Load<Song>(currentSong);
                            MediaPlayer.Play(BackgroundMusic);
                            MediaPlayer.IsRepeating = true;

                            MusicReady = true;
                        }
                        currentGameState = gameState.getreadyMenu;
                    }

                    // B goes to the scoreboard in a full game and to the sell screen in a trial;
                    // both reset the run first.
                    if (currentGamePadState[0].Buttons.B == ButtonState.Pressed)
                    {
                        if (lastGamePadState[0].Buttons.B == ButtonState.Released)
                        {
                            if (!Guide.IsTrialMode)
                            {
                                MusicReady = false;
                                MusicPlaying = false;

                                if (MusicON)
                                {
                                    currentSong = "Music\\Scoreboard";

                                    MediaPlayer.Volume = MusicVolume * 0.1f;
                                    BackgroundMusic = Content.Load<Song>(currentSong);
                                    MediaPlayer.Play(BackgroundMusic);
                                    MediaPlayer.IsRepeating = true;

                                    MusicReady = true;
                                }

                                ResetEverything();
                                HandleCameraInput();
                                currentGameState = gameState.highscoreMenu;
                            }
                            else
                            {
                                if (SoundON)
                                    Sounds.PlaySound("ButtonClick");

                                MusicReady = false;
                                MusicPlaying = false;

                                if (MusicON)
                                {
                                    currentSong = "Music\\MainMenu";

                                    MediaPlayer.Volume = MusicVolume * 0.1f;
                                    BackgroundMusic = Content.Load<Song>(currentSong);
                                    MediaPlayer.Play(BackgroundMusic);
                                    MediaPlayer.IsRepeating = true;

                                    MusicReady = true;
                                }

                                ResetEverything();
                                HandleCameraInput();
                                currentGameState = gameState.sellScreen;
                            }

                            
                        }
                    }
                }
        }

        /// <summary>
        /// Forwards to UpdateAvatarMovement, which reads flaps and moves both slots.
        /// </summary>
        private void HandleAvatarInput(GameTime gameTime)
        {
            UpdateAvatarMovement(gameTime);
        }

        /// <summary>
        /// Moves each slot's height toward its target and, in play, applies falling, the floor and
        /// tilt easing. A flap sets a new target and tilt. The result is written to the avatar's
        /// world matrix, and projectedPosition is filled from the height.
        /// </summary>
        void UpdateAvatarMovement(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector3 newPos = new Vector3();
            Matrix moveTransform = new Matrix();

            Matrix rotationMatrix = new Matrix();
            Vector4 newPos2 = new Vector4();

            // Slot 0 moves only while active; slot 1's block below runs without an active check.
            if (players[0].active)
            {
                //Determine Height
                newPos = new Vector3(0f, players[0].height, 0);

                // Rising runs on every screen that calls this, at 2.25 units a second toward
                // destHeight.
                if (players[0].height < players[0].destHeight)
                {
                    players[0].height += (gravity / 2) * elapsed;
                }

                // Falling, the floor and tilt apply only in play, so the get-ready screen holds
                // the avatar at its reset height.
                if (currentGameState == gameState.ingame)
                {
                    // On reaching the target, the target drops to 0 and the avatar starts falling
                    // at 3.375 units a second, nose down unless already crashed.
                    if (players[0].height >= players[0].destHeight)
                    {
                        if (!players[0].crashed)
                            players[0].destRotation = -5;
                        players[0].destHeight = 0;
                        players[0].height -= (gravity * .75f) * elapsed;
                    }
                    // The floor at 0 clamps both height and target; Update treats height 0 as a
                    // floor crash.
                    if (players[0].height <= 0)
                    {
                        players[0].height = 0;
                        players[0].destHeight = 0;
                    }

                    // Tilt moves 20 degrees a second toward destRotation, which is +5 after a flap
                    // and -5 while falling.
                    if (players[0].rotation < players[0].destRotation)
                    {
                        players[0].rotation += 20 * elapsed;
                    }

                    if (players[0].rotation > players[0].destRotation)
                    {
                        players[0].rotation -= 20 * elapsed;
                    }
                }

                // A flap needs an uncrashed slot, an A press edge on that slot's pad, and the
                // ingame state.
                if (!players[0].crashed)
                    if (currentGamePadState[0].Buttons.A == ButtonState.Pressed && lastGamePadState[0].Buttons.A == ButtonState.Released)
                    {
                        if (currentGameState == gameState.ingame)
                        {
                            if (SoundON)
                                Sounds.PlaySound("Flap");
                            // From height 3.0 the target becomes 3.7, which the rising rate of
                            // 2.25 a second reaches in about 0.31 seconds before the fall begins.
                            players[0].destHeight = players[0].height + boost;
                            players[0].destHeight = MathHelper.Clamp(players[0].destHeight, MinHeight, MaxHeight);

                            newPos.X = 0;
                            newPos.Y = players[0].position.Y;
                            newPos.Z = 0;

                            PlayAnimation(AnimationType.Flap, 0);
                            players[0].destRotation = 5;
                        }
                    }

              


                #region end it
                // Tilt about X, then the fixed 90 degree turns about Y and Z, then a move to
                // newPos; the order of the multiplication sets the order of these steps.
                moveTransform =
                    Matrix.CreateRotationX(MathHelper.ToRadians(players[0].rotation)) *
                    Matrix.CreateRotationY(MathHelper.ToRadians(90)) *
                    Matrix.CreateRotationZ(MathHelper.ToRadians(90)) *
                    Matrix.CreateScale(1) *
                    Matrix.CreateTranslation(newPos) *
                    Matrix.Identity;
                // A renderer that is still loading is skipped, and it gets its world matrix on a
                // later frame.
                if (players[0].avatarRenderer != null && players[0].avatarRenderer.State == AvatarRendererState.Ready)
                {
                    players[0].avatarRenderer.World = moveTransform;     //Sets the locations of the avatar.
                }

                // Same turns without the tilt. These turns send (0, h, 0) to (-h, 0, 0), and the
                // translation adds (0, h, 0), so the transformed point's Y equals the height.
                rotationMatrix =
                    Matrix.CreateRotationX(MathHelper.ToRadians(0)) *
                    Matrix.CreateRotationY(MathHelper.ToRadians(90)) *
                    Matrix.CreateRotationZ(MathHelper.ToRadians(90)) *
                    Matrix.CreateScale(1) *
                    Matrix.CreateTranslation(newPos) *
                    Matrix.Identity;

                // The Vector3 overload of Transform treats the point as having w = 1, and the
                // division by W keeps the result in plain coordinates.
                newPos2 = new Vector4(newPos, 1);
                Vector4.Transform(ref newPos, ref rotationMatrix, out newPos2);
                newPos2 /= newPos2.W;

                // Y maps height to 720 - 80 * height, so height 5 gives 320, height 0 gives 720
                // and height 8 gives 80.
                players[0].projectedPosition = new Vector2(newPos2.X, 720 - newPos2.Y * 80);
                #endregion
            }


            // Determine the position Player 2
            newPos = new Vector3(0f, players[1].height, 0);

            // Slot 1 follows the same rules as slot 0 and reads the slot 1 pad states, which
            // refresh only while slot 1 is active.
            if (players[1].height < players[1].destHeight)
            {
                players[1].height += (gravity / 2) * elapsed;
            }

            if (currentGameState == gameState.ingame)
            {
                if (players[1].height >= players[1].destHeight)
                {
                    if (!players[1].crashed)
                        players[1].destRotation = -5;
                    players[1].destHeight = 0;
                    players[1].height -= (gravity * .75f) * elapsed;
                }
                if (players[1].height <= 0)
                {
                    players[1].height = 0;
                    players[1].destHeight = 0;
                }

                if (players[1].rotation < players[1].destRotation)
                {
                    players[1].rotation += 20 * elapsed;
                }

                if (players[1].rotation > players[1].destRotation)
                {
                    players[1].rotation -= 20 * elapsed;
                }
            }

            // Slot 1's flap uses the same boost and clamp as slot 0.
            if (!players[1].crashed)
                if (currentGamePadState[1].Buttons.A == ButtonState.Pressed && lastGamePadState[1].Buttons.A == ButtonState.Released)
                {
                    if (currentGameState == gameState.ingame)
                    {
                        if (SoundON)
                            Sounds.PlaySound("Flap");
                        players[1].destHeight = players[1].height + boost;
                        players[1].destHeight = MathHelper.Clamp(players[1].destHeight, MinHeight, MaxHeight);

                        newPos.X = 0;
                        newPos.Y = players[1].position.Y;
                        newPos.Z = 0;

                        PlayAnimation(AnimationType.Flap, 1);
                        players[1].destRotation = 5;
                    }
                }

            moveTransform =
               Matrix.CreateRotationX(MathHelper.ToRadians(players[1].rotation)) *
               Matrix.CreateRotationY(MathHelper.ToRadians(90)) *
               Matrix.CreateRotationZ(MathHelper.ToRadians(90)) *
               Matrix.CreateScale(1) *
               Matrix.CreateTranslation(newPos) *
               Matrix.Identity;

            // Slot 1's world matrix is written only once its renderer is ready.
            if (players[1].avatarRenderer != null && players[1].avatarRenderer.State == AvatarRendererState.Ready)
            {
                players[1].avatarRenderer.World = moveTransform;     //Sets the locations of the avatar.
            }

            rotationMatrix =
                    Matrix.CreateRotationX(MathHelper.ToRadians(0)) *
                    Matrix.CreateRotationY(MathHelper.ToRadians(90)) *
                    Matrix.CreateRotationZ(MathHelper.ToRadians(90)) *
                    Matrix.CreateScale(1) *
                    Matrix.CreateTranslation(newPos) *
                    Matrix.Identity;

            newPos2 = new Vector4(newPos, 1);
            Vector4.Transform(ref newPos, ref rotationMatrix, out newPos2);
            newPos2 /= newPos2.W;

            players[1].projectedPosition = new Vector2(newPos2.X, 720 - newPos2.Y * 80);
        }

        /// <summary>
        /// Points each active slot's camera from (position.X, position.Y, -10), offset by the world
        /// translation, at the world translation plus (-0.75, 4, 0), with Y up. It sets the view on
        /// the renderer once that renderer is ready.
        /// </summary>
        void HandleCameraInput()
        {
            Vector3 adjustedPosition = new Vector3();

            // Inactive slots keep their previous view.
            if (players[0].active)
            {
                // World is set to identity on load, so the offset adds nothing unless world
                // changes.
                adjustedPosition = new Vector3(players[0].position.X, players[0].position.Y, -10);
                adjustedPosition = adjustedPosition + players[0].world.Translation;

                // The camera sits in front of the avatar at z = -10 and looks at a point 4 units
                // up.
                players[0].view = Matrix.CreateLookAt(adjustedPosition,
                    players[0].world.Translation + new Vector3(-.75f, 4, 0),
                                                             Vector3.Up);
                if (players[0].avatarRenderer != null && players[0].avatarRenderer.State == AvatarRendererState.Ready)
                {
                    players[0].avatarRenderer.View = players[0].view;    //Sets the camera's position and rotation.
                }
            }
            if (players[1].active)
            {
                adjustedPosition = new Vector3(players[1].position.X, players[1].position.Y, -10);
                adjustedPosition = adjustedPosition + players[1].world.Translation;

                players[1].view = Matrix.CreateLookAt(adjustedPosition,
                    players[1].world.Translation + new Vector3(-.75f, 4, 0),
                                                             Vector3.Up);
                if (players[1].avatarRenderer != null && players[1].avatarRenderer.State == AvatarRendererState.Ready)
                {
                    players[1].avatarRenderer.View = players[1].view;    //Sets the camera's position and rotation.
                }
            }
        }

        /// <summary>
        /// Starts the Fly clip from its beginning for the given slot.
        /// </summary>
        void PlayRandomIdle(int idx)
        {
            PlayAnimation(AnimationType.Fly, idx);
        }

        /// <summary>
        /// Rewinds the clip to zero and makes it current; Update and the lobby advance whichever
        /// clip is current.
        /// </summary>
        void PlayAnimation(AnimationType animation, int idx)
        {
            // Rewinding first means a clip played again, such as Flap on each press, starts over
            // instead of resuming where it ended.
            players[idx].animations[(int)animation].CurrentPosition = TimeSpan.Zero;
            players[idx].currentType = animation;
        }

        /// <summary>
        /// Disposes the slot's renderer, then starts an asynchronous fetch of the gamer's avatar
        /// description. The slot-specific callback builds the new renderer when the fetch
        /// completes.
        /// </summary>
        void LoadAvatar(Gamer gamer, int idx) //Loads in our custom avatar.
        {
            // The old renderer is released first, so Draw shows nothing for this slot until the
            // callback builds the new one.
            UnloadAvatar(idx);
            switch (idx)
            {
                case 0:
                    // Each slot has its own callback, because the fetch passes no state to tell
                    // them apart.
                    AvatarDescription.BeginGetFromGamer(gamer, LoadPlayer1AvatarDescription, null);
                    break;
                case 1:
                    AvatarDescription.BeginGetFromGamer(gamer, LoadPlayer2AvatarDescription, null);
                    break;
            }
        }

        /// <summary>
        /// Builds slot 0's renderer once its description arrives. An invalid description falls back
        /// to a random avatar, and an inactive slot is left without a renderer.
        /// </summary>
        void LoadPlayer1AvatarDescription(IAsyncResult result)
        {
            if (players[0].active)
            {
                players[0].avatarDescription = AvatarDescription.EndGetFromGamer(result);
                // The renderer copies the slot's projection, which LoadContent and the main menu
                // set before any avatar loads.
                if (players[0].avatarDescription.IsValid)
                {
                    players[0].avatarRenderer = new AvatarRenderer(players[0].avatarDescription);
                    players[0].avatarRenderer.Projection = players[0].projection;
                }
                else
                {
                    LoadRandomAvatar(0);
                }
            }
        }
        /// <summary>
        /// Mirrors the slot 0 callback for slot 1.
        /// </summary>
        void LoadPlayer2AvatarDescription(IAsyncResult result)
        {
            if (players[1].active)
            {
                players[1].avatarDescription = AvatarDescription.EndGetFromGamer(result);
                if (players[1].avatarDescription.IsValid)
                {
                    players[1].avatarRenderer = new AvatarRenderer(players[1].avatarDescription);
                    players[1].avatarRenderer.Projection = players[1].projection;
                }
                else
                {
                    LoadRandomAvatar(1);
                }
            }
        }

        /// <summary>
        /// Disposes any renderer and, for an active slot, builds one from a random description
        /// straight away; an inactive slot is left without a renderer.
        /// </summary>
        void LoadRandomAvatar(int idx) //Loads in our standard avatar
        {
            UnloadAvatar(idx);

            // Inactive slots stay without a renderer, so a later LoadAvatar or LoadRandomAvatar
            // after activation is needed to show them.
            if (players[idx].active)
            {
                players[idx].avatarDescription = AvatarDescription.CreateRandom();
                players[idx].avatarRenderer = new AvatarRenderer(players[idx].avatarDescription);
                players[idx].avatarRenderer.Projection = players[idx].projection;
            }
        }

        /// <summary>
        /// Disposes the slot's renderer and clears the reference, so every Draw and Update check
        /// for null or Ready skips that slot.
        /// </summary>
        void UnloadAvatar(int idx)
        {
            if (players[idx].avatarRenderer != null)
            {
                players[idx].avatarRenderer.Dispose();
                players[idx].avatarRenderer = null;
            }
        }

        /// <summary>
        /// Text lines for up to 100 highscore entries, rebuilt by Rebuild.
        /// </summary>
        Text[] data_;
        /// <summary>
        /// The header line above the highscore list.
        /// </summary>
        Text instructions_;
        /// <summary>
        /// False shows the global list and true the entries for slot 0's pad.
        /// </summary>
        bool showingOwn_ = false;
        /// <summary>
        /// Null until InitOnlineHighscores creates it; Update replaces it after each online save.
        /// </summary>
        HighscoreComponent hsc_;

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // While the intro plays, only the current video frame is drawn at its own size from
            // the top-left; every other frame draws the screen for currentGameState. The
            // components draw last.
            if (videoPlaying) //if the video is playing
            {
                GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin();

                // GetTexture is read only while the player reports Playing.
                if (videoPlayer.State == MediaState.Playing)
                    spriteBatch.Draw(videoPlayer.GetTexture(),
                    new Rectangle(0, 0, myVideoFile.Width, myVideoFile.Height),
                    Color.White);

                spriteBatch.End();
            }
            else
            {

                // Every screen clears to black, then draws its background and overlays inside one
                // sprite batch.
                GraphicsDevice.Clear(Color.Black);

                // Both switches are local and set to false. Setting one to true draws the
                // safe-area image or the hitbox textures over the frame.
                bool drawSafebound = false;
                bool drawJoints = false;


                switch (currentGameState)
                {
                    // Gameplay sprites are batched first: background, pipes, crash bursts and
                    // score. The batch is ended before the 3D avatars are drawn, so the avatars
                    // appear over the flushed sprites.
                    case gameState.ingame:
                        spriteBatch.Begin();
                        if (bg != null)
                        {
                            bg.Draw(spriteBatch);
                        }


                        // Each pipe is drawn twice, once in black 2 pixels up and left and once in
                        // white, which gives it a dark outline; the cap texture is drawn the same
                        // way.
                        foreach (Pipe p in pipes)
                        {
                            // Bottom pipes are drawn upright from their top-left position, with
                            // the cap at their open top end.
                            if (p.onTop == false)
                            {
                                spriteBatch.Draw(pipe_texture, new Rectangle((int)p.position.X - 2, (int)p.position.Y - 2, 128, (int)p.length), Color.Black);
                                spriteBatch.Draw(pipe_texture, new Rectangle((int)p.position.X, (int)p.position.Y, 128, (int)p.length), Color.White);
                                spriteBatch.Draw(pipeTop_texture, new Vector2(p.position.X, p.position.Y) - new Vector2(2, 2), Color.Black);
                                spriteBatch.Draw(pipeTop_texture, new Vector2(p.position.X, p.position.Y), Color.White);

                                if (drawJoints) //If we are debugging, draw the hitbox of the pipe
                                {
                                    spriteBatch.Draw(hitBox_texture, p.collisionRectangle, Color.White);
                                }
                            }
                            else
                            {
                                // Top pipes use the 128×180 source region flipped vertically. The
                                // origin of (128, 180) is that region's bottom-right corner, which
                                // is why the destination is shifted by +128 in X and +length in Y.
                                spriteBatch.Draw(
                                pipe_texture,
                                new Rectangle((int)p.position.X - 2 + 128, ((int)p.position.Y - 2 + (int)p.length), 128, (int)p.length),
                                new Rectangle(0, 0, 128, 180), Color.Black, 0f, new Vector2(128, 180), SpriteEffects.FlipVertically, 0f);
                                spriteBatch.Draw(
                                pipe_texture,
                                new Rectangle((int)p.position.X - 2 + 128, ((int)p.position.Y + (int)p.length), 128, (int)p.length),
                                new Rectangle(0, 0, 128, 180), Color.White, 0f, new Vector2(128, 180), SpriteEffects.FlipVertically, 0f);

                                // The cap of a top pipe sits 31 pixels above the pipe's lower end,
                                // at the opening.
                                spriteBatch.Draw(pipeTop_texture, new Vector2(p.position.X, p.position.Y + p.length - 31) - new Vector2(2, -2), Color.Black);
                                spriteBatch.Draw(pipeTop_texture, new Vector2(p.position.X, p.position.Y + p.length - 31), Color.White);

                                if (drawJoints) //if we are debugging, draw the hitbox of the pipes
                                {
                                    spriteBatch.Draw(hitBox_texture, p.collisionRectangle, Color.White);
                                }
                            }
                        }

                        // The burst shrinks with crashScale and is shifted left by 64 * scale,
                        // half its 128-pixel width, so it stays centred on the crash point.
                        if (players[0].crashed && players[0].active)
                        {
                            if (!players[0].didCrashAnimation) //if we haven't played the crashing animation out
                                spriteBatch.Draw(crash_texture, players[0].crashLocation - new Vector2(64 * players[0].crashScale, 0), new Rectangle(0, 0, 128, 128), Color.White, 0, new Vector2(), players[0].crashScale, SpriteEffects.None, 0);
                        }

                        if (players[1].crashed && players[1].active)
                        {
                            if (!players[1].didCrashAnimation) //if we haven't played the crashing animation out
                                spriteBatch.Draw(crash_texture, players[1].crashLocation - new Vector2(64 * players[1].crashScale, 0), new Rectangle(0, 0, 128, 128), Color.White, 0, new Vector2(), players[1].crashScale, SpriteEffects.None, 0);
                        }

                        if (drawJoints) //If we are debugging, draw the 'hitbox' of the player
                            spriteBatch.Draw(hitBox_texture, players[0].collisionRectangle, Color.White);
                        if (drawJoints) //if we are debugging, draw the 'hitbox' of the player
                            spriteBatch.Draw(hitBox_texture, players[1].collisionRectangle, Color.White);

                        // Shows slot 0's score when active, otherwise slot 1's, and "0" if neither
                        // is active.
                        string score = "0";
                        if (players[0].active)
                            score = String.Format("{0}", players[0].score);
                        if (!players[0].active && players[1].active)
                            score = String.Format("{0}", players[1].score);

                        // Centred at x = 640 minus half the text width and at y = 100, with a
                        // black copy offset by (-1, -1) behind the yellow digits.
                        spriteBatch.DrawString(spriteFont, score, new Vector2(1280 / 2 - spriteFont.MeasureString(score).X / 2, 180) - new Vector2(1, 1) - new Vector2(0, 80), Color.Black);
                        spriteBatch.DrawString(spriteFont, score, new Vector2(1280 / 2 - spriteFont.MeasureString(score).X / 2, 180) - new Vector2(0, 80), Color.Yellow);
                        spriteBatch.End();

                        // In multiplayer a crashed avatar is hidden; a single player's avatar
                        // stays visible after a crash.
                        if (players[0].active)
                        {
                            if(!multiplayer || multiplayer && !players[0].crashed)
                            {
                                if (players[0].avatarRenderer != null && players[0].avatarRenderer.State == AvatarRendererState.Ready)
                                {
                                    players[0].avatarRenderer.Draw(players[0].animations[(int)players[0].currentType]); //Draws the avatar using custom animation
                                }
                            }
                            
                        }

                        if (players[1].active)
                        {
                            if (!multiplayer || multiplayer && !players[1].crashed)
                            {
                                if (players[1].avatarRenderer != null && players[1].avatarRenderer.State == AvatarRendererState.Ready)
                                {
                                    players[1].avatarRenderer.Draw(players[1].animations[(int)players[1].currentType]); //Draws the avatar using custom animation
                                }
                            }
                        }

                        break;
                    // The main menu draws the outline for the current selection, plus a purchase
                    // overlay in trial mode.
                    case gameState.mainMenu:
                        spriteBatch.Begin();
                        if (bg != null)
                        {
                            bg.Draw(spriteBatch);
                        }
                        spriteBatch.Draw(mainMenu_texture, new Vector2(0, 0), Color.White);
                        switch (currentMainMenuSelectionIDX)
                        {
                            case 0:
                                spriteBatch.Draw(startOutline_texture, new Vector2(0, 0), Color.White);
                                break;
                            case 1:
                                spriteBatch.Draw(scoresOutline_texture, new Vector2(0, 0), Color.White);
                                break;
                            case 2:
                                spriteBatch.Draw(multiplayerOutline_texture, new Vector2(0, 0), Color.White);
                                break;

                        }
                        if (Guide.IsTrialMode)
                        {
                            spriteBatch.Draw(mainMenuPurchase_texture, new Vector2(0, 0), Color.White);
                        }


                        spriteBatch.End();
                        break;
                    // The lobby draws its menu first, then each active slot's avatar once its
                    // renderer is ready.
                    case gameState.multiplayerMenu:
                        spriteBatch.Begin();
                        if (bg != null)
                        {
                            bg.Draw(spriteBatch);
                        }

                        spriteBatch.Draw(multiplayerMenu_texture, new Vector2(0, 0), Color.White);
                        spriteBatch.End();

                        bool loadSettings = true;
                        if (loadSettings == true) //If the settings have loaded, parse the avatars to draw
                        {
                            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                            
                            if (players[0].active)
                            {
                                if (players[0].avatarRenderer != null && players[0].avatarRenderer.State == AvatarRendererState.Ready)
                                {
                                    players[0].avatarRenderer.Draw(players[0].animations[(int)players[0].currentType]); //Draws the avatar using custom animation
                                }
                            }
                            if (players[1].active)
                            {
                                if (players[1].avatarRenderer != null && players[1].avatarRenderer.State == AvatarRendererState.Ready)
                                {
                                    players[1].avatarRenderer.Draw(players[1].animations[(int)players[1].currentType]); //Draws the avatar using custom animation
                                }
                            }
                        }


                        
                        break;
                    // Only the background and frame are drawn here; the list text comes from
                    // TextManager in base.Draw.
                    case gameState.highscoreMenu:
                        spriteBatch.Begin();
                        if (bg != null) //If we have set the background to be drawn, draw it :D
                        {
                            bg.Draw(spriteBatch);
                        }
                        spriteBatch.Draw(highScore_texture, new Vector2(0, 0), Color.White);

                        spriteBatch.End();
                        break;
                    case gameState.confirmScoreReset:
                        spriteBatch.Begin();
                        if (bg != null) //If we have set the background to be drawn, draw it :D
                        {
                            bg.Draw(spriteBatch);
                        }
                        spriteBatch.Draw(scoreReset_texture, new Vector2(0, 0), Color.White);

                        spriteBatch.End();
                        break;

                    // Get ready shows slot 0's current score and draws its avatar as soon as a
                    // renderer exists, without waiting for the Ready state.
                    case gameState.getreadyMenu:
                        spriteBatch.Begin();
                        if (bg != null)
                        {
                            bg.Draw(spriteBatch);
                        }

                        spriteBatch.Draw(getReady_texture, new Vector2(0, 0), Color.White);

                        if (drawJoints) //If we are debugging, draw the 'hitbox' of the player
                            spriteBatch.Draw(hitBox_texture, players[0].collisionRectangle, Color.White);

                        string score0 = String.Format("{0}", players[0].score);
                        spriteBatch.DrawString(spriteFont, score0, new Vector2(1280 / 2 - spriteFont.MeasureString(score0).X / 2, 180) - new Vector2(1, 1) - new Vector2(0, 80), Color.Black);
                        spriteBatch.DrawString(spriteFont, score0, new Vector2(1280 / 2 - spriteFont.MeasureString(score0).X / 2, 180) - new Vector2(0, 80), Color.Yellow);

                        spriteBatch.End();

                        if (players[0].avatarRenderer != null)
                        {
                            players[0].avatarRenderer.Draw(players[0].animations[(int)players[0].currentType]); //Draws the avatar using custom animation
                        }
                        break;

                    // Game over shows medals, new-best marks, scores and bests. In multiplayer
                    // these appear in two rows, and in a single run in one row; in a trial the
                    // best is replaced by red "Trial Mode" and no medals are shown.
                    case gameState.gameoverMenu:
                        string scoreCount = "0";
                        spriteBatch.Begin();
                        if (multiplayer)
                        {
                            spriteBatch.Draw(gameOverMultiplayer_texture, new Vector2(0, 0), Color.White);
                            if (!Guide.IsTrialMode)
                            {
                                if (players[0].newBest)
                                {
                                    spriteBatch.Draw(newBest_texture, new Vector2(1035 - 224, 260 - 2), Color.White);
                                }

                                // The tiers do not overlap: below 10, 10 to 49, 50 to 99, and 100
                                // or more. Multiplayer medals are drawn at 0.65 scale from a
                                // 56×108 source region so two rows fit.
                                if (players[0].score < Bronze_Score)
                                {
                                    spriteBatch.Draw(noMedal_texture, new Vector2(290, 190 + 114), new Rectangle(0, 0, 56, 108), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                                }
                                if (players[0].score >= Bronze_Score && players[0].score < Silver_Score)
                                {
                                    spriteBatch.Draw(bronzeMedal_texture, new Vector2(290, 190 + 114), new Rectangle(0, 0, 56, 108), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                                }
                                if (players[0].score >= Silver_Score && players[0].score < Gold_Score)
                                {
                                    spriteBatch.Draw(silverMedal_texture, new Vector2(290, 190 + 114), new Rectangle(0, 0, 56, 108), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                                }
                                if (players[0].score >= Gold_Score)
                                {
                                    spriteBatch.Draw(goldMedal_texture, new Vector2(290, 190 + 114), new Rectangle(0, 0, 56, 108), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                                }
                                if (players[1].newBest)
                                {
                                    spriteBatch.Draw(newBest_texture, new Vector2(1035 - 224, 397 - 2), Color.White);
                                }

                                if (players[1].score < Bronze_Score)
                                {
                                    spriteBatch.Draw(noMedal_texture, new Vector2(290, 444), new Rectangle(0, 0, 56, 108), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                                }
                                if (players[1].score >= Bronze_Score && players[1].score < Silver_Score)
                                {
                                    spriteBatch.Draw(bronzeMedal_texture, new Vector2(290, 444), new Rectangle(0, 0, 56, 108), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                                }
                                if (players[1].score >= Silver_Score && players[1].score < Gold_Score)
                                {
                                    spriteBatch.Draw(silverMedal_texture, new Vector2(290, 444), new Rectangle(0, 0, 56, 108), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                                }
                                if (players[1].score >= Gold_Score)
                                {
                                    spriteBatch.Draw(goldMedal_texture, new Vector2(290, 444), new Rectangle(0, 0, 56, 108), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                                }
                            }
                            
                            // Scores are centred at x = 654 and bests at x = 964; the multiplayer
                            // rows sit at y = 312 and y = 451.
                            scoreCount = String.Format("{0}", players[0].score);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(654 - spriteFont.MeasureString(scoreCount).X / 2, 312) + new Vector2(1, 1), Color.Black);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(654 - spriteFont.MeasureString(scoreCount).X / 2, 312), Color.Yellow);

                            Color textColor = Color.Yellow;
                            if (Guide.IsTrialMode)
                            {
                                scoreCount = "Trial Mode";
                                textColor = Color.Red;
                            }
                            else
                            {
                                scoreCount = String.Format("{0}", players[0].best);
                                textColor = Color.Yellow;
                            }
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(964 - spriteFont.MeasureString(scoreCount).X / 2, 312) + new Vector2(1, 1), Color.Black);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(964 - spriteFont.MeasureString(scoreCount).X / 2, 312), textColor);

                            scoreCount = String.Format("{0}", players[1].score);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(654 - spriteFont.MeasureString(scoreCount).X / 2, 451) + new Vector2(1, 1), Color.Black);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(654 - spriteFont.MeasureString(scoreCount).X / 2, 451), Color.Yellow);

                            if (Guide.IsTrialMode)
                            {
                                scoreCount = "Trial Mode";
                                textColor = Color.Red;
                            }
                            else
                            {
                                scoreCount = String.Format("{0}", players[1].best);
                                textColor = Color.Yellow;
                            }
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(964 - spriteFont.MeasureString(scoreCount).X / 2, 451) + new Vector2(1, 1), Color.Black);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(964 - spriteFont.MeasureString(scoreCount).X / 2, 451), textColor);
                        }
                        else
                        {
                            // The single player layout uses the same columns in one row at y =
                            // 409, with full-size medals at (274, 390).
                            spriteBatch.Draw(gameOver_texture, new Vector2(0, 0), Color.White);
                            if (!Guide.IsTrialMode)
                            {
                                if (players[0].newBest)
                                {
                                    spriteBatch.Draw(newBest_texture, new Vector2(1035 - 224, 337), Color.White);
                                }

                                if (players[0].score < Bronze_Score)
                                {
                                    spriteBatch.Draw(noMedal_texture, new Vector2(274, 390), Color.White);
                                }
                                if (players[0].score >= Bronze_Score && players[0].score < Silver_Score)
                                {
                                    spriteBatch.Draw(bronzeMedal_texture, new Vector2(274, 390), Color.White);
                                }
                                if (players[0].score >= Silver_Score && players[0].score < Gold_Score)
                                {
                                    spriteBatch.Draw(silverMedal_texture, new Vector2(274, 390), Color.White);
                                }
                                if (players[0].score >= Gold_Score)
                                {
                                    spriteBatch.Draw(goldMedal_texture, new Vector2(274, 390), Color.White);
                                }
                            }

                            scoreCount = String.Format("{0}", players[0].score);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(654 - spriteFont.MeasureString(scoreCount).X / 2, 409) + new Vector2(1, 1), Color.Black);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(654 - spriteFont.MeasureString(scoreCount).X / 2, 409), Color.Yellow);

                            Color textColor = Color.Yellow;
                            if (Guide.IsTrialMode)
                            {
                                scoreCount = "Trial Mode";
                                textColor = Color.Red;
                            }
                            else
                            {
                                scoreCount = String.Format("{0}", players[0].best);
                                textColor = Color.Yellow;
                            }
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(964 - spriteFont.MeasureString(scoreCount).X / 2, 409) + new Vector2(1, 1), Color.Black);
                            spriteBatch.DrawString(spriteFont, scoreCount, new Vector2(964 - spriteFont.MeasureString(scoreCount).X / 2, 409), textColor);
                        }
                        spriteBatch.End();

                        break;

                    case gameState.controllingPlayerMenu:
                        spriteBatch.Begin();
                        if (bg != null)
                        {
                            bg.Draw(spriteBatch);
                        }
                        spriteBatch.Draw(getControllingPlayer_texture, new Vector2(0, 0), Color.White);
                        spriteBatch.End();
                        break;

                    case gameState.sellScreen:
                        spriteBatch.Begin();
                        if (bg != null)
                        {
                            bg.Draw(spriteBatch);
                        }
                        spriteBatch.Draw(sellScreen_texture, new Vector2(0, 0), Color.White);
                        spriteBatch.End();
                        break;
                    case gameState.demoLimitMenu:
                        spriteBatch.Begin();
                        if (bg != null)
                        {
                            bg.Draw(spriteBatch);
                        }
                        spriteBatch.Draw(demoLimitScreen_texture, new Vector2(0, 0), Color.White);
                        spriteBatch.End();
                        break;

                    case gameState.multiplayerSellScreen:
                        spriteBatch.Begin();
                        if (bg != null)
                        {
                            bg.Draw(spriteBatch);
                        }
                        spriteBatch.Draw(multiplayerSellScreen_texture, new Vector2(0, 0), Color.White);
                        spriteBatch.End();
                        break;

                    case gameState.pauseGame:
                        spriteBatch.Begin();
                        spriteBatch.Draw(pauseMenu_texture, new Vector2(0, 0), Color.White);
                        spriteBatch.End();
                        break;
                    case gameState.settingsMenu:
                        spriteBatch.Begin();
                        if (bg != null) //If we have set the background to be drawn, draw it :D
                        {
                            bg.Draw(spriteBatch);
                        }
                        spriteBatch.Draw(settingsMenu_texture, new Vector2(0, 0), Color.White);

                        // The slider marker's X moves linearly from 448 to 448 + 64 * 6 = 832, so
                        // volume 5 places it at 640. Its Y is 384 for music and 512 for sound.
                        Vector2 pos = new Vector2();


                        if (musicVolumeSelected)
                        {
                            pos.X = MathHelper.Lerp(448, 448 + 64 * 6, MusicVolume / 10f);
                            pos.Y = 384 + 0;

                        }
                        else
                        {
                            pos.X = MathHelper.Lerp(448, 448 + 64 * 6, SoundVolume / 10f);
                            pos.Y = 384 + 128;
                        }

                        // The marker image is offset by (4, 21) so that its point sits on the
                        // computed position.
                        spriteBatch.Draw(sliderTool_texture, pos - new Vector2(4, 21), Color.White);

                        spriteBatch.End();
                        break;
                }

                if (drawSafebound) //If we are debugging, draw the permitted safebound zone
                {
                    spriteBatch.Begin();
                    spriteBatch.Draw(safeBounds_texture, new Vector2(0, 0), Color.White);

                    spriteBatch.End();
                }

                // The loading image covers the screen while any storage or score request is
                // pending once storage is open.
                if (storageOpen)
                    if (LocalScoreLoadRequested ||
                        LocalScoreSaveRequested ||
                        ScoreLoadRequested ||
                        ScoreSaveRequested ||
                        SettingsLoadRequested ||
                        SettingsSaveRequested)
                    {
                        spriteBatch.Begin();

                        spriteBatch.Draw(loading_texture, new Vector2(0, 0), Color.White);

                        spriteBatch.End();
                    }
            }




            // Components such as the highscore text draw after this, so their text lands on top of
            // the highscore screen.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Reads the settings file from an open container. A missing file gives the defaults 10 and
        /// 5, and a file that fails to deserialize gives the same defaults after the stream is
        /// closed. Every path clears SettingsLoadRequested.
        /// </summary>
        public static SettingsData LoadSettings(StorageContainer container)
        {
            SettingsData data = new SettingsData();

            // A first run with no saved file lands here and still clears the request, so Update
            // does not keep asking.
            if (!container.FileExists(SettingsFilename))
            {
                SettingsLoadRequested = false;
                return new SettingsData() { SoundVolume = 10, MusicVolume = 5 };
            }
            else
            {
                Stream stream = null;
                // Open the requested file 
                try
                {
                    // Get the file stream 
                    stream = container.OpenFile(SettingsFilename, FileMode.Open);

                    // The XML shape is that of SettingsData's public fields, so renaming them
                    // would stop older files from loading.
                    XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));
                    data = (SettingsData)serializer.Deserialize(stream);

                    // Close the stream 
                    stream.Close();
                }
                catch (Exception e)
                {
                    // If exception is called we need to Dispose the 
                    // Stream Object 
                    if (stream != null)
                        stream.Close();
                    // Any read or parse failure is reported as the default values rather than an
                    // error.
                    data = new SettingsData() { SoundVolume = 10, MusicVolume = 5 };
                }


                SettingsLoadRequested = false;
                return data;
            }
        }

        /// <summary>
        /// Replaces the settings file: any existing file is deleted, a new one is created and
        /// SettingsData is serialized into it as XML. SettingsSaveRequested is cleared once the
        /// stream closes.
        /// </summary>
        public static void SaveSettings(SettingsData data, StorageContainer container)
        {
            // Delete the file if it already exists... 
            if (container.FileExists(SettingsFilename))
            {
                container.DeleteFile(SettingsFilename);
            }

            // Create the File 
            Stream stream = container.CreateFile(SettingsFilename);

            // Writes the same XML shape that LoadSettings reads back.
            XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));
            serializer.Serialize(stream, data);

            stream.Close();

            SettingsSaveRequested = false;

        }
        //load local
        public static LocalScoreData LoadLocalScore(StorageContainer container, int idx)
        {
            // Reads the score file named by LocalScoreFilename, which the caller sets for the
            // slot's gamer first. A missing file returns the slot's current score and name. A
            // failed read returns a zeroed struct. LocalScoreLoadRequested is cleared on every
            // path.
            LocalScoreData data = new LocalScoreData();

            if (!container.FileExists(LocalScoreFilename))
            {
                LocalScoreLoadRequested = false;
                // With no file yet, the slot's current score, usually 0 after a reset, becomes its
                // best.
                return new LocalScoreData() { points = players[idx].score, playerName = playerName[(int)controllingPlayer[idx]] };
            }
            else
            {
                Stream stream = null;
                // Open the requested file 
                try
                {
                    // Get the file stream 
                    stream = container.OpenFile(LocalScoreFilename, FileMode.Open);

                    // The XML shape is that of LocalScoreData's public fields.
                    XmlSerializer serializer = new XmlSerializer(typeof(LocalScoreData));
                    data = (LocalScoreData)serializer.Deserialize(stream);

                    // Close the stream 
                    stream.Close();
                }
                catch (Exception e)
                {
                    // If exception is called we need to Dispose the 
                    // Stream Object 
                    if (stream != null)
                        stream.Close();
                    // A corrupt file gives 0 points and a null name, so the slot's best drops to
                    // 0.
                    data = new LocalScoreData();
                }

                // Clearing the flag here lets the calling path and UpdateMainMenuInput continue
                // once the read is done.
                LocalScoreLoadRequested = false;
                return data;
            }
        }
        //save local
        public static void SaveLocalScore(LocalScoreData data, StorageContainer container)
        {
            // Delete the file if it already exists... 
            if (container.FileExists(LocalScoreFilename))
            {
                // Saving replaces the file: any existing file is deleted first, then the new one
                // is created and written. LocalScoreFilename must already name the right gamer.
                container.DeleteFile(LocalScoreFilename);
            }

            // Create the File 
            Stream stream = container.CreateFile(LocalScoreFilename);

            // Writes the same XML shape that LoadLocalScore reads back.
            XmlSerializer serializer = new XmlSerializer(typeof(LocalScoreData));
            serializer.Serialize(stream, data);

            stream.Close();

            LocalScoreSaveRequested = false;
        }

        /// <summary>
        /// Entry point: creates the game, runs its loop until exit, and disposes it when Run
        /// returns.
        /// </summary>
        private static void Main(string[] args)
        {
            using (FlappyAvatarGame game = new FlappyAvatarGame())
            {
                game.Run();
            }
        }
    }
}
