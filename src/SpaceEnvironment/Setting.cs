/*
 * Gathers the scenery for one stage, built from StageParameters: a space dome, asteroid and debris
 * factories, a point-sprite star field and a skybox. The constructor creates every part and then
 * calls Initialize and LoadContent itself, so a new Setting can be used at once. Update advances
 * only the asteroid factory and the stars, and Draw renders only the skybox.
 */
using Microsoft.Xna.Framework;
using GameLibrary.Camera;
using AlphaMorph.Stage;

namespace AlphaMorph.SpaceEnvironment
{
    public class Setting
    {
        private Spacedome dome;
        private Planetoid center;
        private AsteroidFactory asteroidFactory;
        private DebrisFactory debrisFactory;
        private GenericPointSpriteParticles stars;
        /// <summary>
        /// Star count passed to the particle set; the field initializer runs before the constructor
        /// body, so the value is already set when it is read.
        /// </summary>
        private int numStars = 2500;
        private Skybox skybox;

        public Setting(StageParameters stageParameters)
        {
            dome = new Spacedome(stageParameters.skyTexturePath);
            asteroidFactory = new AsteroidFactory(stageParameters);
            debrisFactory = new DebrisFactory(stageParameters);
            stars = new GenericPointSpriteParticles(AlphaMorphGame.game, 
                "Content/Textures/Particle", @"Content/Effects/WorkBitch", numStars);
            skybox = new Skybox(stageParameters.skybox_positive_x, stageParameters.skybox_negative_x,
                                stageParameters.skybox_positive_y, stageParameters.skybox_negative_y,
                                stageParameters.skybox_positive_z, stageParameters.skybox_negative_z);
            // Initialize runs before LoadContent, so each part is set up before its content is
            // loaded.
            Initialize();
            LoadContent();
        }

        public void Initialize()
        {
            dome.Initialize();
            asteroidFactory.Initialize();
            debrisFactory.Initialize();
            skybox.Initialize();
        }

        public void LoadContent()
        {
            skybox.LoadContent();
        }

        public void Update(GameTime gameTime)
        {
            asteroidFactory.Update(gameTime);
            stars.Update(gameTime);
        }

        /// <summary>
        /// shipPosiiton is passed straight to the skybox draw.
        /// </summary>
        public void Draw(GameTime gameTime, Camera cam, Vector3 shipPosiiton)
        {
            skybox.Draw(gameTime, cam, shipPosiiton);
        }
    }
}
