/*
 * Shows short status messages raised by game events as lines of text that scroll up the screen.
 * AddNewTutorial looks up a template for the event, fills in up to two arguments, and queues an
 * entry just below the previous one. It skips duplicate text and drops the oldest entry once five
 * are queued. Update moves every entry up two pixels per call and removes those above the stopping
 * line, and Draw centres each line horizontally. LoadContent must run first, because it sets the
 * font, the sprite batch and both heights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaMorph.Event;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// This system contains functionality for handling tutorial messages raised by game events.
    /// Messages scroll up the screen and are removed once they pass the stopping position.
    /// </summary>
    public class TutorialSystem
    {
		/// <summary>
		/// The trailing digit of each name matches the number of placeholders in its template.
		/// LEAVING_GAME_AREA_0 has no template, so AddNewTutorial ignores it.
		/// </summary>
		public enum TutorialMessage
		{
			GAME_ON_0,
			LEAVING_GAME_AREA_0,
			ENERGY_RELEASED_0,
			ENERGY_ABSORBED_0,
			ENERGY_CRITICAL_0,
			SYSTEM_UPGRADE_AVAILABLE_2,
			SYSTEM_UPGRADED_1,
			SYSTEM_DOWNGRADED_1,
			SYSTEM_MAXED_1,
			PREVIOUS_LEVEL_WORMHOLE_OPEN_1,
			NEXT_LEVEL_PORTAL_OPEN_1,
			
		}
			
		/// <summary>
		/// Templates are filled with String.Format, so a template containing {1} needs two
		/// arguments or formatting throws.
		/// </summary>
		private static Dictionary<TutorialMessage, string> tutorialLessons = new Dictionary<TutorialMessage, string>
		{
		{ TutorialMessage.GAME_ON_0, "LEVEL BEGINNING" },
		{ TutorialMessage.ENERGY_RELEASED_0, "ENERGY PACKET RELEASED" },
		{ TutorialMessage.ENERGY_ABSORBED_0, "ENERGY ABSORBED" },
		{ TutorialMessage.ENERGY_CRITICAL_0, "ENERGY LEVELS CRITICAL" },
		{ TutorialMessage.SYSTEM_UPGRADED_1, "{0} SYSTEM UPGRADED" },
		{ TutorialMessage.SYSTEM_DOWNGRADED_1, "{0} SYSTEM DOWNGRADED" },
		{ TutorialMessage.SYSTEM_MAXED_1, "{0} AT MAX LEVEL" },
		{ TutorialMessage.PREVIOUS_LEVEL_WORMHOLE_OPEN_1, "WORMHOLE TO LEVEL {0} FORMING"},
		{ TutorialMessage.NEXT_LEVEL_PORTAL_OPEN_1, "PORTAL TO LEVEL {0} FORMING"},
		{ TutorialMessage.SYSTEM_UPGRADE_AVAILABLE_2, "{0} UPGRADE AVAILABLE, D-PAD {1}"},
		};

		/// <summary>
		/// Equality depends only on the displayed text, so two events that produce the same string
		/// count as one entry for List.Contains.
		/// </summary>
		private class TutorialEntry
		{
			public string LessonText { get; private set; }
			private TutorialMessage tutorialMessage;

			/// <summary>
			/// The screen Y of the text's top edge, which shrinks as Update scrolls the entry
			/// upward.
			/// </summary>
			public float VerticalPosition;

			public TutorialEntry(string formattedString, TutorialMessage tutorialMessage, float verticalPosition)
			{
				LessonText = formattedString;
				this.tutorialMessage = tutorialMessage;
				this.VerticalPosition = verticalPosition;
			}

			public override bool Equals(object obj)
			{
				return (obj is TutorialEntry && (obj as TutorialEntry).LessonText == LessonText);
			}
		}
		private List<TutorialEntry> tutorials = new List<TutorialEntry>();
		/// <summary>
		/// When this many entries are queued, the oldest, at index 0, is dropped to make room.
		/// </summary>
		private const int MAX_ENTRIES = 5;

		// Various assets used in displaying and rendering this menu
		private SpriteFont controlFont;
		private SpriteBatch spriteBatch;

		/// <summary>
		/// These values are static and set in LoadContent, so every instance shares the values from
		/// the most recent load.
		/// </summary>
		private static int STARTING_POSITION;
		private static int STOPPING_POSITION;
		/// <summary>
		/// The value is negative because screen Y grows downward. It is applied once per Update
		/// call and is not scaled by elapsed time.
		/// </summary>
		private const float SCROLL_RATE = -2f;
		/// <summary>
		/// The font's line height, measured once from a sample string and used to stack entries.
		/// </summary>
		private float height;

        public TutorialSystem()
        {
        }

        #region INITIALIZATION

        public void Initialize()
        {
        }
		public void LoadContent()
		{
			spriteBatch = AlphaMorphGame.game.SpriteBatch;
			controlFont = Globals.alphaMorph.Content.Load<SpriteFont>("Fonts/energydiskfont");
			height = controlFont.MeasureString("test").Y;
			// The start is one text line above the safe area's height, counted from y 0 and not
			// from the safe area's top. A 720-high area with 24-pixel text gives 696.
			STARTING_POSITION = (int)(AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Height - height);
			// The stop is at 80% of the safe height, 576 for 720. An entry starting at 696 falls
			// below 576 after 61 Update calls (696 - 122 = 574) and is then removed.
			STOPPING_POSITION = (int)(AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Height * .8);
		}
        #endregion

		/// <summary>
		/// Returns the tutorial lesson text for the given index
		/// </summary>
		protected String GetTutorialLessonTextFromIndex(int lessonNumber)
		{
			// Indices 0 through 14 map to resource strings. Any other value returns a fixed error
			// string instead of throwing.
			switch (lessonNumber)
			{
				case 0:
					return Properties.Resources.TutorialLessonText0;
				case 1:
					return Properties.Resources.TutorialLessonText1;
				case 2:
					return Properties.Resources.TutorialLessonText2;
				case 3:
					return Properties.Resources.TutorialLessonText3;
				case 4:
					return Properties.Resources.TutorialLessonText4;
				case 5:
					return Properties.Resources.TutorialLessonText5;
				case 6:
					return Properties.Resources.TutorialLessonText6;
				case 7:
					return Properties.Resources.TutorialLessonText7;
				case 8:
					return Properties.Resources.TutorialLessonText8;
				case 9:
					return Properties.Resources.TutorialLessonText9;
				case 10:
					return Properties.Resources.TutorialLessonText10;
				case 11:
					return Properties.Resources.TutorialLessonText11;
				case 12:
					return Properties.Resources.TutorialLessonText12;
				case 13:
					return Properties.Resources.TutorialLessonText13;
				case 14:
					return Properties.Resources.TutorialLessonText14;
				default:
					return "No tutorial text found, ERROR.";
			}
		}

        #region UPDATE METHODS
		/// <summary>
		/// This overload takes screen-style arguments and does nothing. Scrolling happens only in
		/// the one-argument Update.
		/// </summary>
		public void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
		{
		}
        /// <summary>
        /// Scrolls the tutorial messages and removes those past the stopping position.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(
            GameTime gameTime)
        {
			for (int i = 0; i < tutorials.Count; i++)
			{
				tutorials[i].VerticalPosition += SCROLL_RATE;
				// An entry is removed once its top passes above the stopping line, well before it
				// leaves the screen.
				if (tutorials[i].VerticalPosition < STOPPING_POSITION)
				{
					// After RemoveAt the next entry moves down to index i, so i steps back to
					// scroll it this frame too.
					tutorials.RemoveAt(i--);
				}
			}
        }
		public void AddNewTutorial(TutorialEventArgs args)
		{
			// Messages with no template are dropped without output.
			if (!tutorialLessons.ContainsKey(args.Message))
				return;
			

			string tutorialMessageToDisplay;
			// Total counts the message plus its arguments. A total of 1 uses the template as it
			// is, 2 fills {0} from Extra, and 3 fills {0} and {1} from Extra and Extra1. For
			// example, SYSTEM_MAXED_1 with Total 2 and Extra "SHIELD" gives "SHIELD AT MAX LEVEL".
			// Any other total throws.
			if (args.Total == 1)
			{
				tutorialMessageToDisplay = tutorialLessons[args.Message];
			}
			else if (args.Total == 2)
			{
				tutorialMessageToDisplay = String.Format(tutorialLessons[args.Message], args.Extra);
			}
			else if (args.Total == 3)
			{
				tutorialMessageToDisplay = String.Format(tutorialLessons[args.Message], args.Extra, args.Extra1);
			}
			else
			{
				throw new InvalidOperationException();
			}

			// A new entry starts at the starting line unless the last entry plus one line height
			// would overlap it, in which case it goes directly beneath. With a start of 696, a
			// height of 24 and the last entry at 690, 714 > 696, so the new entry goes at 714.
			float verticalPos = STARTING_POSITION;
			if (tutorials.Count != 0 && tutorials[tutorials.Count - 1].VerticalPosition + height > STARTING_POSITION)
			{
				verticalPos = tutorials[tutorials.Count - 1].VerticalPosition + height;
			}
			TutorialEntry newEntry = new TutorialEntry(tutorialMessageToDisplay, args.Message, verticalPos);
			// Text already queued is ignored even when its position differs, so repeated events do
			// not stack copies.
			if (!tutorials.Contains(newEntry))
			{
				if (tutorials.Count >= MAX_ENTRIES)
				{
					// Index 0 holds the oldest entry, which has scrolled the highest.
					tutorials.RemoveAt(0);
				}
				tutorials.Add(newEntry);
			}
		}

		public void Reset()
		{
			// Once cleared, the next added entry starts exactly at the starting line again.
			tutorials.Clear();
		}
        #endregion

        #region DRAW METHODS
        public void Draw(GameTime gameTime)
		{
			if (tutorials.Count == 0)
				return;
			// Only X is used: each line is centred on the safe area's horizontal centre, and its Y
			// comes from the entry.
			Vector2 rightCenter = new Vector2(AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Center.X, AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Height * .75f);
			// The shared game sprite batch is begun and ended here, so Draw must not run while it
			// is already open.
			spriteBatch.Begin();
			for (int i = 0; i < tutorials.Count; i++)
			{
				Vector2 textSize = controlFont.MeasureString(tutorials[i].LessonText);
				// For example, text 200 pixels wide with a centre of 640 starts at x 540.
				Vector2 drawOrigin = new Vector2(rightCenter.X - textSize.X / 2, tutorials[i].VerticalPosition);
				spriteBatch.DrawString(controlFont, 
										tutorials[i].LessonText,
										drawOrigin,
										Color.White);
			}
			spriteBatch.End();
		}
        #endregion
    }
}
