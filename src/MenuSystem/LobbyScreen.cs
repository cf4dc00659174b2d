/*
 * Runs a four-slot lobby where each controller joins, readies up or leaves, and the game launches
 * once nobody is mid-setup. Each frame HandleInput moves every slot through WAITING, ACTIVE and
 * READY by its button presses. It mirrors membership into Globals.playerActive and keeps
 * Globals.gameType in step with the player count through UpdateGameMode. Initialize must run
 * before input or drawing, because it builds the modes array and the layout values and needs
 * ControllingPlayer set. When every slot is waiting again the screen stack is rebuilt around the
 * main menu; when a ready player presses Start with no slot still active, LaunchGame records the
 * count and raises GameLaunched.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using AlphaMorph.Properties;

namespace AlphaMorph.MenuSystem
{
    public class LobbyScreen : MenuScreen
    {
        /// <summary>
        /// One slot per PlayerIndex value. Slot i is always read from controller (PlayerIndex)i.
        /// </summary>
        private const int PLAYER_COUNT = 4;
        /// <summary>
        /// WAITING has not joined, ACTIVE has joined and is choosing settings, and READY has
        /// confirmed. ACTIVE and READY both count as present players.
        /// </summary>
        private enum Mode { WAITING, ACTIVE, READY };

        /// <summary>
        /// Current state of each slot, indexed by player number. It stays null until Initialize
        /// runs.
        /// </summary>
        private Mode[] modes;

        /// <summary>
        /// Box layout: upperLeftCorner anchors box 0, the two shifts step to the other grid cells,
        /// verticalOffset spaces the rows, and textOffset places each label right of and below its
        /// glyph.
        /// </summary>
        private Vector2 upperLeftCorner;
        private float horizontalShift;
        private float verticalShift;
        private float verticalOffset;
        private Vector2 textOffset;
        private float buttonScale;
        private float textScale;

        public LobbyScreen()
            : base("test", MenuType.LIST)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            return;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Anchoring at the title safe area's top-left keeps the grid inside the viewport's
            // safe region.
            upperLeftCorner = new Vector2(MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Left,
                MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Top);
            // Integer division comes before the +50: a safe width of 1153 gives 576 + 50 = 626
            // pixels between columns, and a height of 720 gives 360 + 50 = 410 between rows.
            horizontalShift = MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 + 50;
            verticalShift = MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 + 50;
            verticalOffset = 40;
            textOffset = new Vector2(50, 25);
            buttonScale = 0.5f;
            textScale = 0.7f;

            // Every slot starts WAITING and marked inactive, then the controlling player's slot
            // becomes ACTIVE. ControllingPlayer.Value throws InvalidOperationException if no
            // controlling player was set.
            modes = new Mode[PLAYER_COUNT];
            for (int i = 0; i < PLAYER_COUNT; i++)
            {
                modes[i] = Mode.WAITING;
                Globals.playerActive[i] = false;
            }
            modes[(int)ControllingPlayer.Value] = Mode.ACTIVE;
            // Only one slot is present at this point, so the count is not 2 and Globals.gameType
            // keeps its current value.
            UpdateGameMode(true);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
        {
            // Only the base update runs here; all lobby state changes happen in HandleInput.
            base.Update(gameTime, otherProgramHasFocus, coveredByOtherScreen);
            return;
        }

        public override void HandleInput()
        {
            // Slots are handled in index order, and the mode is re-tested after each change. So
            // several transitions can fire for one slot in one frame: Start followed by A takes a
            // waiting slot straight to READY.
            for (int i = 0; i < PLAYER_COUNT; i++)
            {
                if (modes[i] == Mode.WAITING && StartRequested(i))
                {
                    modes[i] = Mode.ACTIVE;
                    Globals.playerActive[i] = true;
                    UpdateGameMode(true);
                }
                if (modes[i] == Mode.ACTIVE)
                {
                    if (OkGiven(i))
                    {
                        // ACTIVE to READY leaves the present count unchanged, so
                        // UpdateGameMode(true) only switches SINGLE_PLAYER to CO_OP if exactly two
                        // slots are already present.
                        modes[i] = Mode.READY;
                        Globals.playerActive[i] = true;
                        UpdateGameMode(true);
                    }
                    else if (BackRequested(i))
                    {
                        // The slot drops out of the count before UpdateGameMode(false), so going
                        // from 2 present players to 1 resets gameType to SINGLE_PLAYER. If this
                        // was the last present player, the lobby returns to the main menu.
                        modes[i] = Mode.WAITING;
                        Globals.playerActive[i] = false;
                        UpdateGameMode(false);
                        if (ActivePlayerCount() == 0)
                        {
                            BackToMenu();
                        }
                    }
                    else if (InvertXRequested(i))
                    {
                        // X flips this slot's xAxes flag, which DrawPlayerBox shows as the
                        // viewpoint line.
                        Globals.xAxes[i] = !Globals.xAxes[i];
                    }
                    else if (InvertYRequested(i))
                    {
                        // Y flips this slot's yAxes flag, which DrawPlayerBox shows as the
                        // inverted or normal Y-axis line.
                        Globals.yAxes[i] = !Globals.yAxes[i];
                    }
                    else if (ActivePlayerCount() > 1 && ToggleGameTypeRequested(i))
                    {
                        if (Globals.gameType == Globals.GameType.CO_OP)
                        {
                            Globals.gameType = Globals.GameType.BATTLE_MODE;
                        }
                        else if (Globals.gameType == Globals.GameType.BATTLE_MODE)
                        {
                            Globals.gameType = Globals.GameType.CO_OP;
                        }
                    }
                }
                // B on a ready slot returns it to ACTIVE. Count and playerActive stay the same, so
                // gameType is not touched.
                if (modes[i] == Mode.READY && BackRequested(i))
                {
                    modes[i] = Mode.ACTIVE;
                }
            }
            // Checked only after every slot has updated, so a slot that joined this frame is now
            // ACTIVE and blocks the launch until it readies up or leaves.
            if (GameHasBeenLaunched())
            {
                LaunchGame();
            }
            return;
        }

        // Updates so that when started out as single player, primitive clicks merge into Co-op mode.
        private void UpdateGameMode(bool numberOfPlayersIncreased)
        {
            // Example: one player in SINGLE_PLAYER, a second joins, the count reaches 2 and the
            // mode becomes CO_OP. A third joiner leaves gameType as it is, and joining never
            // changes CO_OP or BATTLE_MODE.
            if (numberOfPlayersIncreased)
            {
                if (ActivePlayerCount() == 2 && Globals.gameType == Globals.GameType.SINGLE_PLAYER)
                {
                    Globals.gameType = Globals.GameType.CO_OP;
                }
            }
            else
            {
                // Only a drop to exactly one present player forces SINGLE_PLAYER; going from 3
                // players to 2 keeps the current multiplayer type.
                if (ActivePlayerCount() == 1)
                {
                    Globals.gameType = Globals.GameType.SINGLE_PLAYER;
                }
            }
            return;
        }

        private void BackToMenu()
        {
            // Returns without changing screens if any slot is ACTIVE or READY. Otherwise it clears
            // the whole stack and adds a background screen before the main menu.
            for (int i = 0; i < PLAYER_COUNT; i++)
            {
                if (modes[i] != Mode.WAITING)
                {
                    return;
                }
            }
            menuSystemManager.RemoveAllScreens();
            menuSystemManager.AddScreen(new BackgroundScreen(""));
            menuSystemManager.AddScreen(new MainMenuScreen());
            return;
        }

        public override void Draw(GameTime gameTime)
        {
            // A single Begin/End pair wraps all four boxes, so every box draw must happen between
            // them.
            spriteBatch.Begin();
            for (int i = 0; i < PLAYER_COUNT; i++)
            {
                DrawPlayerBox(i, modes[i]);
            }
            spriteBatch.End();
            return;
        }

        private void DrawPlayerBox(int playerNumber, Mode playerMode)
        {
            // The box origin comes from the grid. The heading number is 1-based, so slot 0 reads
            // as player 1.
            Vector2 location = AdjustedLocation(playerNumber, upperLeftCorner);
            spriteBatch.DrawString(menuFont, Properties.Resources.Player + " " + (playerNumber + 1).ToString(), location, Color.White);
            
            if (modes[playerNumber] == Mode.ACTIVE)
            {
                // Each option row steps down verticalOffset (40) and draws its controller glyph at
                // half scale. It then draws the text shifted by textOffset (50, 25) at 0.7 scale,
                // and subtracting textOffset returns to the glyph column for the next row.
                location.Y = location.Y + verticalOffset;
                spriteBatch.DrawString(controllerImageFont, "&", location, Color.White, 0f, Vector2.Zero, buttonScale, SpriteEffects.None, 0f);
                location += textOffset;
                spriteBatch.DrawString(menuFont, "Viewpoint: " + (Globals.xAxes[playerNumber] ? "Cockpit" : "Standard"), location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                location -= textOffset;
                
                location.Y = location.Y + verticalOffset;
                spriteBatch.DrawString(controllerImageFont, "(", location, Color.White, 0f, Vector2.Zero, buttonScale, SpriteEffects.None, 0f);
                location += textOffset;
                spriteBatch.DrawString(menuFont, Properties.Resources.YAxis + " : " + (Globals.yAxes[playerNumber] ? Properties.Resources.Inverted : Properties.Resources.Normal), location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                location -= textOffset; 
                
                location.Y = location.Y + verticalOffset;
                spriteBatch.DrawString(controllerImageFont, ")", location, Color.White, 0f, Vector2.Zero, buttonScale, SpriteEffects.None, 0f);
                location += textOffset;
                spriteBatch.DrawString(menuFont, Properties.Resources.Back, location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                location -= textOffset;
                
                location.Y = location.Y + verticalOffset;
                spriteBatch.DrawString(controllerImageFont, "'", location, Color.White, 0f, Vector2.Zero, buttonScale, SpriteEffects.None, 0f);
                location += textOffset;
                spriteBatch.DrawString(menuFont, Properties.Resources.Ready, location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                location -= textOffset;

                if (ActivePlayerCount() > 1)
                {
                    location.Y = location.Y + verticalOffset + 20;
                    location.X = location.X - 20;

                    location.Y = location.Y - 20;
                    location.X = location.X + 20;

                    location += textOffset;
                    location -= textOffset;
                }
            }
            else if (playerMode == Mode.WAITING)
            {
                location.Y = location.Y + verticalOffset;
                // A waiting slot gets a single row prompting it to join.
                spriteBatch.DrawString(controllerImageFont, "%", location, Color.White, 0f, Vector2.Zero, buttonScale, SpriteEffects.None, 0f);
                location += textOffset;
                spriteBatch.DrawString(menuFont, Properties.Resources.PressStart + " " + Properties.Resources.ToJoin, location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                location -= textOffset;
            }
            else // The player has pressed Ok
            {
                // A ready slot sees the launch prompt only when no slot is ACTIVE, the same
                // condition GameHasBeenLaunched checks. Otherwise it gets a waiting message.
                if (GameIsReadyToLaunch())
                {
                    location.Y = location.Y + verticalOffset;
                    spriteBatch.DrawString(controllerImageFont, ")", location, Color.White, 0f, Vector2.Zero, buttonScale, SpriteEffects.None, 0f);
                    location += textOffset;
                    spriteBatch.DrawString(menuFont, Properties.Resources.Back, location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                    location -= textOffset;

                    location.Y = location.Y + verticalOffset;
                    spriteBatch.DrawString(controllerImageFont, "%", location, Color.White, 0f, Vector2.Zero, buttonScale, SpriteEffects.None, 0f);
                    location += textOffset;
                    spriteBatch.DrawString(menuFont, Properties.Resources.PressStart + " " + Properties.Resources.ToPlay, location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                    location -= textOffset;
                }
                else
                {
                    location.Y = location.Y + verticalOffset;
                    spriteBatch.DrawString(controllerImageFont, ")", location, Color.White, 0f, Vector2.Zero, buttonScale, SpriteEffects.None, 0f);
                    location += textOffset;
                    spriteBatch.DrawString(menuFont, Properties.Resources.Back, location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                    location -= textOffset;

                    location.Y = location.Y + verticalOffset;
                    // This row has no glyph, but its text still uses textOffset so it lines up
                    // with the rows above.
                    location += textOffset;
                    spriteBatch.DrawString(menuFont, Properties.Resources.WaitingOnOthers, location, Color.White, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                    location -= textOffset;
                }
            }
            return;
        }

        private void DrawMultiPlayerModeIndicator()
        {
            String text;
            Viewport port = Globals.alphaMorph.GraphicsDevice.Viewport;
            Vector2 location = new Vector2(port.Width / 2, Globals.alphaMorph.GraphicsDevice.Viewport.Height / 2);
            if (Globals.gameType == Globals.GameType.SINGLE_PLAYER)
            {
                text = Properties.Resources.SinglePlayerMode;
            }
            else if (Globals.gameType == Globals.GameType.CO_OP)
            {
                text = Properties.Resources.MultiCoOp;
            }
            else
            {
                text = Properties.Resources.MultiPvP;
            }
            location.X -= menuFont.MeasureString(text).X / 2;
            location.Y -= menuFont.MeasureString(text).Y / 2;
            spriteBatch.DrawString(menuFont, text, location, Color.White);
            return;
        }

        // Multimode helpers
        private Color FadeAlphaDuringTransition(Color color)
        {
            return new Color(color.R, color.G, color.B, TransitionAlpha);
        }

        // Checks if someone has pressed start to go to the next screen
        private bool GameHasBeenLaunched()
        {
            // A launch needs no ACTIVE slot plus a Start press from a READY slot. If every slot is
            // WAITING, the loop finds no READY slot and returns false.
            if (!GameIsReadyToLaunch())
            {
                return false;
            }
            PlayerIndex player;
            for (int i = 0; i < PLAYER_COUNT; i++)
            {
                if (modes[i] == Mode.READY)
                {
                    if (input.ButtonJustPressed(Buttons.Start, (PlayerIndex)i, out player))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // True if no player is in active mode
        private bool GameIsReadyToLaunch()
        {
            // Also true when every slot is WAITING, which is why callers pair it with a READY
            // check.
            for (int i = 0; i < PLAYER_COUNT; i++)
            {
                if (modes[i] == Mode.ACTIVE)
                {
                    return false;
                }
            }
            return true;
        }

        private void LaunchGame()
        {
            // A launch requires no ACTIVE slot, so this count equals the number of READY slots. A
            // lone ready player forces SINGLE_PLAYER whatever type was chosen, before GameLaunched
            // is raised with empty args.
            Globals.playerCount = ActivePlayerCount();
            if (Globals.playerCount == 1)
            {
                Globals.gameType = Globals.GameType.SINGLE_PLAYER;
            }
            eventManager.GameLaunched.Invoke(this, EventArgs.Empty);
        }

        private int ActivePlayerCount()
        {
            // WAITING is the only state left out of the count.
            int count = 0;
            for (int i = 0; i < PLAYER_COUNT; i++)
            {
                if (modes[i] == Mode.READY || modes[i] == Mode.ACTIVE)
                {
                    count++;
                }
            }
            return count;
        }

        // Input related
        private bool OkGiven(int playerNumber)
        {
            // Checks only this slot's own controller; the out index is required by the call but
            // discarded. The Start, B, X and Y helpers below follow the same pattern.
            PlayerIndex player;
            return input.ButtonJustPressed(Buttons.A, (PlayerIndex)playerNumber, out player);
        }

        private bool StartRequested(int playerNumber)
        {
            PlayerIndex player;
            return input.ButtonJustPressed(Buttons.Start, (PlayerIndex)playerNumber, out player);
        }

        private bool BackRequested(int playerNumber)
        {
            PlayerIndex player;
            return input.ButtonJustPressed(Buttons.B, (PlayerIndex)playerNumber, out player);
        }

        private bool InvertXRequested(int playerNumber)
        {
            PlayerIndex player;
            return input.ButtonJustPressed(Buttons.X, (PlayerIndex)playerNumber, out player);
        }

        private bool InvertYRequested(int playerNumber)
        {
            PlayerIndex player;
            return input.ButtonJustPressed(Buttons.Y, (PlayerIndex)playerNumber, out player);
        }

        private bool ToggleGameTypeRequested(int playerNumber)
        {
            return false;
        }

        // Helper for moving the indicators into proper locations
        private Vector2 AdjustedLocation(int playerNumber, Vector2 oldLocation)
        {
            // Example with steps of 626 and 410: slot 0 stays at the corner and slot 1 moves right
            // 626. Slot 2 moves right then back left, netting (0, 410), and slot 3 ends at (626,
            // 410), forming a two-by-two grid.
            Vector2 location = oldLocation;
            if (playerNumber > 0)
            {
                location.X = location.X + horizontalShift;
            }
            if (playerNumber > 1)
            {
                location.X = location.X - horizontalShift;
                location.Y = location.Y + verticalShift;
            }
            if (playerNumber > 2)
            {
                location.X = location.X + horizontalShift;
            }
            return location;
        }
    }
}
