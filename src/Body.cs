/*
 * Moves 2D bodies each frame from named forces and detects and resolves collisions between
 * axis-aligned rectangles and point-like bodies. Update integrates the summed force over the frame
 * time, caps the speed and advances the center of mass. isColliding reports a unit normal, an
 * overlap depth and an impulse; Resolve then shifts the center by a given offset along the normal
 * and adds the impulse to the velocity. RectBody keeps its integer rectangle centered on the
 * center of mass, recomputing it after Update and Resolve so later intersection tests use the new
 * position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetPackPhysicsBase
{
    class PhysicalBody
    {
        /// <summary>
        /// Integer category exposed through EType; nothing in this class uses it as a coefficient.
        /// </summary>
        private int elasticity_type;
        /// <summary>
        /// With 0, Update gives zero acceleration and Resolve adds no velocity, so the body never
        /// gains speed from forces or impulses.
        /// </summary>
        protected float invMass; //also could be sotring Mass object

        protected Vector2 centerofmass;
        protected Vector2 velocity;
        protected Vector2 acceleration;
        /// <summary>
        /// Keyed by name, so applying a force under an existing key replaces it instead of adding
        /// to it.
        /// </summary>
        private Dictionary<string, Vector2> forces; //sum forces for totalF
        /// <summary>
        /// Cached sum of all entries in forces, rebuilt on every ApplyForce; Update reads only this
        /// value.
        /// </summary>
        private Vector2 totalForce;//F
        private Sprite sprite;//not necessary for the simulation
        public int EType { get { return elasticity_type; } }
        public float InvMass { get { return invMass; } }
        public Vector2 Centerofmass { get { return centerofmass; } set { centerofmass = value; } }
        public Vector2 Velocity { get { return velocity; } }
        public Sprite GetSetSprite { get { return sprite; } set { sprite = value; sprite.Position = centerofmass; } }
        /// <summary>
        /// MAXSPEED caps the velocity magnitude in Update; MINSPEED is the per-component threshold
        /// below which Resolve sets speed to zero.
        /// </summary>
        private float MAXSPEED = 200.0f;
        private float MINSPEED = 10.0f;


        public PhysicalBody(int type, float invMass, Vector2 pos, Vector2 vel)
        {
            elasticity_type = type;
            this.invMass = invMass;
            centerofmass = pos;
            velocity = vel;
            forces = new Dictionary<string, Vector2>();
            totalForce = Vector2.Zero;
        }

        public void ApplyForce(string key, Vector2 force)
        {
            forces[key] = force;
            SumForces();
        }

        public void SumForces()
        {
            // Starting from zero means a replaced force is not counted twice.
            totalForce = Vector2.Zero;
            foreach (Vector2 force in forces.Values)
                totalForce += force;
        }

        public void Draw(SpriteBatch spriteBatch)
        {

            // Bodies without a sprite are simulated but not drawn.
            if (sprite != null)
            {
                sprite.Position = centerofmass;
                sprite.Draw(spriteBatch);
            }
        }
        public void DrawDebugInfo(SpriteBatch sb, SpriteFont font)
        {
            sb.DrawString(font, "acceleration: " + acceleration,
               new Vector2(0, 0), Color.White);
            sb.DrawString(font, "velocity: " + velocity, new
               Vector2(0, 20), Color.White);
            // Reads sprite.Position, so a sprite must be assigned before this is called.
            sb.DrawString(font, "centerofmass: " + centerofmass + " " + sprite.Position, new
               Vector2(0, 40), Color.White);
            sb.DrawString(font, "total force: " + totalForce, new
               Vector2(0, 100), Color.White);
        }
        ///Bodies can derive from PhysicalBody to create
        ///other Body types
        public virtual void Update(GameTime time)
        {

            // Velocity is updated before position, so the move uses the new velocity: invMass 0.5,
            // force (0,10), dt 0.1 gives acceleration (0,5), velocity +(0,0.5), then position
            // +velocity*0.1.
            double timeInSeconds = time.ElapsedGameTime.TotalSeconds;
            acceleration = new Vector2(0, 0);
            acceleration = totalForce * invMass; //because F = invMass * A
            velocity = velocity + (acceleration * (float)timeInSeconds);
            // The direction is kept and only the length is cut: (300,400) has length 500,
            // normalizes to (0.6,0.8) and becomes (120,160).
            if (velocity.Length() > MAXSPEED)
            {
                velocity.Normalize();
                velocity *= MAXSPEED;
            }
            centerofmass = centerofmass + (velocity * (float)timeInSeconds);

        }



        public virtual bool isColliding(PhysicalBody other, float elasticity, double deltaT,
                   out Vector2 normal, out float overlap, out float impulse)
        {
            bool collision = false;
            Vector2 otherNormal;
            // Rectangle tests live in RectBody, so the roles are swapped and the returned normal
            // is negated to point from this body's side.
            if (other is RectBody)
            {
                collision = other.isColliding(this, elasticity, deltaT, out otherNormal, out overlap, out impulse);
                normal = -1 * otherNormal;
            }
            else//must be a circle
            {
                // Two non-rectangle bodies count as colliding only when their centers are exactly
                // equal; overlap is 0, so Resolve moves neither.
                collision = (centerofmass == other.Centerofmass);
                Vector2 n = Vector2.Add(centerofmass, other.Centerofmass);
                normal = new Vector2(n.Y, n.X);
                normal.Normalize();
                overlap = 0;
                impulse = Impulse(velocity, other.Velocity, normal, invMass, other.InvMass, elasticity);
            }

            return collision;
        }

        protected float Impulse(Vector2 velA, Vector2 velB, Vector2 n, float invMA, float invMB, float e)
        {
            // Example: vA (0,10), vB zero, n (0,1), e 0.5, invMA 1, invMB 0 gives j = -1.5*10/1 =
            // -15; Resolve adds j*invMass*n = (0,-15), leaving (0,-5), a rebound at half speed.
            float j = -(1 + e) * (Vector2.Dot(velA - velB, n)) / (Vector2.Dot(n, n) * (invMA + invMB));
            return j;
        }

        public virtual void Resolve(float j, Vector2 n, float offset)
        {
            ///Update the bounding box to get out of collision
            centerofmass += offset * n;

            ///Update the Velocity
            Vector2 velChange = j * invMass * n;
            // Each component below MINSPEED is then snapped to zero, so (4,-30) becomes (0,-30),
            // including motion along the axis the impulse did not touch.
            velocity += velChange;
            if (Math.Abs(velocity.X) < MINSPEED)
                velocity.X = 0;
            if (Math.Abs(velocity.Y) < MINSPEED)
                velocity.Y = 0;
        }
    }

    class RectBody : PhysicalBody
    {
        private Rectangle rect;
        public Rectangle Rect { get { return rect; } set { rect = value; } }

        public RectBody(int type, float invMass, Vector2 pos, 
                        int width, int height, Vector2 vel) : base(type, invMass, 
                                                              pos, vel)
        {
            // Converts center to top-left: center (500,300) with 70x120 gives X 465, Y 240;
            // integer casts and division truncate.
            rect = new Rectangle((int)pos.X - width / 2,
                                 (int)pos.Y - height / 2, 
                                 width, height);
        }

        public override void Update(GameTime time)
        {
            base.Update(time);
            // base.Update has moved the center, so the rectangle is re-centered before the next
            // intersection test.
            rect.X = (int)centerofmass.X - rect.Width / 2;
            rect.Y = (int)centerofmass.Y - rect.Height / 2;
        }

        public override void Resolve(float j, Vector2 n, float offset)
        {
            base.Resolve(j, n, offset);
            // The push out of collision moves the center, so the rectangle follows it before the
            // next body is tested in the same frame.
            rect.X = (int)centerofmass.X - rect.Width / 2;
            rect.Y = (int)centerofmass.Y - rect.Height / 2;
        }

        /// <summary>
        /// Per axis, the overlap is measured on the side this body moves into relative to the
        /// other, so its sign follows the relative velocity.
        /// </summary>
        public override bool isColliding(PhysicalBody other, float elasticity, double deltaT,
                out Vector2 normal, out float overlap, out float impulse)
        {

            float overlapx = 0;
            float overlapy = 0;
            bool collision = false;
            normal = Vector2.Zero;
            overlap = 0;
            impulse = 0;
            if (other is RectBody)
            {
                RectBody rBody = (RectBody)other;
                collision = rect.Intersects(rBody.Rect);
                if (collision)
                {
                    // Example: this Left 100 Right 170, other Left 160, relative vx positive gives
                    // overlapx = 170-160 = 10; moving left instead gives a negative value.
                    if (velocity.X > rBody.Velocity.X)
                    {
                        overlapx = this.rect.Right - rBody.Rect.Left;
                    }

                    else if (velocity.X < rBody.Velocity.X)
                    {
                        overlapx = rect.Left - rBody.Rect.Right;
                    }
                    else
                        overlapx = 0;

                    if (velocity.Y > rBody.Velocity.Y)
                    {
                        overlapy = rect.Bottom - rBody.Rect.Top;
                    }
                    else if (velocity.Y < rBody.Velocity.Y)
                    {
                        overlapy = rect.Top - rBody.Rect.Bottom;
                    }
                    else
                        overlapy = 0;
                }
            }
            else
            {
                // A non-rectangle body is treated as a single point at its truncated center.
                collision = rect.Contains(new Point((int)other.Centerofmass.X, (int)other.Centerofmass.Y));
                if (collision)
                {
                    if (velocity.X > other.Velocity.X)
                    {
                        overlapx = rect.Right - other.Centerofmass.X;
                    }

                    else if (velocity.X < other.Velocity.X)
                    {
                        overlapx = rect.Left - other.Centerofmass.X;
                    }
                    else
                        overlapx = 0;

                    if (velocity.Y > other.Velocity.Y)
                    {
                        overlapy = rect.Bottom - other.Centerofmass.Y;
                    }
                    else if (velocity.Y < other.Velocity.Y)
                    {
                        overlapy = rect.Top - other.Centerofmass.Y;
                    }
                    else
                        overlapy = 0;
                }
            }

            if (collision)
            {
                Console.WriteLine("ovlp: " + overlapx + " " + overlapy);
                // Time the current relative speed needs to cover each overlap; a zero relative
                // component makes this infinite or NaN, so the zero cases are tested first below.
                float timeToOverlapX = Math.Abs(overlapx / (velocity.X - other.Velocity.X));
                float timeToOverlapY = Math.Abs(overlapy / (velocity.Y - other.Velocity.Y));
                bool xresolution;
                // Picks the axis crossed within this frame when only one was, otherwise the
                // smaller time: overlapx 10 at 100 gives 0.1s, overlapy 2 at 200 gives 0.01s; with
                // deltaT 0.016 the y axis wins.
                if (velocity.X - other.Velocity.X == 0)
                    xresolution = false;
                else if (velocity.Y - other.Velocity.Y == 0)
                    xresolution = true;
                else if (timeToOverlapX < deltaT && timeToOverlapY > deltaT)
                    xresolution = true;
                else if (timeToOverlapY < deltaT && timeToOverlapX > deltaT)
                    xresolution = false;
                else
                    if (timeToOverlapX < timeToOverlapY)
                        xresolution = true;
                    else
                        xresolution = false;


                if (xresolution)
                {
                    // A positive overlap gives a normal along this body's relative motion, so
                    // pushing it out takes a negative offset in Resolve.
                    normal = new Vector2(overlapx, 0);
                    normal.Normalize();
                    overlap = Math.Abs(overlapx);

                }
                else
                {
                    normal = new Vector2(0,overlapy);
                    normal.Normalize();
                    overlap = Math.Abs(overlapy);

                }

            }
            // With the normal along the approach, the dot product is positive and j negative, so
            // Resolve's j*invMass*n opposes the approach.
            impulse = Impulse(velocity, other.Velocity, normal, invMass, other.InvMass, elasticity);

            return collision;
        }
    }
}
