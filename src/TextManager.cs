/*
 * Draws the highscore screen on top of the game, but only while the game state is highscoreMenu.
 * texts_ holds the entries: the first acts as a header, and each later one becomes a ranked row
 * with a medal picked from its points and a red overdraw when it matches a current highscore
 * string. Each entry's text is wrapped into lines by CalculateLines the first time it is drawn.
 * NewText only builds a Text; AddText and RemoveText manage the list, and Global points at the
 * most recently constructed manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;

namespace FlappyAvatar
{
    public class TextManager : DrawableGameComponent
    {
        /// <summary>
        /// Set by the constructor, so it refers to whichever TextManager was created last.
        /// </summary>
        public static TextManager Global;

        /// <summary>
        /// List order is the ranking: index 0 is the header, and index i (i &gt; 0) is drawn as row
        /// "#i".
        /// </summary>
        List<Text> texts_ = new List<Text>();

        public TextManager(FlappyAvatarGame g)
            : base(g)
        {
            // DrawOrder is 'very high', this is so that it draws on top of the game.
            DrawOrder = 100000; //<-- Draws after everything else.

            Global = this;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Only the Y of 360 is used, as the top of the row list.
            Vector2 firstPlace = new Vector2((1280 / 2), 360);

            SpriteBatch spriteBatch = FlappyAvatarGame.spriteBatch;
            base.Draw(gameTime);

            if (FlappyAvatarGame.currentGameState == FlappyAvatarGame.gameState.highscoreMenu)
            {
                spriteBatch.Begin();

                if (FlappyAvatarGame.contentLoaded){
                    Vector2 scale = new Vector2(FlappyAvatarGame.safeBounds.Width / 1280f, FlappyAvatarGame.safeBounds.Height / 720f);
                    Vector2 pos = new Vector2(FlappyAvatarGame.safeBounds.Left + (68 * scale.X), FlappyAvatarGame.safeBounds.Top + ((64 * FlappyAvatarGame.textscale) * scale.Y));
                    float y = FlappyAvatarGame.textscale;
                }
                // Reset every frame and then incremented once per line of each visible non-header
                // entry, before the on-screen check, so off-screen rows are counted too.
                FlappyAvatarGame.scoreCount = 0;
                for (int i = 0; i < texts_.Count; i++)
                {
                    Text t = texts_[i];
                    if (t.Visible)
                    {
                        // Wrapping is done once and cached in lines_. RemoveAllText drops the
                        // entries but does not clear it.
                        if (t.lines_ == null)
                            CalculateLines(t);

                        Vector2 pos = t.Pos;
                        // Rows are drawn whenever global scores are viewable, and otherwise only
                        // when the header reads "Local highscores".
                        if ((FlappyAvatarGame.canViewGlobalScores == false && texts_[0].lines_[0] == "Local highscores") || FlappyAvatarGame.canViewGlobalScores == true)
                        {
                            foreach (string line_ in t.lines_) {
                                if (i > 0)
                                {
                                    FlappyAvatarGame.scoreCount += 1;
                                    // Y depends only on i, so every wrapped line of one entry
                                    // shares a position. Example: i = 3 with offsetY 0 gives 360 +
                                    // 2 * LineSpacing - 2.
                                    pos = new Vector2((197 + 35), firstPlace.Y + ((i - 1) * FlappyAvatarGame.ScoreFont.LineSpacing) - 2 - FlappyAvatarGame.offsetY);

                                    // offsetY scrolls the list, and rows outside [358, 720) are
                                    // skipped. Row 1 at offsetY 0 sits exactly at 358.
                                    if (pos.Y >= 358 && pos.Y < 720)
                                    {
                                       string[] parts = line_.Split();
                                       // Points are read from the sixth whitespace-separated word
                                       // from the end, so a row line needs at least six words.
                                       int points = Convert.ToInt32(parts[parts.Length - 6]);
                                       // Tiers: 10–49 bronze, 50–99 silver, 100 and up gold, and
                                       // no medal below 10. The medal sits 24 px left of the row,
                                       // scaled to 0.35.
                                       if (points >= 10 && points < 50)
                                       {
                                           spriteBatch.Draw(FlappyAvatarGame.bronzeMedal_texture, pos - new Vector2(24, 0), new Rectangle(0, 0, 58, 106), Color.White, 0, new Vector2(), 0.35f, SpriteEffects.None, 0);
                                       }
                                       if (points >= 50 && points < 100)
                                       {
                                           spriteBatch.Draw(FlappyAvatarGame.silverMedal_texture, pos - new Vector2(24, 0), new Rectangle(0, 0, 58, 106), Color.White, 0, new Vector2(), 0.35f, SpriteEffects.None, 0);
                                       }
                                       if (points >= 100)
                                       {
                                           spriteBatch.Draw(FlappyAvatarGame.goldMedal_texture, pos - new Vector2(24, 0), new Rectangle(0, 0, 58, 106), Color.White, 0, new Vector2(), 0.35f, SpriteEffects.None, 0);
                                       }
                                        // The black copy shifted 1 px left and 1 px down gives a
                                        // drop shadow under the coloured text.
                                        spriteBatch.DrawString(t.Font, string.Format("#{0} {1}", i, line_), pos - new Vector2(1, -1), Color.Black);
                                        spriteBatch.DrawString(t.Font, string.Format("#{0} {1}", i, line_), pos, t.Color);
                                        string[] newScoreParts = line_.Split();
                                        foreach (string s in FlappyAvatarGame.currentHighscoreStrings)
                                        {
                                            string[] savedScore = s.Split();
                                            // Row words 0, 2, 4, 5 and 6 are compared with saved
                                            // words 0, 2, 3, 4 and 5. A match redraws the row in
                                            // red over the normal colour.
                                            if (newScoreParts[0] == savedScore[0] && newScoreParts[2] == savedScore[2] && newScoreParts[4] == savedScore[3] && newScoreParts[5] == savedScore[4] && newScoreParts[6] == savedScore[5])
                                            {
                                                spriteBatch.DrawString(t.Font, string.Format("#{0} {1}", i, line_), pos, Color.Red);
                                                   
                                            }
                                           
                                        }
                                    }

                                }
                            }
                        }
                    }

                }
                // Drawn after the rows so that the frame sits above them.
                spriteBatch.Draw(FlappyAvatarGame.highScore_texture, new Rectangle(0,0,1280,720), Color.White);
                if (FlappyAvatarGame.canViewGlobalScores == false)
                {
                    if (texts_.Count == 0)
                    {
                        // The origin (210, 125) centres the 420x250 image 64 px below the viewport
                        // centre. It appears when there are no entries, or when the header asks
                        // for global scores that can't be viewed.
                        spriteBatch.Draw(FlappyAvatarGame.cantViewHighscores, new Vector2(GraphicsDevice.Viewport.Width / 2, GraphicsDevice.Viewport.Height / 2 + 64), new Rectangle(0, 0, 420, 250), Color.White, 0f, new Vector2(210, 125), 1f, SpriteEffects.None, 0);
                    }
                    else if(texts_.Count > 0 && texts_[0].lines_[0] == "Global highscores")
                    { 
                    spriteBatch.Draw(FlappyAvatarGame.cantViewHighscores, new Vector2(GraphicsDevice.Viewport.Width / 2, GraphicsDevice.Viewport.Height / 2 + 64), new Rectangle(0, 0, 420, 250), Color.White, 0f, new Vector2(210, 125), 1f, SpriteEffects.None, 0);
                    }
                }
                if (texts_.Count > 0) { 
                // The header's first line is drawn last, yellow with a shadow at (833, 214), so
                // nothing covers it.
                spriteBatch.DrawString(texts_[0].Font, texts_[0].lines_[0], new Vector2(835, 212) - new Vector2(2, -2), Color.Black);
                spriteBatch.DrawString(texts_[0].Font, texts_[0].lines_[0], new Vector2(835, 212), Color.Yellow);
                }
                spriteBatch.End();
                
            }
        }
        void CalculateLines(Text t)
        {
            List<string> newLines = new List<string>();

            string text = t.data_;

            // The wrap width runs from Pos.X to 128 px short of 1280, with a floor of 320.
            // Example: Pos.X 900 gives 252, which is raised to 320.
            int w = (int)((1280-128) - t.Pos.X) ;

            if (w < 320) w = 320;

            while (text != "")
            {
                Vector2 mSize = t.Font.MeasureString(text);
                if (mSize.X > w)
                {
                    // The cut is estimated from the average character width. Example: 40
                    // characters measuring 800 px with w = 400 gives 20. Clamping to at least 10
                    // (or the full length) means each pass consumes text, so the loop ends.
                    int pos = (int)(text.Length * w / mSize.X);
                    if (pos < 10)
                        pos = 10;
                    if (pos > text.Length)
                        pos = text.Length;

                    // IsAlpha is true for non-letters, so this skips a run of non-letters and the
                    // next loop skips letters. The line therefore ends just after a letter run.
                    while (pos < text.Length && IsAlpha(text[pos]))
                        ++pos;

                    while (pos < text.Length && !IsAlpha(text[pos]))
                        ++pos;

                    newLines.Add(text.Substring(0, pos));
                    text = text.Substring(pos);
                }
                else
                {
                    newLines.Add(text);
                    text = "";
                }
            }
            t.lines_ = newLines.ToArray();
        }

        public void RemoveAllText()
        {
            texts_ = new List<Text>();
        }

        public static bool IsAlpha(char ch)
        {
            // Returns true for anything outside A–Z and a–z, that is below 65, above 122 or in
            // 91–96.
            return (ch < 65 || ch > 122 || (ch > 90 && ch < 97));
        }

        public Text NewText(string text, Vector2 pos)
        {
            return NewText(text, pos, Color.White, FlappyAvatarGame.ScoreFont);
        }

        public Text NewText(string text, Vector2 pos, Color color)
        {
            return NewText(text, pos, color, FlappyAvatarGame.ScoreFont);
        }

        public Text NewText(string text, Vector2 pos, Color color, SpriteFont font)
        {
            // The new Text is not added to texts_ here; AddText does that.
            return new Text(text, pos, color, font);
        }

        internal void RemoveText(Text t)
        {
            texts_.Remove(t);
        }

        internal void AddText(Text t)
        {
            texts_.Add(t);
        }
    }

}
