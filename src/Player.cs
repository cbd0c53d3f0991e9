using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace FlappyAvatar
{
    class Player
    {
        public bool active = false;
        public bool crashed = false;
        public bool newBest = false;
        public bool didCrashAnimation = false;
        public int score = 0;
        public int best = 0;
        public float height;
        public float destHeight;
        public float rotation;
        public float destRotation;
        public float crashTimer;
        public float crashScale = 1;
        public Vector2 crashLocation;
        public Vector2 position = new Vector2(0, 0);
        public Vector2 _projectedPosition;
        public Vector2 projectedPosition
        {
            get { return _projectedPosition; }
            set
            {
                _projectedPosition = value;
                collisionRectangle = new Rectangle(510, (int)_projectedPosition.Y - 32, 140, 64); // the column the camera draws the avatar in
            }
        }
        public Rectangle collisionRectangle = new Rectangle();

        //Avatar
        public IAvatarAnimation[] animations;
        public AnimationType currentType;
        public AvatarDescription avatarDescription;
        public AvatarRenderer avatarRenderer;
        public Matrix projection;
        public Matrix view;
        public Matrix world;
    }
}
