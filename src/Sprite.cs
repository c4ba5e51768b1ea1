/*
 * Draws one frame of a sprite sheet with XNA's SpriteBatch and moves its rotation and frame
 * animation forward by elapsed game time. The constructor takes the sheet and the first frame's
 * area, and that area's size becomes the frame width and height. Update runs each tick: it calls
 * Rotate when a spin rate is set and Animate when a frame rate is set. Both change the rotation
 * and source rectangle that Draw then uses. Position is kept in whole pixels and marks the frame's
 * centre when drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace JetPackPhysicsBase
{
    class Sprite
    {
        Texture2D texture;  // текстура, которая хранит спрайт-лист
        int width, height;
        Rectangle rect; // область спрайта - частичка спрайт-листа
        public Texture2D Texture
        {
            get { return texture; }
            // Setting a texture resets the source area to the whole texture and drops any frame
            // selection, while W and H keep their values.
            set { texture = value; rect = new Rectangle(0,0, texture.Width, texture.Height);}
        }
        Color color = Color.White;

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
        Vector2 position = new Vector2(0, 0); // позиция спрайта

        float lvl = 1f;

      
        Vector2 velocity = new Vector2(0, 0);

        SpriteEffects reflection = SpriteEffects.None;

        float rotation = 0;
        float rotVelocity = 0;

        float scale = 1;
        int frame = 0;

        int frames = 1;

        int animationSpeed = 0; // анимации в секунду

        double timeSincePreviousPic = 0;

        public Vector2 Position
        {
            get { return position; }
            set {
                // Both coordinates are floored to whole pixels, so 3.7 becomes 3 and -0.2 becomes
                // -1.
                position.X = (int)Math.Floor(value.X);
                position.Y = (int)Math.Floor(value.Y);
            }
        }

        public int W { get { return width; } set { width = value; } }
        public int H { get { return height; } set { height = value; } }
        public Rectangle Rect { get { return rect; } set { rect = value; } }
       
        public float Lvl { get { return lvl; } set { lvl = value; } }
        public Vector2 Velocity { get { return velocity; } set { velocity = value; } }
        public SpriteEffects Reflection { get { return reflection; } set { reflection = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
       
        public float RotVelocity { get { return rotVelocity; } set { rotVelocity = value; } }

        public float Scale { get { return scale; } set { scale = value; } }
        public int Frames { get { return frames; } set { frames = value; } }

        public int AnimationSpeed { get { return animationSpeed; } set { animationSpeed = value; } }

        // конструктор
        public Sprite(Texture2D texture, Rectangle rect)
        {
            this.texture = texture; // получаем текстуру
            this.rect = rect; // и область спрайт-листа
            width = rect.Width;
            height = rect.Height;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
                  // The origin is the frame's centre, taken with integer halves (a 33-pixel width
                  // gives 16), so position, rotation and scale all refer to that point.
                  spriteBatch.Draw(texture, position, rect, color, rotation, new Vector2(width / 2, height / 2), scale, reflection, lvl);
        }
         
        public void Update(GameTime time)
        {
            // A positive rate turns clockwise, a negative one counter-clockwise; zero leaves rotation
            // unchanged.
            if (rotVelocity != 0)
                Rotate(time);
            if (animationSpeed > 0)
                Animate(time);
               
            
        }

        public void Rotate(GameTime time)
        {
            double elapsedSecods = time.ElapsedGameTime.TotalSeconds;

            // The rate is per second, so scaling by elapsed seconds keeps the spin independent of
            // frame rate; a rate of 2 over 0.05 s adds 0.1 radians.
            rotation += rotVelocity * (float)elapsedSecods;

        }

        public void Animate(GameTime time)
        {
            // A new frame is due once 1/animationSpeed seconds have built up, which is 0.1 s at
            // speed 10.
            if(timeSincePreviousPic >= 1d/animationSpeed)
            {
                // The index wraps after the last frame, so 4 frames play as 0,1,2,3,0.
                frame = (frame + 1) % frames;

                // Frames lie side by side in one row from x=0, so frame 2 of width 32 starts at
                // x=64, and Y stays unchanged.
                rect.X = frame * width;

                timeSincePreviousPic = 0;
            }
            else
            {
                timeSincePreviousPic += time.ElapsedGameTime.TotalSeconds;
            }
        }
    }


}
