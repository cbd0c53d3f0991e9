/*
 * Holds one player's game state and avatar drawing state as public fields that other code reads
 * and writes; its only logic is the collision rectangle.
 */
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
        public Vector2 projectedPosition;
        public Rectangle collisionRectangle //where the camera draws the avatar: its column, at its screen height
        {
            // Height counts 80-pixel steps up from the bottom of a 720-pixel screen, and the box
            // is centred on that point. For example, height 4 gives a top of 720 - 320 - 32 = 368.
            get { return new Rectangle(510, (int)(720 - height * 80) - 32, 140, 64); }
        }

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
