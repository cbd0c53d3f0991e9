using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// One bone's transform at a time of the animation.
    /// </summary>
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    /// <summary>
    /// The avatar's face at a time of the animation.
    /// </summary>
    public class ExpressionKeyframe
    {
        public TimeSpan Time;
        public int Expression;
    }

    /// <summary>
    /// A custom avatar animation as the content pipeline writes it.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public string Name;
        public TimeSpan Length;
        public List<Keyframe> Keyframes = new List<Keyframe>();
        public List<ExpressionKeyframe> ExpressionKeyframes = new List<ExpressionKeyframe>();
    }

    /// <summary>
    /// Reads a CustomAvatarAnimationData from its .xnb file.
    /// </summary>
    public class CustomAvatarAnimationDataReader : ContentTypeReader<CustomAvatarAnimationData>
    {
        protected override CustomAvatarAnimationData Read(ContentReader input, CustomAvatarAnimationData existingInstance)
        {
            CustomAvatarAnimationData data = new CustomAvatarAnimationData();
            data.Name = input.ReadString();
            data.Length = TimeSpan.FromTicks(input.ReadInt64());
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Keyframe keyframe = new Keyframe();
                keyframe.Bone = input.ReadInt32();
                keyframe.Time = TimeSpan.FromTicks(input.ReadInt64());
                keyframe.Transform = input.ReadMatrix();
                data.Keyframes.Add(keyframe);
            }
            count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ExpressionKeyframe keyframe = new ExpressionKeyframe();
                keyframe.Time = TimeSpan.FromTicks(input.ReadInt64());
                keyframe.Expression = input.ReadInt32();
                data.ExpressionKeyframes.Add(keyframe);
            }
            return data;
        }
    }
}
