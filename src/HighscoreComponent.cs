/*
 * Keeps one highscore table as a list sorted highest score first, and stores it as an XML list in
 * a file inside a storage container named after the game. Update does all file work: each call
 * picks a device if none is set yet. On its first call it reads the file and merges in any scores
 * added earlier, then tells listeners. Later calls write the whole file once a change has set
 * SaveSoon. SetNewScore and ClearHighscores make those changes and raise HighscoresChanged with
 * the top entry, while the GetHighscores overloads copy entries into arrays the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace FlappyAvatar
{
    public enum HighscoreType
    {
        GENERAL,
    }

    public class Highscore
    {
        public string Gamer;
        public int Score;
        public string When; //date, time and AM/PM: TextManager counts the words of a printed line
        public string Message;
    }

    public delegate void HighscoresChanged(HighscoreComponent sender, Highscore highestScore);

    /// <summary>
    /// Keeps the highscore table in a file on the storage device. On the console the table was
    /// shared with other consoles over LIVE; here every score kept on this machine is the global
    /// table, and a player's own scores are his local one.
    /// </summary>
    public class HighscoreComponent : GameComponent
    {
        /// <summary>
        /// Each constructor call sets this, so it refers to the most recently created component.
        /// </summary>
        public static HighscoreComponent Global;

        StorageDevice device;
        readonly string gameName;
        List<Highscore> scores = new List<Highscore>();

        public bool HasReadFile { get; private set; }
        public bool SaveSoon { get; private set; }

        public event HighscoresChanged HighscoresChanged;

        public HighscoreComponent(Game game, StorageDevice device, string gameName)
            : base(game)
        {
            this.device = device;
            this.gameName = gameName;
            Global = this;
        }

        public void InitDeviceSelector()
        {
            // Update calls this every frame, but a selector is shown only while no device was
            // passed in or chosen.
            if (device == null)
                device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(null, null));
        }

        public static string NameFromPlayer(PlayerIndex player)
        {
            return FlappyAvatarGame.NameFromPlayer(player);
        }

        public void SetNewScore(PlayerIndex player, int score, string message)
        {
            if (score <= 0)
                return; //nothing scored is no highscore
            Highscore highscore = new Highscore();
            highscore.Gamer = NameFromPlayer(player);
            highscore.Score = score;
            // A fixed format with the invariant culture gives the three space-separated parts the
            // comment on When needs, whatever the machine's culture is.
            highscore.When = DateTime.Now.ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
            highscore.Message = message;
            scores.Add(highscore);
            // Sorting after each add keeps index 0 the best score, which Notify hands on.
            // List.Sort is not stable, so equal scores may swap places.
            scores.Sort((a, b) => b.Score.CompareTo(a.Score));
            Changed();
        }

        public int GetHighscores(Highscore[] highscores)
        {
            return Copy(scores, highscores);
        }

        /// <summary>
        /// The type argument is not read.
        /// </summary>
        public int GetHighscores(Highscore[] highscores, PlayerIndex player, HighscoreType type)
        {
            string name = NameFromPlayer(player);
            // Entries are matched by name only, so every stored score under that name counts,
            // whichever pad set it.
            return Copy(scores.FindAll(h => h.Gamer == name), highscores);
        }

        public void ClearHighscores()
        {
            scores.Clear();
            Changed();
        }

        public override void Update(GameTime gameTime)
        {
            InitDeviceSelector();
            // HasReadFile is set even when no file exists, because ReadFile then just returns. If
            // Deserialize throws, Update leaves before the flag is set, so the read runs again
            // next frame.
            if (!HasReadFile)
            {
                ReadFile();
                HasReadFile = true;
                Notify();
            }
            // However many changes came in since the last frame, the file is written at most once
            // per Update.
            if (SaveSoon)
            {
                WriteFile();
                SaveSoon = false;
            }
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            Game.Components.Remove(this); //as XNA's components did
            base.Dispose(disposing);
        }

        void Changed()
        {
            SaveSoon = true;
            Notify();
        }

        void Notify()
        {
            // Listeners get the top entry, or null when the table is empty, as after
            // ClearHighscores.
            if (HighscoresChanged != null)
                HighscoresChanged(this, scores.Count > 0 ? scores[0] : null);
        }

        static int Copy(List<Highscore> from, Highscore[] to)
        {
            // Copies as many entries as both sides allow. For example, 12 scores into a 10-slot
            // array copy the highest 10 and return 10. Slots of a larger array past the count keep
            // their old contents.
            int count = Math.Min(from.Count, to.Length);
            from.CopyTo(0, to, 0, count);
            return count;
        }

        string HighscoresFilename
        {
            // The cast ties this component to FlappyAvatarGame and fails inside any other Game.
            get { return ((FlappyAvatarGame)Game).HighScoresFilename; }
        }

        void ReadFile()
        {
            using (StorageContainer container = device.EndOpenContainer(device.BeginOpenContainer(gameName, null, null)))
            {
                // With no file, the in-memory scores stay as they are.
                if (!container.FileExists(HighscoresFilename))
                    return;
                using (Stream stream = container.OpenFile(HighscoresFilename, FileMode.Open))
                {
                    List<Highscore> read = (List<Highscore>)new XmlSerializer(typeof(List<Highscore>)).Deserialize(stream);
                    read.AddRange(scores); //scores set before the file was read
                    read.Sort((a, b) => b.Score.CompareTo(a.Score));
                    scores = read;
                }
            }
        }

        void WriteFile()
        {
            using (StorageContainer container = device.EndOpenContainer(device.BeginOpenContainer(gameName, null, null)))
            using (Stream stream = container.CreateFile(HighscoresFilename))
            {
                // CreateFile replaces the file, so each write holds the full current list.
                new XmlSerializer(typeof(List<Highscore>)).Serialize(stream, scores);
            }
        }
    }
}
