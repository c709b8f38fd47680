// Stand-in for XNA on the phone (Microsoft.Xna.Framework and its Content, Graphics, Audio and Touch
// parts): only what the game page uses. Nothing is rendered or heard: the sprite batch records what a
// frame drew and the sound effect what it played, for the host to read.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero => new Vector2(0, 0);

        public static Vector2 Divide(Vector2 value, float divider) => new Vector2(value.X / divider, value.Y / divider);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);

        public static Vector2 operator *(Vector2 value, float scale) => new Vector2(value.X * scale, value.Y * scale);

        public void Normalize()
        {
            float length = MathF.Sqrt(X * X + Y * Y);
            X /= length;
            Y /= length;
        }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public bool Contains(int x, int y) => x >= X && x < X + Width && y >= Y && y < Y + Height;
    }

    public struct Color
    {
        public uint PackedValue;

        public static Color White => new Color { PackedValue = 0xFFFFFFFF };
        public static Color Black => new Color { PackedValue = 0xFF000000 };
    }

    public class GameTimerEventArgs : EventArgs
    {
        public TimeSpan ElapsedTime { get; internal set; }
    }

    /// <summary>Raised by the host: each frame, every started timer raises Update, then Draw.</summary>
    public class GameTimer
    {
        static readonly List<GameTimer> started = new List<GameTimer>();

        public TimeSpan UpdateInterval { get; set; }
        public event EventHandler<GameTimerEventArgs> Update;
        public event EventHandler<GameTimerEventArgs> Draw;

        public void Start()
        {
            if (!started.Contains(this))
                started.Add(this);
        }

        public void Stop() => started.Remove(this);

        /// <summary>The host's frame.</summary>
        public static void RunFrame()
        {
            foreach (GameTimer timer in started.ToArray())
            {
                var e = new GameTimerEventArgs { ElapsedTime = timer.UpdateInterval };
                timer.Update?.Invoke(timer, e);
                timer.Draw?.Invoke(timer, e);
            }
        }
    }

    public class SharedGraphicsDeviceManager
    {
        public SharedGraphicsDeviceManager()
        {
            Current = this;
        }

        public static SharedGraphicsDeviceManager Current { get; private set; }
        public GraphicsDevice GraphicsDevice { get; } = new GraphicsDevice();
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
    }
}

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>Loads the shipped files: Name.png, Name.wav and Name.spritefont under RootDirectory.</summary>
    public class ContentManager
    {
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            string file = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName);
            if (typeof(T) == typeof(Texture2D))
                return (T)(object)new Texture2D(File.ReadAllBytes(file + ".png")) { Name = assetName };
            if (typeof(T) == typeof(SoundEffect))
                return (T)(object)new SoundEffect(File.ReadAllBytes(file + ".wav")) { Name = assetName };
            return (T)(object)new SpriteFont(float.Parse(XElement.Load(file + ".spritefont").Descendants("Size").First().Value));
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        /// <summary>Whether Silverlight shares the device with XNA (SetSharingMode).</summary>
        public bool IsShared { get; internal set; }

        public void Clear(Color color)
        {
        }
    }

    public static class GraphicsDeviceExtensions
    {
        public static void SetSharingMode(this GraphicsDevice device, bool enabled) => device.IsShared = enabled;
    }

    public class Texture2D
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            Width = width;
            Height = height;
        }

        // A PNG file: its IHDR chunk holds the width and height.
        internal Texture2D(byte[] png)
            : this(null, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)))
        {
        }

        public string Name { get; set; }
        public int Width { get; }
        public int Height { get; }
    }

    public class SpriteFont
    {
        readonly float size;

        internal SpriteFont(float size)
        {
            this.size = size;
        }

        /// <summary>Each character is taken as half the font's size wide, and a line as its size high.</summary>
        public Vector2 MeasureString(string text) => new Vector2(text.Length * size / 2, size);
    }

    /// <summary>Records what each frame draws: a texture's name, or a text in double quotes, and where.</summary>
    public class SpriteBatch
    {
        public static readonly List<(string Item, Vector2 Position)> LastFrame = new List<(string, Vector2)>();

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        public void Begin() => LastFrame.Clear();

        public void Draw(Texture2D texture, Vector2 position, Color color) => LastFrame.Add((texture.Name, position));

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) => LastFrame.Add(("\"" + text + "\"", position));

        public void End()
        {
        }
    }

    /// <summary>Renders a Silverlight element into a texture: here a blank one, named "page".</summary>
    public class UIElementRenderer
    {
        public UIElementRenderer(UIElement rootElement, int textureWidth, int textureHeight)
        {
            Texture = new Texture2D(null, textureWidth, textureHeight) { Name = "page" };
        }

        public Texture2D Texture { get; }

        public void Render()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        /// <summary>The name of each sound played, in order, for the host to read.</summary>
        public static readonly List<string> Played = new List<string>();

        internal SoundEffect(byte[] wave)
        {
        }

        public string Name { get; set; }

        public bool Play()
        {
            Played.Add(Name);
            return true;
        }
    }
}

namespace Microsoft.Xna.Framework.Input.Touch
{
    [Flags]
    public enum GestureType { None = 0, Tap = 1, Flick = 2 }

    public struct GestureSample
    {
        public GestureSample(GestureType gestureType, Vector2 position, Vector2 delta)
        {
            GestureType = gestureType;
            Position = position;
            Delta = delta;
        }

        public GestureType GestureType { get; }
        public Vector2 Position { get; }
        public Vector2 Delta { get; }
    }

    /// <summary>The host fills the gesture queue with AddGesture; only enabled gestures join it.</summary>
    public static class TouchPanel
    {
        static readonly Queue<GestureSample> gestures = new Queue<GestureSample>();

        public static GestureType EnabledGestures { get; set; }
        public static bool IsGestureAvailable => gestures.Count > 0;

        public static GestureSample ReadGesture() => gestures.Dequeue();

        public static void AddGesture(GestureSample gesture)
        {
            if ((EnabledGestures & gesture.GestureType) != 0)
                gestures.Enqueue(gesture);
        }
    }
}
