// Stand-in for XNA's Video and VideoPlayer, compiled into the game so that it takes the place of
// MonoGame's (which throws on DesktopGL). A video is its size and length; playing it runs for that
// length and shows a blank frame. Videos load through VideoReader from .xnb files that hold the
// width, the height and the length in seconds.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public class Video
    {
        internal GraphicsDevice GraphicsDevice;

        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public TimeSpan Duration { get; internal set; }
    }

    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            Video video = new Video();
            video.GraphicsDevice = graphics.GraphicsDevice;
            video.Width = input.ReadInt32();
            video.Height = input.ReadInt32();
            video.Duration = TimeSpan.FromSeconds(input.ReadSingle());
            return video;
        }
    }

    public class VideoPlayer : IDisposable
    {
        Video video;
        Texture2D frame;
        readonly Stopwatch clock = new Stopwatch();

        public float Volume { get; set; }

        public MediaState State
        {
            get { return video != null && clock.Elapsed < video.Duration ? MediaState.Playing : MediaState.Stopped; }
        }

        public void Play(Video video)
        {
            this.video = video;
            if (frame == null || frame.Width != video.Width || frame.Height != video.Height)
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
            clock.Restart();
        }

        public Texture2D GetTexture()
        {
            return frame;
        }

        public void Dispose()
        {
            if (frame != null)
                frame.Dispose();
        }
    }
}
