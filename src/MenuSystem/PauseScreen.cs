/*
 * A pause menu that appears as a popup over the game. Initialize builds four entries, in order
 * resume, instructions, options and return to lobby, and wires each to a handler. Resume and
 * cancel raise the unpause event. Quit removes this screen and raises the game-quit event.
 * Instructions and options replace this screen with their own screens, which are told to return to
 * the pause menu. LoadContent loads the controller artwork, and Draw lays it out over a dimmed
 * back buffer after the base menu has been drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.Event;
using Microsoft.Xna.Framework.Content;
using AlphaMorph.Hud;
using AlphaMorph.MenuSystem.Screens;

namespace AlphaMorph.MenuSystem
{
	public class PauseScreen : MenuScreen
	{
		/// <summary>
		/// Draw uses this value through Color's Vector3 constructor, which expects components from
		/// 0 to 1, so the 255 set in Initialize gives full intensity.
		/// </summary>
		protected float fade;
		private SpriteFont controlFont;
		private Texture2D controllerImage, dpad, legends;
		public PauseScreen()
			: base(Properties.Resources.Paused, MenuType.LIST)
		{
			IsPopup = true;
		}

		public override void Initialize()
		{
			base.Initialize();
			fade = 255;
			controlFont = menuSystemManager.MenuFont;
			SetupMenuEntries();
		}

		public override void LoadContent()
		{
			// If the base has not supplied a content manager, the game's shared one is used
			// instead.
			if (content == null)
			{
				content = Globals.alphaMorph.Content;
			}

			// Only the controller image's file name comes from a resource string, so it can change
			// with the resource set. The d-pad and legend paths are fixed.
			controllerImage = content.Load<Texture2D>
				("Textures/Menu/ControllerImage/" + Properties.Resources.PathController);

			dpad = content.Load<Texture2D>
				("Textures//Menu//ControllerImage//d_pad_legend");

			legends = content.Load<Texture2D>
				("Textures//Menu//ControllerImage//legends");

			base.LoadContent();
		}

		private void SetupMenuEntries()
		{

			// Create our menu entries.
			MenuEntryItem resumeGameMenuEntry = new MenuEntryItem(Properties.Resources.ResumeGame, false);
			MenuEntryItem OptionsMenuEntry = new MenuEntryItem(Properties.Resources.Options, false);
			MenuEntryItem InstructionsMenuEntry = new MenuEntryItem(Properties.Resources.Instructions, false);
			MenuEntryItem quitGameMenuEntry = new MenuEntryItem(Properties.Resources.ReturnToLobby, false);

			// Hook up menu event handlers.
			resumeGameMenuEntry.Selected += OnReturnToGame;
			// Handlers are attached before the entries join MenuEntries, so each entry is already
			// wired when it first appears. The list order, with instructions before options, is
			// the order set by the Add calls below, not the order of creation.
			InstructionsMenuEntry.Selected += OnInstructionsMenuEntrySelected;
			OptionsMenuEntry.Selected += OnOptionsMenuEntrySelected;
			quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

			// Add entries to the menu.
			MenuEntries.Add(resumeGameMenuEntry);
			MenuEntries.Add(InstructionsMenuEntry);
			MenuEntries.Add(OptionsMenuEntry);
			MenuEntries.Add(quitGameMenuEntry);
		}

		public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherProgramHasFocus, coveredByOtherScreen);
		}
		public override void HandleInput()
		{
			base.HandleInput();
		}
		public override void Draw(GameTime gameTime)
		{
			// The back buffer is dimmed by two thirds of the current transition alpha before
			// base.Draw, so the menu is drawn on top of the darkened game.
			menuSystemManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

			// Darkens the non-popup background when this menu is covered by another menu
			// and also morphs the popup into its non-popup form on drawing
			base.Draw(gameTime);

			Rectangle dpadrect;

			Color invertcolor = new Color(new Vector3(fade));
			Color color = new Color(new Vector3(fade, 0, 0));
			float row0 = 200;

			Viewport viewport = Globals.alphaMorph.GraphicsDevice.Viewport;
			Rectangle SafeAreaRect = viewport.TitleSafeArea;
			Vector2 controlTextPosition = new Vector2(row0, SafeAreaRect.Bottom);

			// Set Controller Position
			Viewport vp1 = MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport;
			Rectangle r1 = vp1.TitleSafeArea;
			// The controller image is drawn at half scale, so subtracting a quarter of its full
			// width from the safe area's centre X centres it. Y is fixed at 600 whatever the
			// viewport height.
			Vector2 ControllerImagePosition = new Vector2(r1.Center.X - controllerImage.Width / 4, 600);

			// Draw Controller Assets
			spriteBatch.Begin();
			// The origin sits at the left edge and half the image height, and the image is drawn
			// at 600 - 150. The image's vertical middle therefore lands at y 450, and it scales by
			// 0.5 about that point.
			spriteBatch.Draw(controllerImage, new Vector2(ControllerImagePosition.X, ControllerImagePosition.Y - 150), null, Color.White, 0.0f, new Vector2(0, controllerImage.Height / 2), new Vector2(0.5f, 0.5f), SpriteEffects.None, 0.0f);
			// The legends overlay uses the same position, origin and scale as the controller
			// image, so it is laid directly over it.
			spriteBatch.Draw(legends, new Vector2(ControllerImagePosition.X, ControllerImagePosition.Y - 150), null, Color.White, 0.0f, new Vector2(0, controllerImage.Height / 2), new Vector2(0.5f, 0.5f), SpriteEffects.None, 0.0f);

			// Dpad - Only Required On Certain Menus
			dpadrect = new Rectangle((int)ControllerImagePosition.X, (int)ControllerImagePosition.Y - dpad.Height / 2, dpad.Width / 2, dpad.Height / 2);
			spriteBatch.Draw(dpad, dpadrect, Color.White);

			//Initialize inputs
			Viewport vp2 = MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport;
			Rectangle r2 = vp2.TitleSafeArea;
			int col0 = r2.Left;

			float maxHeight = 0;
			foreach (string input in new string[] { " ", "!", "'" })
			{
				float height = controllerImageFont.MeasureString(input).Y;
				maxHeight = height > maxHeight ? height : maxHeight;
			}

			float desc_x = controlFont.MeasureString(Properties.Resources.MenuChoiceChangeSelection).X / 2;
			// This is half of a combined width: half of the space glyph, 0.4 of the "!" glyph, the
			// word "or" in the menu font and 20 pixels of padding. For example, glyphs 40 and 50
			// wide with an "or" of 20 give (20 + 20 + 20 + 20) / 2 = 40.
			float inputMaxWidth = (controllerImageFont.MeasureString(" ").X * .5f + controllerImageFont.MeasureString("!").X * .4f + controlFont.MeasureString("or").X + 20) / 2;
			spriteBatch.End();
		}
		private void OnReturnToGame(object sender, PlayerIndexEventArgs e)
		{
			// The screen is closed first, and the unpause event is then raised with this screen as
			// sender.
			OnExit(sender, e);

			eventManager.GameUnpaused(this, EventArgs.Empty);
		}

		/// <summary>
		/// Event handler for when the Quit Game menu entry is selected.
		/// </summary>
		private void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// This screen is removed from the manager before the game-quit event is raised.
			menuSystemManager.RemoveScreen(this);
			eventManager.GameQuit(this, EventArgs.Empty);
		}


		/// <summary>
		/// Event handler for when the Instructions Menu Entry is selected.
		/// </summary>
		private void OnInstructionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			menuSystemManager.RemoveScreen(this);
			// The instructions screen gets PAUSE_MENU as its destination and is added for the
			// player who made the selection.
			menuSystemManager.AddScreen(new InstructionsScreen(InstructionsScreen.Destination.PAUSE_MENU), e.PlayerIndex);
		}
		private void OnOptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			menuSystemManager.RemoveScreen(this);
			menuSystemManager.AddScreen(new OptionsMenuScreen(OptionsMenuScreen.Destination.PAUSE_MENU), e.PlayerIndex);
		}

        protected override void OnCancel(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // Cancelling raises the same unpause event as resume, but here it fires before the
            // base cancel handling instead of after closing.
            eventManager.GameUnpaused(this, EventArgs.Empty);
            base.OnCancel(playerIndex);
        }
	}
}
