/*
 * Shows a trial-mode purchase prompt. The screen fades an image in, waits for a cancel or a
 * Y-button purchase, fades out, and then lets Transition choose what happens next. Each frame,
 * Update first checks whether the game has stopped being a trial; if so, it redirects the
 * destination and forces a fade-out. CheckForAction then turns input into a fade-out and may flag
 * a purchase. One timer counts up while fading in and down while fading out, so fade follows
 * brightness across both phases. A purchase opens the marketplace and restarts the fade-in instead
 * of leaving the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using AlphaMorph.MenuSystem;

namespace AlphaMorph.MenuSystem
{
    public class PurchaseScreen : Screen
    {
        /// <summary>
        /// Each fade phase lasts half a second.
        /// </summary>
        protected const double FADE_IN_TIME = 0.5;
        protected const double FADE_OUT_TIME = 0.5;

        protected string texturePath;
        protected Texture2D texture;

        protected Mode mode;
        /// <summary>
        /// Where Transition goes when no purchase is pending.
        /// </summary>
        protected Destination destination;
        /// <summary>
        /// Brightness from 0 (black) to 1 (full), used as the colour multiplier in Draw.
        /// </summary>
        protected float fade;
        /// <summary>
        /// Seconds of fade progress: rises to FADE_IN_TIME while fading in, then falls below zero
        /// while fading out.
        /// </summary>
        protected double timer;
        private PlayerIndex? playerIndex = null;

        /// <summary>
        /// Makes the next Transition open the marketplace instead of leaving the screen.
        /// </summary>
        protected bool purchasing = false;
        /// <summary>
        /// Receives the player index reported by the input checks; its value is never read here.
        /// </summary>
        PlayerIndex pIndex;

        /// <summary>
        /// Players whose purchase requests count when the screen is opened with a list.
        /// </summary>
        List<PlayerIndex> list;
        protected enum Mode
        {
            FADING_IN,
            FADING_OUT,
            ACTIVE,
        }

        public enum Destination//an enumeration of differing screens that can be transitioned to.
        {
            EXITING,
            PURCHASING,
            MAIN_MENU,
            GAME
        }

        /// <summary>
        /// Update uses this to choose GAME or MAIN_MENU once the game is no longer a trial.
        /// </summary>
        private readonly bool isPlaying = false;//variable for checking if the screen was opened from within a running game.

        //Constructor.
        public PurchaseScreen(Destination destination, PlayerIndex? plyaerIndex)
        {
            this.playerIndex = plyaerIndex;
            this.destination = destination;
            Initialize();
            LoadContent();
        }
        
        /// <summary>
        /// The destination starts as MAIN_MENU, so cancelling while still in trial goes to the main
        /// menu; Update switches it to GAME only after the trial ends.
        /// </summary>
        public PurchaseScreen(List<PlayerIndex> list) 
        {
            this.destination = Destination.MAIN_MENU;
            this.list = list;
            this.isPlaying = true;
        }

        /// <summary>
        /// initializes variables and other data.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();//calls parent class initialize. 

            texturePath = "Textures/Menu/Purchase/" + AlphaMorph.Properties.Resources.PathPurchaseScreen;//sets the textures path.

            fade = 0;//sets fade to 0.
            timer = 0;//sets timer to 0.
            mode = Mode.FADING_IN;//sets mode to fading in.
            purchasing = false;//sets purchasing to false.
        }//end method, Initialize.

        /// <summary>
        /// Loads all contents.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();//calls the load contents in the parent class.
            texture = content.Load<Texture2D>(texturePath);//sets the texture it's diplaying.
        }//end method, LoadContent.

        /// <summary>
        /// Updates the logic of screen.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        /// <param name="otherProgramHasFocus">Other program with focus.</param>
        /// <param name="coveredByOtherScreen">Game play currently in focus.</param>
        public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
        {
            // Only ACTIVE is switched to FADING_OUT, so a fade-in already in progress finishes
            // before the screen leaves.
            if (!Guide.IsTrialMode)
            {
                destination = isPlaying ? Destination.GAME : Destination.MAIN_MENU;
                if (mode == Mode.ACTIVE)
                {
                    mode = Mode.FADING_OUT;
                }

            }
            // Input is checked on every frame, even mid-fade, so a cancel during fade-in starts
            // the fade-out from the current brightness.
            CheckForAction();
            switch (mode)
            {
                case Mode.FADING_IN:
                        FadeIn(gameTime);
                        break;
                case Mode.FADING_OUT:
                        FadeOut(gameTime);
                        break;
            }
            base.Update(gameTime, otherProgramHasFocus, coveredByOtherScreen);
 
        }//end method, Update.

        protected virtual void CheckForAction()
        {     
            // Cancel is tested first, so a cancel and a purchase on the same frame count only as a
            // cancel.
            if (WasCancelRequested(this.playerIndex, out pIndex))
            {
                mode = Mode.FADING_OUT;
            }
            else if (Guide.IsTrialMode && WasPurchaseRequested())
            {
                mode = Mode.FADING_OUT;
                purchasing = true;
            }
        }//end method, CheckForAction.

        /// <summary>
        /// A signed-in gamer qualifies by matching playerIndex or being in list, and must also have
        /// the purchase privilege. The first qualifying gamer whose Y press is detected becomes
        /// controllingPlayer. With no qualifying gamers, the method returns false.
        /// </summary>
        protected bool WasPurchaseRequested()
        {
            bool purchaseRequested = false;
            foreach (SignedInGamer signGamer in Gamer.SignedInGamers)
            {
                if (signGamer.PlayerIndex == this.playerIndex || this.list != null && this.list.Contains(signGamer.PlayerIndex))
                {
                    if (signGamer.Privileges.AllowPurchaseContent)
                    {
                        purchaseRequested = (input.ButtonJustPressed(Buttons.Y, this.playerIndex, out pIndex));
                        if (purchaseRequested)
                        {
                            // Transition passes this player to the marketplace.
                            this.controllingPlayer = signGamer.PlayerIndex;
                            break;
                        }
                    }
                }
            }
            return purchaseRequested;
        }//end method, WasPurchaseRequested.

        /// <summary>
        /// Fades the screen in.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        protected void FadeIn(GameTime gameTime)
        {
            // For example, timer 0.25 gives fade 0.5; once the timer passes 0.5, the screen
            // becomes ACTIVE.
            timer += gameTime.ElapsedGameTime.TotalSeconds;
            if (timer > FADE_IN_TIME)
            {
                // Clamping makes a later fade-out start from full brightness.
                timer = FADE_IN_TIME;
                fade = 1f;
                mode = Mode.ACTIVE;
            }
            else
            {
                fade = (float)(timer / FADE_IN_TIME);
            }
        }//end method, FadeIn.

        /// <summary>
        ///  Fades the screen out.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        protected void FadeOut(GameTime gameTime)
        {
            // Keeps the fade-out from starting above full brightness when the timer holds more
            // than FADE_OUT_TIME.
            if (timer > FADE_OUT_TIME)
            {
                timer = FADE_OUT_TIME;
            }
            
            timer -= gameTime.ElapsedGameTime.TotalSeconds;
            // Transition runs on the first frame the timer drops below zero.
            if (timer < 0)
            {
                Transition();
            }
            else
            {
                fade = (float)(timer / FADE_OUT_TIME);
            }
        }//end method, FadeOut.

        /// <summary>
        /// Transitions the screens.
        /// </summary>
        protected virtual void Transition()
        {
            if (purchasing)
            {
                // The timer is just below zero here, so the restarted fade-in begins from black.
                mode = Mode.FADING_IN;
                purchasing = false;
                Guide.ShowMarketplace(controllingPlayer.Value);
            }
            else if (destination == Destination.EXITING)
            {
                Globals.alphaMorph.Exit();
            }
            else if (destination == Destination.MAIN_MENU)
            {
                // Rebuilds the menu stack with the background added before the main menu.
                MenuSystemManager.RemoveAllScreens();
                MenuSystemManager.AddScreen(new BackgroundScreen(""), null);
                MenuSystemManager.AddScreen(new MainMenuScreen(), null);
            }
            else if (destination == Destination.GAME)
            {
                // Resumes the paused game, with this screen raised as the sender.
                eventManager.GameUnpaused(this, EventArgs.Empty);
            }
        }//end method, Transition.

        /// <summary>
        /// Draws everything.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // An equal grey level scales the texture; fade 0.5 draws it at half brightness.
            Color fadeColour = new Color(new Vector3(fade));

            spriteBatch.Begin();
            spriteBatch.Draw(texture, Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea, fadeColour);

            SpriteFont font = MenuSystemManager.MenuFont;
            // The button glyph's size sets the width of both button slots in the prompt row.
            Vector2 buttonSize = controllerImageFont.MeasureString(")");
            string choice = (destination == Destination.EXITING) ? AlphaMorph.Properties.Resources.MenuChoiceExit : AlphaMorph.Properties.Resources.MenuChoiceBack;
            Vector2 choiceSize = font.MeasureString(choice);
            Vector2 purchaseSize = font.MeasureString(AlphaMorph.Properties.Resources.PurchaseGame);
            // The choice width is counted twice, which widens the gap. For example, button 40,
            // choice 100 and purchase 150 give 430, so the row spans center-215 to center+215.
            int width = (int)(buttonSize.X + choiceSize.X + choiceSize.X + buttonSize.X + purchaseSize.X);
            int bottom = Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Bottom;
            int width2 = Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Center.X;
            // Glyphs sit one glyph-height above the bottom; the labels are offset by only two
            // thirds of that height.
            spriteBatch.DrawString(controllerImageFont, ")", new Vector2(width2 - width / 2, bottom - buttonSize.Y), Color.White);
            spriteBatch.DrawString(font, choice, new Vector2(width2 - width / 2 + buttonSize.X, bottom - buttonSize.Y / 1.5f), Color.Red);
            // The purchase group is right-aligned so the label ends at center plus width/2.
            spriteBatch.DrawString(controllerImageFont, "'", new Vector2(width2 + width / 2 - (buttonSize.X + purchaseSize.X), bottom - buttonSize.Y), Color.White);
            spriteBatch.DrawString(font, AlphaMorph.Properties.Resources.PurchaseGame, new Vector2(width2 + width / 2 - purchaseSize.X, bottom - buttonSize.Y / 1.5f), Color.Red);

            spriteBatch.End();

            // The base class draws after this screen's content.
            base.Draw(gameTime);
        }//end method, Draw. 
    }//end class, PurchaseScreen.
}//end namespace, MenuSystem.
