using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;

// Each Game1 owns the window and the graphics device: only one may run at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace JetPackPhysicsBase.Tests
{
    /// <summary>
    /// Game1 run by its own loop with the real content for a fixed number of updates. Keys are
    /// pressed on its window with xdotool, as a user would, and after each drawn frame the back
    /// buffer is read to see where the astronaut and the alien stand.
    /// </summary>
    class ScriptedGame : Game1
    {
        // The flat colours of the placeholder art in src/Content.
        public static readonly Color Background = new Color(90, 90, 90);
        public static readonly Color Astronaut = new Color(230, 230, 230);
        public static readonly Color Metal = new Color(150, 75, 30);
        public static readonly Color Alien = new Color(40, 200, 60);
        public const int Width = 800;
        public const int Height = 480;

        private readonly int updates;
        private readonly (int Update, string Command)[] keys;
        private int updated;
        public Color[] Screen = new Color[Width * Height];
        public List<(int Update, Rectangle Astronaut, Rectangle Alien)> Frames =
            new List<(int Update, Rectangle Astronaut, Rectangle Alien)>();
        public string Output;

        private static int played;
        // Games that have run stay referenced, so that no finalizer tears down SDL or GL.
        private static readonly List<ScriptedGame> finished = new List<ScriptedGame>();

        private ScriptedGame(int updates, (int, string)[] keys)
        {
            this.updates = updates;
            this.keys = keys;
            // The windows of earlier games stay open: a game is not disposed, since a second
            // SDL start in one process crashes. Each gets its own title for xdotool to find.
            Window.Title = "ScriptedGame " + ++played;
        }

        /// <summary>
        /// Runs the game for that many updates; each key command ("keydown Up") is given to
        /// xdotool before the update of its number. The console's collision lines are kept.
        /// </summary>
        public static ScriptedGame Play(int updates, params (int, string)[] keys)
        {
            ScriptedGame game = new ScriptedGame(updates, keys);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                game.Run();
            }
            finally
            {
                if (keys.Length > 0)
                    Xdotool("keyup Up Down Left Right");
                Console.SetOut(console);
                finished.Add(game);
            }
            game.Output = output.ToString();
            return game;
        }

        protected override void Update(GameTime gameTime)
        {
            foreach ((int update, string command) in keys)
            {
                if (update == updated)
                {
                    Xdotool("search --name \"^" + Window.Title + "$\" windowfocus --sync");
                    Xdotool(command);
                }
            }
            base.Update(gameTime);
            updated++;
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            GraphicsDevice.GetBackBufferData(Screen);
            Frames.Add((updated, Bounds(Astronaut), Bounds(Alien)));
            if (updated >= updates)
                Exit();
        }

        /// <summary>The first frame drawn after that many updates.</summary>
        public (int Update, Rectangle Astronaut, Rectangle Alien) After(int update)
        {
            return Frames.Find(f => f.Update >= update);
        }

        public Color At(int x, int y)
        {
            return Screen[y * Width + x];
        }

        /// <summary>The smallest rectangle holding every pixel of that colour on the screen.</summary>
        public Rectangle Bounds(Color color)
        {
            int left = Width, top = Height, right = -1, bottom = -1;
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (At(x, y) == color)
                    {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }
            return right < 0 ? Rectangle.Empty : new Rectangle(left, top, right - left + 1, bottom - top + 1);
        }

        private static void Xdotool(string arguments)
        {
            using (Process xdotool = Process.Start("xdotool", arguments))
            {
                xdotool.WaitForExit();
            }
        }
    }
}
