using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace JetPackPhysicsBase.Tests
{
    /// <summary>
    /// The jobs of the game, played through Game1 with its real loop and content at 60 updates a
    /// second. The player starts in the air at (500, 240) and lands on the ground (centre y 390)
    /// within two seconds; keys are pressed after update 120.
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void StartDrawsTheSceneFromTheContent()
        {
            ScriptedGame game = ScriptedGame.Play(10);

            Assert.Equal(ScriptedGame.Background, game.At(790, 10));
            // The ground and the walls have no sprite.
            Assert.Equal(ScriptedGame.Background, game.At(400, 470));
            Assert.Equal(new Rectangle(50, 185, 300, 30), game.Bounds(ScriptedGame.Metal));
            // The astronaut's 350x480 cut, scaled by 0.25, centred on the player.
            Rectangle astronaut = game.Bounds(ScriptedGame.Astronaut);
            Assert.Equal(new Point(88, 120), astronaut.Size);
            Assert.Equal(500, astronaut.Center.X);
            Assert.Equal(new Point(40, 70), game.Bounds(ScriptedGame.Alien).Size);
        }

        [Fact]
        public void GravityBringsThePlayerToRestOnTheGround()
        {
            ScriptedGame game = ScriptedGame.Play(480);

            // Drawn frames may skip the update of the touch itself: the lowest frame drawn near it
            // stands on the ground's top (y 450) or a few updates' fall above, never in it.
            int lowest = game.Frames.Where(f => f.Update < 130).Max(f => f.Astronaut.Bottom);
            Assert.InRange(lowest, 440, 450);
            int touch = game.Frames.First(f => f.Astronaut.Bottom == lowest).Update;
            // Elasticity 0.5 turns the landing speed of 173 into 87 upward: a 37 pixel bounce.
            Assert.InRange(game.Frames.Where(f => f.Update > touch).Min(f => f.Astronaut.Bottom), 410, 416);
            // Then it settles with its feet on the ground.
            Assert.All(game.Frames.Where(f => f.Update > 360), f => Assert.Equal(450, f.Astronaut.Bottom));
        }

        [Theory]
        [InlineData("Up", 420, 500, 25, 0)]     // held under the top wall, whose bottom edge is y -35
        [InlineData("Left", 420, 0, 390, 0)]    // against the left wall, whose right edge is x -35
        [InlineData("Right", 420, 800, 390, 0)] // against the right wall, whose left edge is x 835
        // No thrust: it keeps bouncing where it landed, less than 10 pixels high by now (the
        // alien comes by at update 234).
        [InlineData("Down", 220, 500, 390, 10)]
        public void ArrowKeysThrustThePlayerToTheWalls(string key, int at, int x, int y, int above)
        {
            ScriptedGame game = ScriptedGame.Play(at, (120, "keydown " + key));

            Rectangle expected = Rectangle.Intersect(new Rectangle(x - 44, y - 60, 88, 120),
                                                     new Rectangle(0, 0, 800, 480));
            Rectangle astronaut = game.After(at).Astronaut;
            Assert.InRange(astronaut.Left - expected.Left, -1, 1);
            Assert.InRange(astronaut.Right - expected.Right, -1, 1);
            Assert.InRange(astronaut.Bottom - expected.Bottom, -1 - above, 1);
            Assert.InRange(astronaut.Height - expected.Height, -1, 1);
        }

        [Fact]
        public void PlatformAndWallsStopThePlayerAndPrintTheCollisions()
        {
            // Up to the top wall, a third of a second of Left, then the player falls onto the
            // platform's top (y 185) with no thrust and bounces on it. As with the ground, the
            // frame of the touch itself may not be drawn, and a push from the alien in the same
            // update can leave it a pixel or two in; without the platform it would reach 450.
            ScriptedGame game = ScriptedGame.Play(500, (120, "keydown Up"), (300, "keyup Up"),
                                                  (300, "keydown Left"), (320, "keyup Left"));

            Assert.InRange(game.Frames.Where(f => f.Update > 330).Max(f => f.Astronaut.Bottom), 178, 190);
            Assert.Contains("ovlp: ", game.Output);
            Assert.Contains("RectBody {X:400 Y:-50}", game.Output);
            Assert.Contains("RectBody {X:200 Y:200}", game.Output);
        }

        [Fact]
        public void AlienDriftsWithoutGravityAndBounces()
        {
            ScriptedGame game = ScriptedGame.Play(300);

            // From (250, 400) at (50, 30) per second, in a straight line, until it reaches the
            // ground at half a second.
            AssertMoved(game, 0, 24, 20, 12);
            // Off the ground with elasticity 0.9: up at 27 per second, sideways still 50.
            AssertMoved(game, 60, 120, 50, -27);
            // It meets the landed player near x 465: the bounce (0.9) hands its sideways speed
            // to the player.
            Point met = game.After(260).Alien.Center;
            Assert.Equal(met.X, game.After(300).Alien.Center.X);
            Assert.True(game.After(300).Astronaut.Left > 456);
        }

        [Fact]
        public void DebugOverlayShowsThePlayersValuesAtTheTopLeft()
        {
            ScriptedGame early = ScriptedGame.Play(5);
            ScriptedGame later = ScriptedGame.Play(30);

            // Acceleration, velocity, centre of mass and total force, each on its line over the
            // background, where nothing else is drawn; the values change as the player falls.
            foreach (int line in new[] { 0, 20, 40, 100 })
                Assert.Contains(TopLeft(early, line), c => c != ScriptedGame.Background);
            Assert.NotEqual(TopLeft(early, 20), TopLeft(later, 20));
        }

        private static Color[] TopLeft(ScriptedGame game, int line)
        {
            return Enumerable.Range(line, 20)
                .SelectMany(y => Enumerable.Range(0, 400).Select(x => game.At(x, y))).ToArray();
        }

        private static void AssertMoved(ScriptedGame game, int from, int to, int x, int y)
        {
            Point start = from == 0 ? new Point(250, 400) : game.After(from).Alien.Center;
            Point end = game.After(to).Alien.Center;
            Assert.InRange(end.X - start.X - x, -1, 1);
            Assert.InRange(end.Y - start.Y - y, -1, 1);
        }
    }
}
