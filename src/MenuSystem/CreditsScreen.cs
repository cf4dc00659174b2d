/*
 * Plays the credits as a vertical scroll. The constructor does the whole setup: it resets the fade
 * state, restarts the music, loads the fonts and queues every credit line. Each Update moves the
 * next queued line into a pair of parallel "active" lists, raises every active line by one pixel
 * and drops lines that pass the top. Pressing Back starts a fade-out, and the screen also closes
 * by itself once the queue and the active list are both empty. In both cases Transition removes
 * the screen and switches to the main menu song. Draw renders the active lines and a back prompt
 * whose colour follows the fade value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using GameLibrary.Camera;


namespace AlphaMorph.MenuSystem
{
    public class CreditsScreen : Screen
    {
		/// <summary>
		/// Both fades last half a second, and FadeIn and FadeOut divide the timer by these to get
		/// fade in the range 0 to 1.
		/// </summary>
		protected const double FADE_IN_TIME = 0.500;
		protected const double FADE_OUT_TIME = 0.500;

		protected enum Mode { FADING_IN, FADING_OUT, ACTIVE };

		/// <summary>
		/// FadeIn and FadeOut share timer, so a fade-out started mid fade-in counts down from where
		/// the fade-in reached. For example, at 0.2 s fade falls from 0.4 to 0.
		/// </summary>
		protected Mode mode;
		protected float fade;
		protected double timer;

		/// <summary>
		/// Update always takes element 0 and then removes it, so the order of the Add calls is the
		/// order the lines scroll.
		/// </summary>
		protected List<String> completeCredits = new List<String>();
		/// <summary>
		/// Index n of activeCredits pairs with index n of activeCreditsPositions, so every add or
		/// remove must touch both lists.
		/// </summary>
		protected List<String> activeCredits = new List<String>();
		protected List<Vector2> activeCreditsPositions = new List<Vector2>();
		private int frameCount;
		private int scrollRate = 60;
		SpriteFont creditFont;
		SpriteFont controlFont;

		public CreditsScreen()
		{
			Initialize();

			LoadContent();
			LoadCompleteCredits();
		}
		public override void Initialize()
		{
			fade = 0.0f;
			timer = 0.0;
			mode = Mode.FADING_IN;

			Globals.alphaMorph.AudioEngine.StopSong();
			Globals.alphaMorph.AudioEngine.PlaySong("Misc", Globals.musicVolume);
			
			base.Initialize();
		}
		public override void LoadContent()
		{
			creditFont = Globals.alphaMorph.Content.Load<SpriteFont>("Fonts/credits");
			// The back prompt uses the menu manager's font instead of loading its own.
			controlFont = menuSystemManager.MenuFont;
			base.LoadContent();
		}
		private void LoadCompleteCredits()
		{
			// Single-space entries are blank spacer lines between sections.
			completeCredits.Add(AlphaMorph.Properties.Resources.CreditsTitle);
            completeCredits.Add(" ");
            completeCredits.Add(AlphaMorph.Properties.Resources.CreditsLine1);
			completeCredits.Add("Taylor Brooks");
			completeCredits.Add(" ");
			completeCredits.Add(AlphaMorph.Properties.Resources.CreditsLine2);
			completeCredits.Add("Jamie Fenwick");
			completeCredits.Add(" ");
			completeCredits.Add(AlphaMorph.Properties.Resources.CreditsLine3);
			completeCredits.Add("Sam Holloway");
			completeCredits.Add("sam@mail.example");
			completeCredits.Add(" ");
			completeCredits.Add(AlphaMorph.Properties.Resources.CreditsLine4);
			completeCredits.Add("Chris Lander");
			completeCredits.Add(" ");
			completeCredits.Add(AlphaMorph.Properties.Resources.CreditsLine5);
			completeCredits.Add("Pat Ellery");
			completeCredits.Add(" ");
			completeCredits.Add(AlphaMorph.Properties.Resources.CreditsLine6);
			completeCredits.Add("Robin Ashcombe");
			completeCredits.Add(" ");
			completeCredits.Add(AlphaMorph.Properties.Resources.CreditsLine7);
			completeCredits.Add("Dana Whitfield");
			completeCredits.Add(" ");
			completeCredits.Add("Special Thanks");
			completeCredits.Add("Lee Carver");
			completeCredits.Add(" ");
			completeCredits.Add(AlphaMorph.Properties.Resources.CreditsLine8 + " Morgan Reyes");

			// Blank first credit to seed the list
			activeCredits.Add("");
			// The blank seed at y=400 needs 301 frames to rise past 100, and the first real line
			// arrives at frame 60. So activeCredits never empties early, and the Count > 0 check
			// in Update keeps passing.
			activeCreditsPositions.Add(new Vector2(400, 400));
		}
		public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
		{
			// The screen closes by itself only after the queue is drained and the last line has
			// scrolled off.
			if (activeCredits.Count == 0 && completeCredits.Count == 0)
			{
				Transition();
				return;
			}

			frameCount++;
			// The reset keeps frameCount bounded, and 0 counts as a multiple of scrollRate.
			if (frameCount == 30001)
			{
				frameCount = 0;
			}
			
			// Every scrollRate frames add the next credits line at the bottom of the screen.
			// Only allow 12 lines at any one time
			if (frameCount % scrollRate == 0 && activeCredits.Count < 12 && activeCredits.Count > 0 && completeCredits.Count > 0)
			{
				activeCredits.Add(completeCredits.ElementAt(0));
				int length = activeCredits.ElementAt(0).Length;
				// New lines start at y=500, centred on the viewport width. Draw centres each
				// string on its position by subtracting half its measured size.
				activeCreditsPositions.Add(new Vector2(Globals.alphaMorph.GraphicsDevice.Viewport.Width/2, 500));
				completeCredits.RemoveAt(0);
			}

			for (int count = 0; count < activeCredits.Count; count++)
			{
				// The rise is one pixel per frame, whatever the elapsed time. A line added at 500
				// goes below 100 after 401 frames, so about 7 lines show at once, under the cap of
				// 12.
				activeCreditsPositions[count] = new Vector2(activeCreditsPositions[count].X, activeCreditsPositions[count].Y-1);
				CheckPosition(count);
			}


			CheckForAction();

			if (mode == Mode.FADING_IN)
				FadeIn(gameTime);
			else if (mode == Mode.FADING_OUT)
				FadeOut(gameTime);

			// Both focus flags reach the base as false, whatever values this method received.
			base.Update(gameTime, false, false);
		}
		private void CheckPosition(int i)
		{
			// A line above y=100 is removed from both parallel lists.
			if (activeCreditsPositions[i].Y < 100)
			{
				activeCreditsPositions.Remove(activeCreditsPositions[i]);
				activeCredits.RemoveAt(i);
			}
		}
		protected virtual void CheckForAction()
		{
			if (BackRequested())
				mode = Mode.FADING_OUT;
		}
		protected bool BackRequested()
		{
			return input.ButtonJustPressed(Buttons.B) || input.ButtonJustPressed(Buttons.Back);
		}
		protected void FadeIn(GameTime gameTime)
		{
			// For example, after 0.25 s fade is 0.5. Past 0.5 s the timer is clamped, so a later
			// FadeOut starts from full brightness.
			timer += gameTime.ElapsedGameTime.TotalSeconds;
			if (timer > FADE_IN_TIME)
			{
				timer = FADE_IN_TIME;
				fade = 1.0f;
				mode = Mode.ACTIVE;
			}
			else
				fade = (float)(timer / FADE_IN_TIME);
		}
		protected void FadeOut(GameTime gameTime)
		{
			// The clamp means a fade-out always lasts at most FADE_OUT_TIME, however long the
			// screen was active.
			if (timer > FADE_OUT_TIME)
				timer = FADE_OUT_TIME;
			timer -= gameTime.ElapsedGameTime.TotalSeconds;
			if (timer < 0.0)
			{
				Transition();
			}
			else
				fade = (float)(timer / FADE_OUT_TIME);
		}
		
		protected virtual void Transition()
		{
			menuSystemManager.RemoveScreen(this);
			
			Globals.alphaMorph.AudioEngine.PlaySong("MainMenu", Globals.musicVolume);
		}
        public override void Draw(GameTime gameTime)
		{
			// The prompt colours scale with fade: the tint is grey at that brightness and the
			// highlight is red only. The credit text is always yellow.
			Color tintColor = new Color(new Vector3(fade));
			Color highlightColor = new Color(new Vector3(fade, 0, 0));

			// The prompt sits at y=550, centred in the title-safe area, with its label 20 pixels
			// below. The ")" glyph is drawn with controllerImageFont.
			Vector2 touchButtonPos = new Vector2(spriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Center.X, 550);
			int buttonSpacing = 20;


			spriteBatch.Begin();

			for (int count = 0; count < activeCredits.Count; count++)
				spriteBatch.DrawString(creditFont, activeCredits.ElementAt(count), activeCreditsPositions[count] - creditFont.MeasureString(activeCredits.ElementAt(count))/2, Color.Yellow);

			spriteBatch.DrawString(controllerImageFont, ")", new Vector2(touchButtonPos.X, touchButtonPos.Y), tintColor);
			spriteBatch.DrawString(controlFont, AlphaMorph.Properties.Resources.MenuChoiceBack, new Vector2(touchButtonPos.X, touchButtonPos.Y + (buttonSpacing)), highlightColor);
			
			spriteBatch.End();
            base.Draw(gameTime);
		}
	}
}
