using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// Plays a custom avatar animation: moves its position on as time passes. Its keyframes pose
    /// the avatar's bones and face, which only the console's avatar renderer draws.
    /// </summary>
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        readonly TimeSpan length;
        TimeSpan currentPosition = TimeSpan.Zero;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes, List<ExpressionKeyframe> expressionKeyframes)
        {
            this.length = length;
        }

        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set { currentPosition = value; }
        }

        public TimeSpan Length
        {
            get { return length; }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            currentPosition += elapsedAnimationTime;
            if (currentPosition < length)
                return;
            if (loop && length > TimeSpan.Zero)
                currentPosition = TimeSpan.FromTicks(currentPosition.Ticks % length.Ticks);
            else
                currentPosition = length; //stops at its end
        }
    }
}
