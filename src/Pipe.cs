/*
 * Holds one pipe's state and keeps its collision box in step with its size and place: setting
 * length or position rebuilds a rectangle 128 wide and length tall, with its top-left corner at
 * position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FlappyAvatar
{
    class Pipe
    {
        public bool moving = false;
        public bool movingUP = true;
        public float travelDistance;
        public bool alreadyCounted = false;
        /// <summary>
        /// Only the length and position setters rebuild collisionRectangle, so writing _length or
        /// _position directly leaves a stale box, and the box stays empty until one setter runs.
        /// </summary>
        public float _length = 180;
        public bool onTop = false;
        public float _height;
        public Vector2 _position = new Vector2(0,0);
        public float length {
            get { return _length; }
            set
            {
                _length = value;
                collisionRectangle = new Rectangle((int)_position.X, (int)_position.Y, 128, (int)length); // width & height 
            }
        }
        public Vector2 position
        {
            get { return _position; }
            set
            {
                _position = value;
                // Casting to int truncates toward zero, so a position of (10.7, -3.5) gives a box
                // at (10, -3).
                collisionRectangle = new Rectangle((int)_position.X, (int)_position.Y, 128, (int)length); // width & height 
            }
        }
        public Rectangle collisionRectangle = new Rectangle(); 
    }
}
