using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using FlappyAvatar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlappyAvatar.Tests
{
    /// <summary>
    /// Runs the real game (FlappyAvatarGame.Main's game, Game.Run) in a process of its own for each
    /// script, as the game keeps its state in static fields. The test process starts this assembly
    /// again, naming the test and which of its Play calls to run; that process attaches SDL virtual
    /// pads and runs the script frame by frame between the game's updates. Play calls of one test
    /// share one storage folder, so a later call sees what an earlier one saved (a restart).
    /// </summary>
    public static class GameHarness
    {
        /// <summary>
        /// Set only in the child process, as "TestType|TestMethod|PlayNumber".
        /// </summary>
        const string ChildVariable = "FLAPPY_TEST";
        static string storageRoot;
        static string currentTest;
        static int playCount;

        /// <summary>
        /// Entry point of the child: makes an instance of the test class and runs the named test
        /// method, which reaches the chosen Play call and exits from there.
        /// </summary>
        public static void Main(string[] args)
        {
            string[] target = Environment.GetEnvironmentVariable(ChildVariable).Split('|');
            Type type = typeof(GameHarness).Assembly.GetType(target[0]);
            object instance = Activator.CreateInstance(type);
            try
            {
                type.GetMethod(target[1]).Invoke(instance, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception from the test method is printed for the parent to show, with exit
                // code 1.
                Console.Error.WriteLine(e.InnerException);
                Environment.Exit(1);
            }
        }

        /// <summary>Plays the game with a pad script; each call is one start of the game.</summary>
        public static void Play(Action<GameDriver> script, int pads = 1, Action beforeStart = null,
            [CallerMemberName] string test = "")
        {
            string child = Environment.GetEnvironmentVariable(ChildVariable);
            if (child != null)
            {
                string[] target = child.Split('|');
                // The child skips the Play calls before the chosen one. For number 3, calls 1 and
                // 2 return at once and call 3 runs the game.
                if (++playCount < int.Parse(target[2]))
                    return;
                if (beforeStart != null)
                    beforeStart();
                int code = GameDriver.Run(script, pads);
                Console.Out.Flush();
                // Exit ends the child here, so Play calls after the chosen one never run in it.
                Environment.Exit(code);
            }

            // Frame 1 is the test method that called Play, and together with the caller name it
            // identifies the test.
            Type testType = new StackFrame(1).GetMethod().DeclaringType;
            // A new test gets a fresh storage folder and restarts the count. Later calls of the
            // same test keep the folder, so they see what earlier runs saved.
            if (currentTest != testType.FullName + "." + test)
            {
                currentTest = testType.FullName + "." + test;
                playCount = 0;
                storageRoot = Path.Combine(Path.GetTempPath(), "flappy-tests", Guid.NewGuid().ToString("N"));
            }
            playCount++;

            // Starts this assembly again, so the child enters through Main.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(GameHarness).Assembly.Location + "\"");
            start.Environment[ChildVariable] = testType.FullName + "|" + test + "|" + playCount;
            // Points the game's storage into the test's folder; StorageFolder reads it back in the
            // child.
            start.Environment["XDG_DATA_HOME"] = storageRoot;
            // Selects the OpenAL Soft null backend, so the game needs no sound device.
            start.Environment["ALSOFT_DRIVERS"] = "null";
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                // Both pipes are drained while waiting. Otherwise a child that fills one of them
                // would block and look like a timeout.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                // Three minutes. On timeout the whole process tree is killed, and the second wait
                // makes sure it is gone before the output is read.
                bool exited = process.WaitForExit(180000);
                if (!exited)
                    process.Kill(true);
                process.WaitForExit();
                // Exit codes of the child: 0 when the script finished, 1 when it threw, and 2 when
                // the game closed before the script ended.
                Assert.True(exited && process.ExitCode == 0,
                    string.Format("game run {0} of {1} failed (exit {2}):\n{3}\n{4}", playCount, test,
                        exited ? process.ExitCode.ToString() : "timeout", output.Result, error.Result));
            }
        }

        public static void AssertColor(Color expected, Color actual)
        {
            // Allows 2 per channel for blending rounding. Alpha is not compared.
            Assert.True(Math.Abs(expected.R - actual.R) <= 2 && Math.Abs(expected.G - actual.G) <= 2 && Math.Abs(expected.B - actual.B) <= 2,
                "expected " + expected + ", saw " + actual);
        }

        /// <summary>The colour a see-through screen placeholder of the given colour shows over the background.</summary>
        public static Color OverBackground(int r, int g, int b)
        {
            // Two thirds of the placeholder plus one third of the background (112, 197, 206), with
            // each term rounded down. For r = 90 that is 60 + 37 = 97.
            return new Color(r * 170 / 255 + 112 * 85 / 255, g * 170 / 255 + 197 * 85 / 255, b * 170 / 255 + 206 * 85 / 255);
        }

        /// <summary>The storage folder of the test being run (the child's own).</summary>
        public static string StorageFolder
        {
            // Only usable in the child, where Play sets XDG_DATA_HOME.
            get { return Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "FlappyAvatar"); }
        }
    }

    /// <summary>
    /// A component added to the running game: each of its updates lets the script run one step.
    /// The script runs on its own thread, but only while the game waits for it.
    /// </summary>
    public class GameDriver : DrawableGameComponent
    {
        /// <summary>
        /// SDL2 virtual joysticks. The library name is the Linux one.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        readonly Action<GameDriver> script;
        readonly int padCount;
        /// <summary>
        /// The two semaphores pass control back and forth, so only one of the game thread and the
        /// script thread runs at a time.
        /// </summary>
        readonly SemaphoreSlim gameTurn = new SemaphoreSlim(0);
        readonly SemaphoreSlim scriptTurn = new SemaphoreSlim(0);
        IntPtr[] pads;
        Thread thread;
        Exception failure;
        bool finished;
        int drawsToCapture;
        bool updated;
        Color[] screen;
        /// <summary>
        /// Static, so it holds everything the game printed during this process's run.
        /// </summary>
        static readonly StringWriter printed = new StringWriter();

        public FlappyAvatarGame TheGame { get; private set; }
        public int Frame { get; private set; }

        GameDriver(FlappyAvatarGame game, Action<GameDriver> script, int padCount)
            : base(game)
        {
            TheGame = game;
            this.script = script;
            this.padCount = padCount;
            // Runs after the other components, so a script step sees their work for the frame done
            // and the frame is drawn last.
            UpdateOrder = int.MaxValue;
            DrawOrder = int.MaxValue;
        }

        internal static int Run(Action<GameDriver> script, int pads)
        {
            TextWriter console = Console.Out;
            // Synchronized because the game thread and the script thread both write to the console
            // while it is captured.
            Console.SetOut(TextWriter.Synchronized(printed));
            using (FlappyAvatarGame game = new FlappyAvatarGame())
            {
                game.MaxElapsedTime = game.TargetElapsedTime; //one update a frame, each after the pads are read: a late frame slows the game, it does not skip input
                GameDriver driver = new GameDriver(game, script, pads);
                game.Components.Add(driver);
                game.Run();
                Console.SetOut(console);
                // The captured text goes to the real output, which the parent shows when a run
                // fails.
                Console.Write(printed);
                if (driver.failure != null)
                {
                    Console.Error.WriteLine(driver.failure);
                    return 1;
                }
                return driver.finished ? 0 : 2;
            }
        }

        public override void Update(GameTime gameTime)
        {
            Frame++;
            updated = true;
            // The first update attaches the pads and starts the script. Later updates wake the
            // script that waits in Frames. Either way the game then blocks until the script hands
            // the turn back.
            if (pads == null)
            {
                pads = new IntPtr[padCount];
                for (int i = 0; i < padCount; i++)
                    pads[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
                thread = new Thread(RunScript);
                thread.Start();
            }
            else
            {
                scriptTurn.Release();
            }
            gameTurn.Wait();
            // Once the script has ended, the game is told to close.
            if (finished || failure != null)
                Game.Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            // Only counts a draw that follows an update of this component, and the second such
            // draw is the one read.
            if (drawsToCapture > 0 && updated && --drawsToCapture == 0) //not a draw the game makes inside its own update
            {
                screen = new Color[GraphicsDevice.PresentationParameters.BackBufferWidth * GraphicsDevice.PresentationParameters.BackBufferHeight];
                GraphicsDevice.GetBackBufferData(screen);
            }
            updated = false;
        }

        void RunScript()
        {
            try
            {
                // Pad two is waited for only when the test asked for two pads.
                Until(() => GamePad.GetState(PlayerIndex.One).IsConnected && (padCount < 2 || GamePad.GetState(PlayerIndex.Two).IsConnected), "the virtual pads");
                script(this);
                finished = true;
            }
            catch (Exception e)
            {
                failure = e;
            }
            // The last handover: without it the game thread would wait in Update for good.
            gameTurn.Release();
        }

        /// <summary>Lets the game run the given number of frames.</summary>
        public void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                // One frame: the game runs until its next update wakes the script.
                gameTurn.Release();
                scriptTurn.Wait();
            }
        }

        /// <summary>Runs frames until the condition holds; fails after the given number.</summary>
        public void Until(Func<bool> condition, string what, int maxFrames = 1200)
        {
            // The condition is tested before any frame, so one already true costs no frame.
            // maxFrames counts frames run.
            for (int i = 0; !condition(); i++)
            {
                if (i == maxFrames)
                    throw new TimeoutException("waited in vain for " + what + "; state " + FlappyAvatarGame.currentGameState);
                Frames();
            }
        }

        /// <summary>
        /// The position in this array is the SDL game controller button number.
        /// </summary>
        static readonly Buttons[] sdlButtons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        /// <summary>Holds a button down until the game has seen it, then lets it go until the game has seen that.</summary>
        public void Press(Buttons button, int pad = 0)
        {
            Hold(button, true, pad);
            Hold(button, false, pad);
        }

        public void Hold(Buttons button, bool down, int pad = 0)
        {
            SDL_JoystickSetVirtualButton(pads[pad], Array.IndexOf(sdlButtons, button), (byte)(down ? 1 : 0));
            Until(() => GamePad.GetState((PlayerIndex)pad).IsButtonDown(button) == down, button + (down ? " down" : " up"), 120);
        }

        /// <summary>Moves the left stick: x and y from -1 to 1, up is +y.</summary>
        public void Stick(float x, float y, int pad = 0)
        {
            SDL_JoystickSetVirtualAxis(pads[pad], 0, (short)(x * 32767));
            // SDL's y axis grows downward, so up (+1) is sent as -32767.
            SDL_JoystickSetVirtualAxis(pads[pad], 1, (short)(-y * 32767));
            // Only signs are compared, so any push counts, and 0 waits for the stick to read
            // centred.
            Until(() => Math.Sign(GamePad.GetState((PlayerIndex)pad).ThumbSticks.Left.X) == Math.Sign(x) &&
                Math.Sign(GamePad.GetState((PlayerIndex)pad).ThumbSticks.Left.Y) == Math.Sign(y), "the stick", 120);
        }

        /// <summary>What the player sees: the back buffer of the next frame drawn.</summary>
        public Color[] Screen()
        {
            drawsToCapture = 2; //the multisampled back buffer reads back what the draw before showed
            Until(() => drawsToCapture == 0, "a drawn frame", 120);
            return screen;
        }

        public Color Pixel(int x, int y)
        {
            // Rows of 1280 pixels.
            return Screen()[y * 1280 + x];
        }

        /// <summary>The game's own field, read as the game holds it.</summary>
        public static T Field<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            // A Type as owner reads a static field. Any other object reads its instance field.
            return (T)type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(owner is Type ? null : owner);
        }

        internal List<Player> Players
        {
            get { return Field<List<Player>>(typeof(FlappyAvatarGame), "players"); }
        }

        internal List<Pipe> Pipes
        {
            get { return Field<List<Pipe>>(TheGame, "pipes"); }
        }

        /// <summary>Flaps the players (each with his own pad) through the middle of each gap ahead until their scores reach the given points.</summary>
        public void FlyTo(int points, params int[] players)
        {
            if (players.Length == 0)
                players = new[] { 0 };
            Until(() =>
            {
                List<int> flapping = new List<int>(players).FindAll(i =>
                {
                    Player p = Players[i];
                    // The first top and bottom pipe with X + 128 beyond 510 are the pair ahead.
                    Pipe top = Pipes.Find(pipe => pipe.onTop && pipe.position.X + 128 > 510);
                    Pipe bottom = Pipes.Find(pipe => !pipe.onTop && pipe.position.X + 128 > 510);
                    // The middle of the gap: the top pipe reaches down to its length, and the
                    // bottom pipe rises to 720 minus its length. For 200 and 300 that is 310. With
                    // no pipe ahead, 360.
                    float target = top == null ? 360 : (top.length + 720 - bottom.length) / 2;
                    // Larger Y is lower, so a player flaps only when more than 20 below the target
                    // and not crashed.
                    return !p.crashed && p.projectedPosition.Y > target + 20 && p.height >= p.destHeight;
                });
                foreach (bool down in new[] { true, false })
                {
                    // All chosen pads press together and then release. Each step waits until the
                    // game has seen it, so every flap is one press.
                    flapping.ForEach(i => SDL_JoystickSetVirtualButton(pads[i], 0, (byte)(down ? 1 : 0)));
                    Until(() => flapping.TrueForAll(i => GamePad.GetState((PlayerIndex)i).IsButtonDown(Buttons.A) == down), "flaps", 120);
                }
                // Ends on points or on a crash. The crash then fails the assert below.
                return Array.TrueForAll(players, i => Players[i].score >= points || Players[i].crashed);
            }, points + " points", 60 * 60);
            Array.ForEach(players, i => Assert.False(Players[i].crashed, "player " + i + " crashed at " + Players[i].score + " points"));
        }

        /// <summary>What the game printed on the console so far.</summary>
        public string Printed
        {
            get { return printed.ToString(); }
        }

        public FlappyAvatarGame.gameState State
        {
            get { return FlappyAvatarGame.currentGameState; }
        }

        /// <summary>From the main menu or the game-over screen, A and A on the get-ready screen start a round.</summary>
        public void StartRound()
        {
            Press(Buttons.A);
            Until(() => State == FlappyAvatarGame.gameState.getreadyMenu, "the get-ready screen");
            Press(Buttons.A);
            Until(() => State == FlappyAvatarGame.gameState.ingame, "the round");
        }

        /// <summary>Waits through the intro, then picks the first pad as player one and waits for the main menu to take input.</summary>
        public void ToMainMenu()
        {
            Until(() => FlappyAvatarGame.splashDone, "the intro to end");
            Press(Buttons.A);
            // Waits for the score and settings loads, which the menu finishes before taking input.
            Until(() => State == FlappyAvatarGame.gameState.mainMenu && !FlappyAvatarGame.LocalScoreLoadRequested && !FlappyAvatarGame.SettingsLoadRequested, "the main menu");
        }
    }
}
