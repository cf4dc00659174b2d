/*
 * Builds the options list for either the main menu or the pause menu, chosen by the Destination
 * given to the constructor, and lets the player cycle each setting with select, left or right.
 * Initialize creates the entries, fills their text from the shared Globals values and hooks each
 * shown entry's three events to one handler. Each handler changes a global setting, pushes it to
 * the gameplay or audio engine where needed, and rewrites the entry labels. Update watches for the
 * B button and swaps this screen for the menu it came from, while Draw adds a controller picture
 * and button hints along the bottom of the title-safe area.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AlphaMorph.SpaceEnvironment;
using AlphaMorph.Enemies;
using GameLibrary.Audio;
using AlphaMorph.Properties;
#endregion

namespace AlphaMorph.MenuSystem
{
    #region Option Menu Screen
    public class OptionsMenuScreen : MenuScreen
    {
        #region Constants
        /// <summary>
        /// Prefix for the tutorial-messages entry; unlike the other labels it is not taken from
        /// Resources, and the On and Off words below are likewise fixed strings.
        /// </summary>
        protected const string MESSAGE = "Messages: ";
        protected const string OPTION_ON = "On";
        protected const string OPTION_OFF = "Off";
        #endregion

        #region Fields
        /// <summary>
        /// Created only when the screen opens from the main menu; on the pause menu it stays null,
        /// which is why every use is guarded by a Destination check.
        /// </summary>
        protected MenuEntryItem difficulty;
        /// <summary>
        /// Together with yaxis and messages, created on both menus but only added to MenuEntries
        /// and wired to handlers when onQuit is PAUSE_MENU.
        /// </summary>
        protected MenuEntryItem viewPoint;
        protected MenuEntryItem yaxis;
        protected MenuEntryItem music;
        protected MenuEntryItem soundeffects;
        protected MenuEntryItem viewpoint;
        protected MenuEntryItem messages;
        /// <summary>
        /// Set to 255 in Initialize and only read in Draw as a colour component for the hint glyphs
        /// and labels.
        /// </summary>
        protected float fade;

        /// <summary>
        /// Decides both which entries are shown and which screen replaces this one when B is
        /// pressed.
        /// </summary>
        public enum Destination
        {
            MAIN_MENU,      //0
            PAUSE_MENU      //1
        };
        Destination onQuit;

        SpriteFont controlFont;
        Texture2D controllerImage;
        Texture2D dpad;
        Texture2D legends;


        #endregion

        #region Constructor
        public OptionsMenuScreen(Destination dest)
            : base(Resources.OptionsMenu, MenuType.LIST)
        {
            onQuit = dest;
        }
        #endregion

        #region Initialization
        public override void Initialize()
        {
            base.Initialize();
            fade = 255;

            // The button-hint labels reuse the manager's menu font instead of loading a font of
            // their own.
            controlFont = menuSystemManager.MenuFont;
            SetupMenuEntries();
            
        }

        /// <summary>
        /// Entries appear in the order they are added: difficulty first on the main menu, then
        /// viewpoint, Y axis and messages on the pause menu, then music and sound effects on both.
        /// Text is filled before wiring so each entry shows the current values from the first
        /// frame.
        /// </summary>
        private void SetupMenuEntries()
        {
            if (onQuit == Destination.MAIN_MENU) // Main Menu, Difficulty setting is only displayed once
            {
                difficulty = new MenuEntryItem(Resources.Difficulty, Globals.GetDifficultyList(), false);
            }

            // All five start with empty text; the SetMenuEntryText call just below fills them.
            messages = new MenuEntryItem(string.Empty, false);
            viewPoint = new MenuEntryItem(string.Empty, false);
            yaxis = new MenuEntryItem(string.Empty, false);
            music = new MenuEntryItem(string.Empty, false);
            soundeffects = new MenuEntryItem(string.Empty, false);
           

            if (onQuit == Destination.PAUSE_MENU)
            {
                // The pause menu uses the overload taking the controlling player because the
                // viewpoint and Y-axis labels are read per player; the main menu shows neither and
                // uses the shorter overload.
                SetMenuEntryText((PlayerIndex)ControllingPlayer);
            }
            else
                SetMenuEntryText();
            
            if (onQuit == Destination.MAIN_MENU)
            {
                // Select, left and right all call OnDifficulty; the handler tells them apart only
                // through e.Direction.
                difficulty.Selected += new EventHandler<PlayerIndexEventArgs>(OnDifficulty);
                difficulty.Left += new EventHandler<PlayerIndexEventArgs>(OnDifficulty);
                difficulty.Right += new EventHandler<PlayerIndexEventArgs>(OnDifficulty);
                MenuEntries.Add(difficulty);
            }

            if (onQuit == Destination.PAUSE_MENU)
            {
                viewPoint.Selected += new EventHandler<PlayerIndexEventArgs>(OnXAxis);
                viewPoint.Left += new EventHandler<PlayerIndexEventArgs>(OnXAxis);
                viewPoint.Right += new EventHandler<PlayerIndexEventArgs>(OnXAxis);
                MenuEntries.Add(viewPoint);

                yaxis.Selected += new EventHandler<PlayerIndexEventArgs>(OnYAxis);
                yaxis.Left += new EventHandler<PlayerIndexEventArgs>(OnYAxis);
                yaxis.Right += new EventHandler<PlayerIndexEventArgs>(OnYAxis);
                MenuEntries.Add(yaxis);

                messages.Selected += new EventHandler<PlayerIndexEventArgs>(messages_Selected);
                messages.Left += new EventHandler<PlayerIndexEventArgs>(messages_Selected);
                messages.Right += new EventHandler<PlayerIndexEventArgs>(messages_Selected);
                MenuEntries.Add(messages);
            }

            // Music and sound effects are shown on both menus and always come after the other
            // entries.
            music.Selected += new EventHandler<PlayerIndexEventArgs>(OnMusic);
            music.Left += new EventHandler<PlayerIndexEventArgs>(OnMusic);
            music.Right += new EventHandler<PlayerIndexEventArgs>(OnMusic);
            MenuEntries.Add(music);

            soundeffects.Selected += new EventHandler<PlayerIndexEventArgs>(OnSoundEffects);
            soundeffects.Left += new EventHandler<PlayerIndexEventArgs>(OnSoundEffects);
            soundeffects.Right += new EventHandler<PlayerIndexEventArgs>(OnSoundEffects);
            MenuEntries.Add(soundeffects);
            
            
            
        }
        #endregion

        #region Fade Methods
        public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
        {
            // The screen removes itself and adds the menu it came from in the same frame;
            // base.Update still runs afterwards on this removed instance.
            if (ExitRequested()) // if they pressed back
            {
                if (onQuit == Destination.PAUSE_MENU) // Pause Menu check
                {
                    menuSystemManager.RemoveScreen(this);
                    menuSystemManager.AddScreen(new PauseScreen(), null);
                }
                else// Main Menu
                {
                    menuSystemManager.RemoveScreen(this);
                    menuSystemManager.AddScreen(new MainMenuScreen(),null);
                }
            }
            base.Update(gameTime, otherProgramHasFocus, coveredByOtherScreen);
        }
        #endregion

        #region Input Methods
        public override void HandleInput()
        {
            base.HandleInput();
        }
        #endregion

        #region Load Content Methods
        public override void LoadContent()
        {
            // Falls back to the game's shared content manager when none was assigned, so the
            // textures below load through it.
            if (content == null)
            {
                content = (Globals.alphaMorph.Content);
            }
            base.LoadContent();
            
            // The controller picture's file name comes from Resources.PathController, while the
            // d-pad and legend names are fixed.
            controllerImage = content.Load<Texture2D>("Textures/Menu/ControllerImage/" + Resources.PathController);
            dpad = content.Load<Texture2D>("Textures//Menu//ControllerImage//" + "d_pad_legend");
            legends = content.Load<Texture2D>("Textures//Menu//ControllerImage//" + "legends");
        }
        #endregion

        #region Draw Methods
        public override void Draw(GameTime gameTime)
        {
            // Only the pause menu darkens the back buffer, to two thirds of the transition alpha.
            if (onQuit == Destination.PAUSE_MENU)//Only fade if pause menu
                menuSystemManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Draw the base class elements (i.e. the menu items).
            base.Draw(gameTime);

            // draw a label for what each button does.
            Color overColor = new Color(new Vector3(fade));
            // fade is 255, well above the 0 to 1 range of the Vector3 colour constructor, so the
            // components clamp: the colour above comes out white and bottomColor pure red.
            Color bottomColor = new Color(new Vector3(fade, 0.0f, 0.0f));

            float padding = 200;
            // The hints are placed against the bottom edge of the title-safe area; each label is
            // lifted by its own height plus half of maxControlHeight.
            Vector2 controlsPosition = new Vector2(padding, Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Bottom);
            // Fixed offsets: start pushes the second left-hand glyph 100 pixels right of the gap,
            // and yAdjust, at 0, adds no extra lift to the labels.
            const int start = 100;
            int yAdjust = 0;
            float maxControlHeight = 0.0f;

            // Measures the four glyph strings drawn from controllerImageFont and keeps the tallest
            // height, so every label is lifted by the same amount whichever glyph sits beside it.
            string[] comparisonHeights =
                {" ", "!", "'", ")"};
            foreach (string buttonName in comparisonHeights)
            {
                float currentHeight = controllerImageFont.MeasureString(buttonName).Y;
                maxControlHeight = currentHeight > maxControlHeight ? currentHeight : maxControlHeight;

            }

            // The controller is drawn at half scale, so subtracting a quarter of its full width
            // centres it: a 1024-pixel-wide image is drawn 512 wide, starting 256 left of the
            // title-safe centre. The vertical anchor is fixed at 600 pixels.
            Vector2 controllerPos = new Vector2(this.MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Center.X - (controllerImage.Width/4), 600);

            spriteBatch.Begin();
            // Controller and legend overlay share position, origin and scale so they line up; the
            // origin at half the controller height centres both vertically on y 450, that is 600
            // minus 150.
            spriteBatch.Draw(controllerImage, new Vector2(controllerPos.X, controllerPos.Y-150), null, Color.White, 0, new Vector2(0, controllerImage.Height / 2), new Vector2(.5f, .5f), SpriteEffects.None, 0);
            spriteBatch.Draw(legends, new Vector2(controllerPos.X, controllerPos.Y - 150), null, Color.White, 0, new Vector2(0, controllerImage.Height / 2), new Vector2(.5f, .5f), SpriteEffects.None, 0);
            // The d-pad legend is shrunk to half size through the destination rectangle, with its
            // top placed half its own height above y 600.
            Rectangle dPadPos = new Rectangle((int)controllerPos.X, (int)(controllerPos.Y - (dpad.Height / 2)), dpad.Width / 2, dpad.Height / 2);
            spriteBatch.Draw(dpad, dPadPos, Color.White);
            

            // adding button graphics to the menu:

            float leftX = this.MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Left;
            // Centres the left glyph row under the change-selection label: half the label width
            // minus half the combined width of one glyph at .5 scale, one at .4 scale, the word
            // "or" and 20 pixels of spacing. With a 300-pixel label and a 60-pixel row, gap is 150
            // - 30 = 120.
            float centerOffset = controlFont.MeasureString(Resources.MenuChoiceChangeSelection).X / 2.0f;
            float gap = centerOffset - ( controllerImageFont.MeasureString(" ").X * .5f +
                                         controllerImageFont.MeasureString("!").X * .4f +
                                         controlFont.MeasureString("or").X + 20) / 2;

            // Each glyph is raised by its height times the same factor it is scaled by, so its
            // bottom edge lands near the title-safe bottom.
            spriteBatch.DrawString(controllerImageFont, " ",
                new Vector2(leftX + gap - 10,
                            controlsPosition.Y -
                            controllerImageFont.MeasureString(" ").Y * .5f),
                overColor, 0.0f, Vector2.One, new Vector2(.5f, .5f),
                SpriteEffects.None, 0);
            spriteBatch.DrawString(controllerImageFont, "!",
                new Vector2(leftX + gap + start + 10,
                    controlsPosition.Y -
                            controllerImageFont.MeasureString("!").Y * .4f),
                overColor, 0.0f, Vector2.One, new Vector2(.4f, .4f),
                SpriteEffects.None, 0);
            // The word "or" sits 67 pixels past the gap, between the two glyphs, in a grey halfway
            // between dark grey and black.
            spriteBatch.DrawString(controlFont, "or",
                new Vector2(leftX + gap + 67,
                    controlsPosition.Y -
                    controllerImageFont.MeasureString(" ").Y * .5f +
                    controlFont.MeasureString("or").Y * .5f),
                Color.Lerp(Color.DarkGray, Color.Black, .5f));
            // Left-aligned at the title-safe left edge and raised by its own height plus half the
            // tallest glyph.
            spriteBatch.DrawString(controlFont, Resources.MenuChoiceChangeSelection,
                            new Vector2(leftX,
                                controlsPosition.Y -
                                controlFont.MeasureString(Resources.MenuChoiceChangeSelection).Y -
                                yAdjust - maxControlHeight * .5f),
                            bottomColor);

            float rightX = this.MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Right;
            // Select is right-aligned to the title-safe right edge; gap is half the label width
            // plus half the glyph width at .75 scale, so rightX - gap puts the glyph under the
            // label's centre. A 100-pixel label and 40-pixel glyph give gap 50 + 15 = 65.
            centerOffset = controlFont.MeasureString(Resources.MenuChoiceSelect).X;
            gap = centerOffset / 2 + controllerImageFont.MeasureString("'").X * .75f / 2;
            spriteBatch.DrawString(controlFont, Resources.MenuChoiceSelect,
                            new Vector2(rightX - centerOffset,
                                controlsPosition.Y -
                                controlFont.MeasureString(Resources.MenuChoiceSelect).Y -
                                yAdjust - maxControlHeight * .5f),
                            bottomColor);
            spriteBatch.DrawString(controllerImageFont, "'",
                new Vector2(rightX - gap,
                            controlsPosition.Y -
                            controllerImageFont.MeasureString("'").Y * .75f),
                            overColor, 0, Vector2.Zero, .75f, SpriteEffects.None, 0);
            
            // Back sits 2.75 label widths left of the right edge and its glyph at three times its
            // gap, left of the Select pair. An 80-pixel label with a 40-pixel glyph gives the
            // label at rightX - 220 and the glyph at rightX - 165.
            centerOffset = controlFont.MeasureString(Resources.MenuChoiceBack).X;
            gap = centerOffset / 2 + controllerImageFont.MeasureString(")").X * .75f / 2;
            spriteBatch.DrawString(controlFont, Resources.MenuChoiceBack,
                            new Vector2(rightX - centerOffset * 2.75f,
                                controlsPosition.Y -
                                controlFont.MeasureString(Resources.MenuChoiceBack).Y -
                                yAdjust - maxControlHeight * .5f),
                            bottomColor);
            spriteBatch.DrawString(controllerImageFont, ")",
                new Vector2(rightX - gap * 3,
                            controlsPosition.Y -
                            controllerImageFont.MeasureString(")").Y * .75f),
                            overColor, 0, Vector2.Zero, .75f, SpriteEffects.None, 0);




            spriteBatch.End();
        }
        #endregion

        #region Menu Entry Events
        /// <summary>
        /// Steps by e.Direction and wraps at both ends: up from UtterDespair goes to GlimmerOfHope
        /// and down from GlimmerOfHope goes to UtterDespair; every other case is plain enum
        /// arithmetic.
        /// </summary>
        private void OnDifficulty(object sender, PlayerIndexEventArgs e)
        {
            if ((Globals.difficultySetting == Globals.difficultySettings.UtterDespair) && (e.Direction == 1))
                Globals.difficultySetting = Globals.difficultySettings.GlimmerOfHope;

            else if ((Globals.difficultySetting == Globals.difficultySettings.GlimmerOfHope) && (e.Direction == -1))
                Globals.difficultySetting = Globals.difficultySettings.UtterDespair;

            else
                Globals.difficultySetting += e.Direction;
            
            SetMenuEntryText();
        }

        /// <summary>
        /// OnXAxis
        /// </summary>
        private void OnXAxis(object sender, PlayerIndexEventArgs e)
        {
            // Toggles both the gameplay manager's flag and the Globals.xAxes entry for the
            // pressing player, then rebuilds the labels, which read the flag back from the
            // gameplay manager rather than from Globals.
            Globals.alphaMorph.GameStateManager.GamePlayManager.TogglePlayerInvertedX(e.PlayerIndex);
            Globals.xAxes[(int)e.PlayerIndex] = !Globals.xAxes[(int)e.PlayerIndex];
            SetMenuEntryText(e.PlayerIndex);
        }

        /// <summary>
        /// OnYAxis
        /// </summary>
        private void OnYAxis(object sender, PlayerIndexEventArgs e)
        {
            Globals.alphaMorph.GameStateManager.GamePlayManager.TogglePlayerInvertedY(e.PlayerIndex);
            Globals.yAxes[(int)e.PlayerIndex] = !Globals.yAxes[(int)e.PlayerIndex];
            SetMenuEntryText(e.PlayerIndex);
        }

        /// <summary>
        /// mesages_Selected
        /// </summary>
        private void messages_Selected(object sender, PlayerIndexEventArgs e)
        {
            // The tutorial-messages flag is global, not per player, so a press from any player
            // flips it for all.
            Globals.tutorialsEnabled = !Globals.tutorialsEnabled;
            SetMenuEntryText(e.PlayerIndex);
        }

        private void OnMusic(object sender, PlayerIndexEventArgs e)
        {
            // Each step moves 0.3, rounded to a tenth so float error never drifts a level across
            // a band limit, and leaving the 0 to 1 range wraps: from 1.0 up gives 1.3 and becomes
            // 0, and from 0 down becomes 1.
            Globals.musicVolume = (float)Math.Round(Globals.musicVolume + .3f * e.Direction, 1);


            // Further cases: stepping down from 0.3 gives exactly 0, which the <= test also turns
            // into 1.0; stepping up from 0 gives 0.3, 0.6, 0.9, then 1.2, which wraps to 0.
            if (Globals.musicVolume > 1.0f)
                Globals.musicVolume = 0.0f;

            else if (Globals.musicVolume <= 0.0f)
                Globals.musicVolume = 1.0f;

            // Applied to the audio engine right away, so the change is heard while the menu is
            // still open.
            Globals.alphaMorph.AudioEngine.SetMusicVolume(Globals.musicVolume);
            SetMenuEntryText();
        }

        private void OnSoundEffects(object sender, PlayerIndexEventArgs e)
        {
            // Same wrap as difficulty: up from High gives Off, down from Off gives High, otherwise
            // the enum moves by e.Direction.
            if (Globals.sfxVolume == AudioEngine.Volume.High && e.Direction == 1)
                Globals.sfxVolume = AudioEngine.Volume.Off;

            else if ((Globals.sfxVolume == AudioEngine.Volume.Off) && e.Direction == -1)
                Globals.sfxVolume = AudioEngine.Volume.High;

            else
                Globals.sfxVolume += e.Direction;

            // Plays the Transition sound at the new level as a sample of the setting, including at
            // the Off level.
            Globals.alphaMorph.AudioEngine.PlaySfx("Transition",Globals.sfxVolume);
            SetMenuEntryText();
        }
        #endregion

        #region Menu Settings
        /// <summary>
        /// Virtual so a derived screen can supply its own labels. It updates the difficulty label
        /// on the main menu plus music and sound effects, so the music and sound handlers use it on
        /// either menu.
        /// </summary>
        protected virtual void SetMenuEntryText()
        {
            if (onQuit == Destination.MAIN_MENU)
            {
                difficulty.Text = Resources.Difficulty + ": " + 
                    GetMenuText(Globals.difficultySetting);
            }

            string musicVolume = "";

            // Maps the volume onto four bands: [0, .1) Off, [.1, .4) Low, [.4, .7) Medium and [.7,
            // 1] High; for example 0.6 reads Medium and 0.9 reads High. A value outside 0 to 1
            // leaves the word empty.
            if (Globals.musicVolume >= 0 && Globals.musicVolume < .10f)
                musicVolume = Resources.Off;
            else if (Globals.musicVolume >= .10f && Globals.musicVolume < .40f)
                musicVolume = Resources.Low;
            else if (Globals.musicVolume >= .40f && Globals.musicVolume < .70)
                musicVolume = Resources.Medium;
            else if (Globals.musicVolume >= .70f && Globals.musicVolume <= 1)
                musicVolume = Resources.High;

            music.Text = Resources.MusicVolume + ": " + musicVolume;

            string sfxVolume = "";

            // A Volume value other than these four cases leaves the word after the colon empty.
            switch (Globals.sfxVolume)
            {
                case AudioEngine.Volume.Off:
                    sfxVolume = Resources.Off;
                    break;
                case AudioEngine.Volume.Low:
                    sfxVolume = Resources.Low;
                    break;
                case AudioEngine.Volume.Medium:
                    sfxVolume = Resources.Medium;
                    break;
                case AudioEngine.Volume.High:
                    sfxVolume = Resources.High;
                    break;
            }
            soundeffects.Text = Resources.SFXVolume + ": " + sfxVolume;
        }

        /// <summary>
        /// Also fills the viewpoint, Y-axis and messages labels for the given player, and repeats
        /// the music and sound-effects banding of the other overload, so a banding change has to be
        /// made in both.
        /// </summary>
        private void SetMenuEntryText(PlayerIndex playerIndex)
        {
            if (onQuit == Destination.MAIN_MENU) // Main Menu
            {
                difficulty.Text = Resources.Difficulty + ": " + GetMenuText(Globals.difficultySetting);
            }

            // Reads "Cockpit" when the player's inverted-X flag is set and "Standard" otherwise;
            // both words are fixed English strings.
            viewPoint.Text = "Viewpoint: " + (Globals.alphaMorph.GameStateManager.GamePlayManager.ReturnPlayerInvertedX(playerIndex) ? "Cockpit" : "Standard");
            
            yaxis.Text = Resources.YAxis + ": " + (Globals.alphaMorph.GameStateManager.GamePlayManager.ReturnPlayerInvertedY(playerIndex) ? Resources.Inverted : Resources.Normal);
            messages.Text = MESSAGE + (Globals.tutorialsEnabled ? OPTION_ON : OPTION_OFF);

            string musicVolume = "";

            if (Globals.musicVolume >= 0.0 && Globals.musicVolume < .10f)
                musicVolume = Resources.Off;
            else if (Globals.musicVolume >= .10f && Globals.musicVolume < .40f)
                musicVolume = Resources.Low;
            else if (Globals.musicVolume >= .40f && Globals.musicVolume < .70)
                musicVolume = Resources.Medium;
            else if (Globals.musicVolume >= .70f && Globals.musicVolume <= 1)
                musicVolume = Resources.High;

            music.Text = Resources.MusicVolume + ": " + musicVolume;

            string sfxVolume = "";

            switch (Globals.sfxVolume)
            {
                case AudioEngine.Volume.Off:
                    sfxVolume = Resources.Off;
                    break;
                case AudioEngine.Volume.Low:
                    sfxVolume = Resources.Low;
                    break;
                case AudioEngine.Volume.Medium:
                    sfxVolume = Resources.Medium;
                    break;
                case AudioEngine.Volume.High:
                    sfxVolume = Resources.High;
                    break;
            }
            soundeffects.Text = Resources.SFXVolume + ": " + sfxVolume;
        }

        /// <summary>
        /// Cleaner way to send difficulty setting to the MenuEntry text.
        /// </summary>
        private string GetMenuText(Enum dif)
        {
            // For an int-based enum GetHashCode returns its underlying value, so 0, 1 and 2 map to
            // the three difficulty names and any other value is shown as its number.
            switch (dif.GetHashCode())
            {
                case 0:
                    return Resources.EasySetting;
                case 1:
                    return Resources.NormalSetting;
                case 2:
                    return Resources.HardSetting;
                default:
                    return dif.GetHashCode().ToString();
            }
        }
        #endregion

        #region Exit
        /// <summary>
        /// True only on the frame B first goes down; the player index the input helper reports is
        /// discarded.
        /// </summary>
        protected bool ExitRequested()
        {
            PlayerIndex pi;
            return input.ButtonJustPressed(Buttons.B, null, out pi);
        }
        #endregion
    }
    #endregion
}
