/*
 * Tiles one texture over a 1280 by 720 screen, shifted sideways by an offset that UpdateX moves
 * and wraps. Load must run first, because the other calls read the texture's size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlappyAvatar
{
    class ScrollingBackground
    {
        Texture2D texture;
        float x = 0;

        public void Load(GraphicsDevice device, Texture2D backgroundTexture)
        {
            texture = backgroundTexture;
        }

        public void UpdateX(float amount)
        {
            x = (x + amount) % texture.Width; //wraps round once a whole texture has passed
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // A positive offset starts one tile further left so no gap shows at the left edge. For
            // example, a 512-wide texture with x = 100 starts at -412.
            float startX = x > 0 ? x - texture.Width : x;
            for (float drawX = startX; drawX < 1280; drawX += texture.Width)
            {
                for (int drawY = 0; drawY < 720; drawY += texture.Height)
                {
                    spriteBatch.Draw(texture, new Vector2(drawX, drawY), Color.White);
                }
            }
        }
    }
}
