using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace JetPackPhysicsBase.Tests
{
    public class BodyTests
    {
        private const double Frame = 1.0 / 60;

        // A static 40x40 box centred on (100, 100): its edges are 80 and 120 on both axes.
        private static RectBody Box()
        {
            return new RectBody(1, 0.0f, new Vector2(100, 100), 40, 40, Vector2.Zero);
        }

        private static GameTime Seconds(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Theory]
        // Moving right, level with the box: no relative Y motion forces the X axis.
        [InlineData(75, 100, 50, 0, 1, 0, 5)]
        // Moving up, straight: the normal points up and the overlap is taken positive.
        [InlineData(100, 125, 0, -50, 0, -1, 5)]
        // Both axes moving: X overlap happened within this frame, Y overlap did not.
        [InlineData(73, 95, 600, 600, 1, 0, 3)]
        // Neither within the frame: the axis reached sooner (Y) wins.
        [InlineData(95, 73, 60, 60, 0, 1, 3)]
        public void IsCollidingPushesOutAlongOneAxis(float x, float y, float vx, float vy,
                                                     float nx, float ny, float expectedOverlap)
        {
            RectBody body = new RectBody(0, 1.0f, new Vector2(x, y), 20, 20, new Vector2(vx, vy));

            Assert.True(body.isColliding(Box(), 0.5f, Frame, out Vector2 normal, out float overlap, out _));

            Assert.Equal(new Vector2(nx, ny), normal);
            Assert.Equal(expectedOverlap, overlap);
        }

        [Fact]
        public void APointBodyCollidesWhenItsCentreIsInsideTheBox()
        {
            PhysicalBody point = new PhysicalBody(0, 1.0f, new Vector2(115, 100), new Vector2(-50, 0));

            // Seen from the box, which moves right relative to the point.
            Assert.True(Box().isColliding(point, 0.5f, Frame, out Vector2 normal, out float overlap, out _));
            Assert.Equal(new Vector2(1, 0), normal);
            Assert.Equal(5, overlap);
            // Seen from the point, the box's answer with the normal flipped.
            Assert.True(point.isColliding(Box(), 0.5f, Frame, out normal, out overlap, out _));
            Assert.Equal(new Vector2(-1, 0), normal);
            Assert.Equal(5, overlap);

            point.Centerofmass = new Vector2(125, 100);
            Assert.False(Box().isColliding(point, 0.5f, Frame, out _, out _, out _));
        }

        [Fact]
        public void ImpulseAndResolveBounceABodyOffAStaticOne()
        {
            // Falling at 30 onto the box's top with 5 pixels of overlap, elasticity 0.9.
            RectBody body = new RectBody(0, 0.00002f, new Vector2(100, 75), 20, 20, new Vector2(0, 30));
            Assert.True(body.isColliding(Box(), 0.9f, Frame, out Vector2 normal, out float overlap, out float impulse));

            body.Resolve(impulse, normal, -overlap);

            Assert.Equal(new Vector2(100, 70), body.Centerofmass);
            Assert.Equal(0, body.Velocity.X);
            Assert.Equal(-27, body.Velocity.Y, 3);
        }

        [Fact]
        public void ResolveSnapsSpeedsUnderTenToZero()
        {
            PhysicalBody body = new PhysicalBody(0, 1.0f, Vector2.Zero, new Vector2(9.9f, -10));

            body.Resolve(0, new Vector2(0, 1), 0);

            Assert.Equal(new Vector2(0, -10), body.Velocity);
        }

        [Fact]
        public void UpdateClampsTheSpeedAndKeepsTheRectCentred()
        {
            RectBody body = new RectBody(0, 1.0f, new Vector2(100.7f, 100), 20, 30, Vector2.Zero);
            body.ApplyForce("thrust", new Vector2(3000, 4000));

            body.Update(Seconds(1));

            // (3000, 4000) scaled down to a speed of 200.
            Assert.Equal(120, body.Velocity.X, 3);
            Assert.Equal(160, body.Velocity.Y, 3);
            Assert.Equal(new Rectangle(210, 245, 20, 30), body.Rect);
        }

        [Fact]
        public void ApplyForceReplacesAForceOfTheSameName()
        {
            PhysicalBody body = new PhysicalBody(0, 1.0f, Vector2.Zero, Vector2.Zero);
            body.ApplyForce("gravity", new Vector2(0, 10));
            body.ApplyForce("jetpac", new Vector2(0, -50));
            body.ApplyForce("jetpac", new Vector2(0, -20));

            body.Update(Seconds(1));

            Assert.Equal(new Vector2(0, -10), body.Velocity);
        }
    }
}
