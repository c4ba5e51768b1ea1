using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JetPackPhysicsBase
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private Vector2 screensize;

        private Texture2D background;
        //objects
        private PhysicalBody player;
        private PhysicalBody ground;
        private PhysicalBody left;
        private PhysicalBody right;
        private PhysicalBody top;
        private PhysicalBody platform1;
        private PhysicalBody alien;

        //there are all the bodies
        private PhysicalBody[] moving;

        private PhysicalBody[] notMoving;

        //Debug info
        private float ovl;
        private float impls;
        private float offset1;
        private float offset2;
        private Vector2 n;
        
        private Dictionary<int, Dictionary<int, float>> elasticity;
        private bool collision = false;
        /// <summary>
        /// Huge gravity paired with invMass 0.00002 gives an acceleration of 100 units per second
        /// squared.
        /// </summary>
        private static Vector2 gravity = new Vector2(0, 5000    *1000);
        /// <summary>
        /// Thrust is five times gravity, so up-thrust nets four times gravity upward.
        /// </summary>
        private static float JETPAC = 5*gravity.Y;
        private static int PLAYER = 0;
        private static int GROUND = 1;
        private static int ALIEN = 2;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

  	/// <summary>
    /// Allows the game to perform any initialization it needs to before starting to run.
    /// This is where it can query for any required services and load any non-graphic
    /// related content.  Calling base.Initialize will enumerate through any components
    /// and initialize them as well.
    /// </summary>
        protected override void Initialize()
        {
            int width = graphics.GraphicsDevice.Viewport.Width;
            int height = graphics.GraphicsDevice.Viewport.Height;
            screensize = new Vector2(width, height);
            // Static bodies use invMass 0. Only bodies with a nonzero invMass respond to forces
            // and impulses.
            player = new RectBody(PLAYER, 0.00002f, new Vector2(500, height/2), 70, 120, new Vector2(0,0));
            player.ApplyForce("gravity",gravity);
            ground = new RectBody(GROUND, 0.0f, new Vector2(400, height-15), 900, 30, new Vector2(0, 0));
            // Walls sit 50 pixels beyond the viewport edges and are drawn without sprites.
            left = new RectBody(GROUND, 0.0f, new Vector2(-50, height/2), 30, height+100, new Vector2(0,0));
            right = new RectBody(GROUND, 0.0f, new Vector2(width+50, height / 2), 30, height+100, new Vector2(0, 0));
            top = new RectBody(GROUND, 0.0f, new Vector2(width/2, -50), width+100, 30, new Vector2(0, 0));
            platform1 = new RectBody(GROUND, 0.0f, new Vector2(200,200), 300,30,new Vector2(0,0));
            alien= new RectBody(ALIEN, 0.00002f, new Vector2(250, 400), 40, 70, new Vector2(50, 30));
            moving = new PhysicalBody[2];
            moving[0]= player;
            moving[1]=alien;
            notMoving = new PhysicalBody[5];
            notMoving[0] = ground;
            notMoving[1] = platform1;
            notMoving[2] = left;
            notMoving[3] = right;
            notMoving[4] = top;

            //initialize the elasticity for each
            elasticity = new Dictionary<int, Dictionary<int, float>>();
            elasticity[PLAYER] = new Dictionary<int, float>();
            elasticity[PLAYER].Add(GROUND, 0.5f);
            elasticity[PLAYER].Add(ALIEN, 0.9f);
            elasticity[PLAYER].Add(PLAYER, 0.9f);  // this is for future elasticity between players
            elasticity[GROUND] = new Dictionary<int, float>();
            elasticity[GROUND].Add(ALIEN, 0.9f);
            elasticity[GROUND].Add(GROUND, 0.0f);  //if both are the same this should be 0 (not good w/ PLAYER)
            elasticity[ALIEN] = new Dictionary<int, float>();
            elasticity[ALIEN].Add(ALIEN, 0.9f);

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("arial");
            background = Content.Load<Texture2D>("moon_surface");
            Texture2D astro = Content.Load<Texture2D>("astronaut");
            player.GetSetSprite = new Sprite(astro, new Rectangle(15, 0, 350, astro.Height));
            player.GetSetSprite.Scale = 0.25f;
            Texture2D platform = Content.Load<Texture2D>("rusty_metal");
            platform1.GetSetSprite = new Sprite(platform, new Rectangle(130, 180, 300, 30));
            Texture2D alien_tex = Content.Load<Texture2D>("alien");
            alien.GetSetSprite = new Sprite(alien_tex, new Rectangle(0, 0, alien_tex.Width, alien_tex.Height));
        }

        protected override void UnloadContent()
        {
           
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            
            double deltaT = gameTime.ElapsedGameTime.TotalSeconds;
            HandleUserInput();
            //update all the bodies seperately as well
            for (int i = 0; i < moving.Length; i++)
            {

                // Bodies are integrated before collisions are tested, so resolution corrects the
                // positions of this frame.
                moving[i].Update(gameTime);
            }
            // Only index 0 against index 1 is tested, which assumes exactly two moving bodies.
            DealWithCollisions(moving[0], moving[1], deltaT);
            //check each moving body against the static ones
            for (int i = 0; i < moving.Length; i++)
            {
                for (int c = 0; c < notMoving.Length; c++)
                {
                    DealWithCollisions(moving[i], notMoving[c], deltaT);

                }
            }

         
            base.Update(gameTime);
        }

        private void HandleUserInput()
        {
            KeyboardState state = Keyboard.GetState();
            // Only one thrust direction applies per frame, with Up taking priority. Releasing all
            // keys sets the "jetpac" force to zero rather than removing it.
            if (state.IsKeyDown(Keys.Up))
            {
                player.ApplyForce("jetpac", new Vector2(0, -JETPAC));
            }
            else if (state.IsKeyDown(Keys.Left))
            {
                player.ApplyForce("jetpac", new Vector2(-JETPAC, 0));
            }
            else if (state.IsKeyDown(Keys.Right))
            {
                player.ApplyForce("jetpac", new Vector2(JETPAC, 0));
            }
            else{
                player.ApplyForce("jetpac", Vector2.Zero);
            }

        }

        private void DealWithCollisions(PhysicalBody b1, PhysicalBody b2, double deltaT)
        {
            float overlap;
            float impulse;
            Vector2 normal;
            if (b1.isColliding(b2, GetElasticity(b1, b2), deltaT, out normal, out overlap, out impulse))
            {
                
                Console.WriteLine(b1 + " " + b2.Centerofmass);
                collision = true;
                ovl = overlap;
                // Offsets split the overlap in proportion to inverse mass, so a static body
                // (invMass 0) never moves. If both bodies are static, these divide by zero.
                offset1 = overlap * (b1.InvMass / (b1.InvMass + b2.InvMass));
                offset2 = overlap * (b2.InvMass / (b1.InvMass + b2.InvMass));
                n = normal;
                impls = impulse;
                //offset is in the direction of the normal
                b1.Resolve(impulse, normal, -overlap * (b1.InvMass / (b1.InvMass + b2.InvMass)));
                b2.Resolve(impulse, -normal, -overlap * (b2.InvMass / (b1.InvMass + b2.InvMass)));

            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            spriteBatch.Draw(background, new Vector2(0, 0), Color.White);
            foreach (PhysicalBody b in notMoving)
                b.Draw(spriteBatch);
            foreach (PhysicalBody b in moving)
                b.Draw(spriteBatch);
            player.DrawDebugInfo(spriteBatch, font);
            spriteBatch.End();
            
            base.Draw(gameTime);
        }

        private float GetElasticity(PhysicalBody b1, PhysicalBody b2)
        {
            // Orders the pair so the smaller type index is the outer key, matching how the table
            // was filled.
            if (b1.EType < b2.EType)
                return elasticity[b1.EType][b2.EType];
            else
                return elasticity[b2.EType][b1.EType];
        }

    }
}
