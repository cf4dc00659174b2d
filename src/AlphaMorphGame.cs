using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using AlphaMorph.MenuSystem;
using GameLibrary.Input;
using AlphaMorph.Event;
using GameLibrary.Audio;

namespace AlphaMorph
{
    public class AlphaMorphGame : Microsoft.Xna.Framework.Game
    {
        #region Variables

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        InputHandler input;
        EventManager eventManager;
        GameStateManager gameStateManager;
        AudioEngine audioEngine;
        VertexDeclaration vertexDeclarationPositionColor;
        BasicEffect basicEffect;
        /// <summary>
        /// Static access to the running game for particle systems and the portal; it is assigned at
        /// the end of the constructor.
        /// </summary>
        public static AlphaMorphGame game;
        public static GraphicsDevice defaultGraphicsDevice;
        public static StorageDevice StorageDevice;
        bool shouldDraw;
        int screenCount;
        #endregion


        #region Properties

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public GameStateManager GameStateManager
        {
            get { return gameStateManager; }
        }

        public EventManager EventManager
        {
           get { return eventManager; }
        }

        public AudioEngine AudioEngine
        {
            get { return audioEngine; }
        }

        public VertexDeclaration VertexDeclarationPositionColor
        {
            get { return vertexDeclarationPositionColor; }
        }

        public BasicEffect BasicEffect
        {
            get { return basicEffect; }
        }
        #endregion
        

        #region Constructor

        public AlphaMorphGame()
        {
            // Set first so that anything built below which reads Globals.alphaMorph already finds
            // this instance.
            Globals.alphaMorph = this;

            graphics = new GraphicsDeviceManager(this);
            
            // Only a request; it takes effect when the graphics device is created.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            defaultGraphicsDevice = graphics.GraphicsDevice;
            Content.RootDirectory = "Content";

            input = new InputHandler(this);
            eventManager = new EventManager(this);
            gameStateManager = new GameStateManager(this);

            audioEngine = new AudioEngine(this);

            // Gamer services must be running for Guide.IsTrialMode and the storage device selector
            // to work.
            Components.Add(new GamerServicesComponent(this));

            game = this;
        }

        #endregion
        

        #region XNA Methods

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Created here because the graphics device exists by now, and before base.Initialize
            // so that component Initialize and LoadContent calls can already use SpriteBatch.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            vertexDeclarationPositionColor =
                new VertexDeclaration(VertexPositionTexture.VertexDeclaration.GetVertexElements());
            basicEffect = new BasicEffect(GraphicsDevice);
            base.Initialize();            
        }

        /// <summary>
        /// Completion callback for StorageDevice.BeginShowSelector; stores the device the player
        /// chose.
        /// </summary>
        public void GetDevice(IAsyncResult result)
        {
            StorageDevice = Microsoft.Xna.Framework.Storage.StorageDevice.EndShowSelector(result);
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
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
            // Polled every frame because trial status can change while the game is running, for
            // example after a purchase.
            gameStateManager.IsTrialMode = Guide.IsTrialMode;
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
        #endregion


        /// <summary>
        /// Resets states to the default ones - needed when particles are in the way.
        /// </summary>
        internal void RevertState()
        {
            // SpriteBatch changes the device's blend and depth states, so 3D drawing that follows
            // sprite or particle drawing needs them restored.
            AlphaMorphGame.game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            AlphaMorphGame.game.GraphicsDevice.BlendState = BlendState.Opaque;
        }
    }
}
