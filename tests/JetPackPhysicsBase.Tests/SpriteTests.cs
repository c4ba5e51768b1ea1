/*
 * Checks the Sprite rules that need no texture: whole-pixel positions, rotation driven by a rate
 * over elapsed time, and animation frames stepping across a sheet and wrapping. Every test builds
 * its sprite on a 32x48 cut with a null texture and drives it with hand-made game times.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace JetPackPhysicsBase.Tests
{
    public class SpriteTests
    {
        // These rules never touch the texture.
        private static Sprite Sheet()
        {
            return new Sprite(null, new Rectangle(0, 0, 32, 48));
        }

        private static GameTime Seconds(double seconds)
        {
            // Only the elapsed time is set and the total stays zero, so these results follow from
            // the elapsed time alone.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void PositionIsFlooredToWholePixels()
        {
            Sprite sprite = Sheet();

            // -0.2 becomes -1, not 0: the value is floored, not truncated toward zero.
            sprite.Position = new Vector2(3.7f, -0.2f);

            Assert.Equal(new Vector2(3, -1), sprite.Position);
        }

        [Fact]
        public void UpdateRotatesAtAPositiveOrNegativeRate()
        {
            Sprite sprite = Sheet();
            sprite.RotVelocity = 2;
            // A rate of 2 for half a second gives a rotation of 1, and the rate of -2 then brings
            // it back to 0.
            sprite.Update(Seconds(0.5));
            Assert.Equal(1, sprite.Rotation, 5);

            sprite.RotVelocity = -2;
            sprite.Update(Seconds(0.5));
            Assert.Equal(0, sprite.Rotation, 5);
        }

        [Fact]
        public void UpdateStepsFramesAcrossTheSheetAndWraps()
        {
            Sprite sprite = Sheet();
            sprite.Frames = 2;
            sprite.AnimationSpeed = 10;

            // A frame is due once a tenth of a second has gathered; the step itself adds no time.
            int[] xs = new int[6];
            for (int i = 0; i < xs.Length; i++)
            {
                sprite.Update(Seconds(0.05));
                xs[i] = sprite.Rect.X;
            }

            // Each step moves the cut right by its width of 32, and the step after the second
            // frame wraps it back to 0.
            Assert.Equal(new[] { 0, 0, 32, 32, 32, 0 }, xs);
        }
    }
}
