/*
 * Shows a fixed story text and a prompt, and starts a one-player game when the screen's single
 * menu entry is selected. LoadContent works out the anchor point that Draw uses, so it must run
 * before the first Draw. Selecting the entry marks the selecting controller as active and raises
 * the game-launched event.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph.MenuSystem.MenuScreens
{
    class StoryScreen : MenuScreen
    {
        /// <summary>
        /// Each string is one line on screen, and Draw places lines by their index, so blank
        /// entries give vertical gaps.
        /// </summary>
        private static string[] STORY =
        {
        "",
        "*** TRANSMISSION RECEIVED ***",
        "",
        "If you're reading this, our attempts to resist the 'dimension",
        "eater' have failed.  We've teleported you to another just before",
        "our dimension collapsed entirely.  Your craft, 'Alpha', is capable",
        "of transcending dimensions as well.  Utilize the prototype",
        "system-morph to modify 'Alpha' until it is too powerful to be",
        "contained within its current dimension.  Do not allow your craft",
        "to sustain excessive damage lest it become too weak to maintain its",
        "hold.  There is nothing left to return to here.  Do not allow this",
        "to happen to any other plane of existence.",
        "Your mission is simple: locate the 'dimension eater' and destroy it.",
        "",
        "*** END TRANSMISSION ***"
        };
        private const string PROMPT = "Press A to Begin";
        MenuEntryItem proceed;
        Vector2 drawLocation;

        public StoryScreen()
            : base("", MenuType.LIST)
        {
            proceed = new MenuEntryItem("Press Start", false);
            // Selecting this entry is the only way forward from this screen.
            proceed.Selected += new EventHandler<PlayerIndexEventArgs>(proceed_Selected);
            MenuEntries.Add(proceed);
        }

        void proceed_Selected(object sender, PlayerIndexEventArgs e)
        {
            // The controller that made the selection becomes the active player, and the count is
            // forced to one.
            Globals.playerActive[(int)e.PlayerIndex] = true;
            Globals.playerCount = 1;
            eventManager.GameLaunched(this, EventArgs.Empty);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            Vector2 storyTextSize = menuFont.MeasureString(STORY[0]);
            Vector2 center = new Vector2(menuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Center.X,
                menuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Center.Y);
            
            // The text column is centred horizontally in the title-safe area and starts at its top
            // edge.
            drawLocation = new Vector2(center.X,
                menuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Top);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            for(int i = 0; i < STORY.Length; i++)
            {
                Vector2 position;
                Vector2 lineSize = menuFont.MeasureString(STORY[i]);
                position = new Vector2(drawLocation.X - lineSize.X/2,
                    drawLocation.Y + lineSize.Y*1.2f*i);

                spriteBatch.DrawString(menuFont, STORY[i], position, Color.White);
            }

            Vector2 promptSize = menuFont.MeasureString(PROMPT);
            // Subtracting the prompt's height puts its bottom edge on the bottom of the title-safe
            // area.
            Vector2 promptPosition = new Vector2(drawLocation.X - promptSize.X/2,
                Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Bottom - promptSize.Y);
            spriteBatch.DrawString(menuFont, PROMPT, promptPosition, Color.Red);
            spriteBatch.End();
        }
    }
}
