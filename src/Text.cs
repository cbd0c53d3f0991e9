/*
 * Describes on-screen text that joins TextManager.Global when built and leaves it on Dispose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlappyAvatar
{ 
    public class Text : IDisposable
    {
        internal string data_;

        internal string[] lines_;

        public Vector2 Pos;
        public Color Color;
        public SpriteFont Font;

        public bool Visible;

        public void Dispose()
        {
            TextManager.Global.RemoveText(this);
        }

        internal Text(string text, Vector2 pos, Color color, SpriteFont font)
        {
            // The object is registered before any field is set, so it is already listed while its
            // fields still hold defaults.
            TextManager.Global.AddText(this);

            Data = text;
            Pos = pos;
            Color = color;
            Font = font;
            Visible = true;
        }

        public string Data
        {
            // Clears lines_ on each change, so it never holds lines from an earlier string.
            set 
            {
                data_ = value; 
                lines_ = null;
            }
            get
            {
                return data_;
            }
        }
    }
}
