using Microsoft.Xna.Framework;
using AlphaMorph.Ships;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.Stage;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using AlphaMorph.Gameplay;

namespace AlphaMorph.Hud
{
    /// <summary>
    /// Player Hud used to draw specific Hud elements to for the player
    /// </summary>
    public class PlayerHud : HeadsUpDisplay
    {
        private const float ENERGY_DISK_OFFSET = 150;
        private const float SINGLE_PLAYER_ENERGY_DISK_SCALE = 0.5f;
        private const float MULTIPLE_PLAYER_ENERGY_DISK_SCALE = 0.25f;
        Vector2 energyDiskPosition;
        Vector2 energyDiskScale;
        Vector2 centerPosition;

        /// <summary>
        /// Player hud constructor passing in the viewport, playerName, playerIndex, hudCount, playerPosition
        /// and player for the hud construction
        /// </summary>
        /// <param name="viewport">viewport of the game</param>
        /// <param name="playerName">name of the player hud to create</param>
        /// <param name="playerIndex">index of the player associated with the hud</param>
        /// <param name="hudCount">amount of huds for the game</param>
        /// <param name="playerPosition">position of the player for the hud</param>
        /// <param name="player">player to be associated with the hud</param>
        public PlayerHud(Viewport viewport, string playerName, string playerIndex, int hudCount, int playerPosition, Player player)
            : base(viewport, playerName, playerIndex, hudCount, playerPosition, player)
        {
            // setup the energy disk position based on the size of the viewport and hud count of the game
            if (hudCount == 1)
            {
                // One player gets the disk at half scale. Two or four players get it at a quarter
                // scale.
                energyDiskScale = new Vector2(SINGLE_PLAYER_ENERGY_DISK_SCALE);
                // The disk sits 75 px in from the left of the title-safe area and 75 px up from
                // its bottom.
                energyDiskPosition = new Vector2(viewport.TitleSafeArea.Left + 75, viewport.TitleSafeArea.Bottom - 75);
                // For one player the centre is the middle of the whole viewport.
                centerPosition = new Vector2(viewport.Width/2, viewport.Height/2);
            }
            else 
            {
                // The multiplayer offsets below are 37.5 px, half of the single-player 75 px, to
                // match the halved scale.
                energyDiskScale = new Vector2(MULTIPLE_PLAYER_ENERGY_DISK_SCALE);
                
                // Any hudCount other than 1 or 2 falls through to the four-player layout.
                if (hudCount == 2)
                {
                    GetEnergyDiskPosition2Player(viewport, playerPosition);
                    GetCenterPosition2Player(viewport, playerPosition);
                }
                else
                {
                    GetEnergyDiskPosition4Player(viewport, playerPosition);
                    GetCenterPosition4Player(viewport, playerPosition);
                }
            }

            // The disk is built only after the position, centre and scale have been set by one of
            // the branches above.
            energyDisk = new EnergyDisk(energyDiskPosition, centerPosition, energyDiskScale);
            hud = this;
            
        }

        /// <summary>
        /// Gets the center position for the hud element passing in the viewport and the player position
        /// </summary>
        /// <param name="viewport">viewport of the hud</param>
        /// <param name="playerPosition">position of the player to find the hud center of</param>
        private void GetCenterPosition4Player(Viewport viewport, int playerPosition)
        {
            // Position 1 uses the safe-area centre as it is. Positions 2 and 4 subtract
            // viewport.X, and positions 3 and 4 subtract viewport.Y. Any value other than 1 to 3
            // takes the last branch.
            if (playerPosition == 1)
            {
                centerPosition = new Vector2(viewport.TitleSafeArea.Center.X, viewport.TitleSafeArea.Center.Y);
            }
            else if (playerPosition == 2)
            {
                // For example, a safe-area centre X of 960 in a viewport at X 640 gives 320.
                centerPosition = new Vector2(viewport.TitleSafeArea.Center.X - viewport.X, viewport.TitleSafeArea.Center.Y);
            }
            else if (playerPosition == 3)
            {
                centerPosition = new Vector2(viewport.TitleSafeArea.Center.X, viewport.TitleSafeArea.Center.Y - viewport.Y);
            }
            else
            {
                centerPosition = new Vector2(viewport.TitleSafeArea.Center.X - viewport.X, viewport.TitleSafeArea.Center.Y - viewport.Y);
            }
        }

        /// <summary>
        /// Gets the center position for the hud element passing in the viewport and the player position
        /// </summary>
        /// <param name="viewport">viewport of the hud</param>
        /// <param name="playerPosition">position of the player to find the hud center of</param>
        private void GetCenterPosition2Player(Viewport viewport, int playerPosition)
        {
            // Any playerPosition other than 1 is treated as the second player and shifted up by
            // viewport.Y.
            if (playerPosition == 1)
            {
                centerPosition = new Vector2(viewport.TitleSafeArea.Center.X, viewport.TitleSafeArea.Center.Y);
            }
            else 
            {
                centerPosition = new Vector2(viewport.TitleSafeArea.Center.X, viewport.TitleSafeArea.Center.Y - viewport.Y);                
            }
        }


        /// <summary>
        /// Gets the position of the Engery Disk when 4 players are playing the game
        /// based on the viewport and the player position
        /// </summary>
        /// <param name="viewport">Viewport of the player</param>
        /// <param name="playerPosition">position of the player for the hud in the game</param>
        private void GetEnergyDiskPosition4Player(Viewport viewport, int playerPosition)
        {
            if (playerPosition == 1)
            {
                // Positions 1 and 3 start from the safe-area left edge, while 2 and 4 use a fixed
                // 37.5 px from the left.
                energyDiskPosition = new Vector2(viewport.TitleSafeArea.Left + 37.5f, viewport.Height - 37.5f);
            }
            else if (playerPosition == 2)
            {
                energyDiskPosition = new Vector2(37.5f, viewport.Height - 37.5f);
            }
            else if (playerPosition == 3)
            {
                // The bottom row subtracts viewport.Y, matching how the centre positions are
                // shifted.
                energyDiskPosition = new Vector2(viewport.TitleSafeArea.Left + 37.5f, viewport.TitleSafeArea.Bottom - 37.5f - viewport.Y);
            }
            else
            {
                energyDiskPosition = new Vector2(37.5f, viewport.TitleSafeArea.Bottom - 37.5f - viewport.Y);
            }

        }

        /// <summary>
        /// Gets the position of the Engery Disk when 2 players are playing the game
        /// based on the viewport and the player position
        /// </summary>
        /// <param name="viewport">Viewport of the player</param>
        /// <param name="playerPosition">position of the player for the hud in the game</param>
        private void GetEnergyDiskPosition2Player(Viewport viewport, int playerPosition)
        {
            if (playerPosition == 1)
            {
                energyDiskPosition = new Vector2(viewport.TitleSafeArea.Left + 37.5f, viewport.Height - 37.5f);
            }
            else
            {
                energyDiskPosition = new Vector2(viewport.TitleSafeArea.Left + 37.5f, viewport.TitleSafeArea.Bottom - 37.5f - viewport.Y);
            }

        }

        

        /// <summary>
        /// Initialize the hud elements
        /// </summary>
        private void Initialize()
        {
        }

        /// <summary>
        /// Update the hud elements for the player
        /// </summary>
        /// <param name="gametime">Current gametime of the game</param>
        public override void Update(GameTime gametime)
        {
            // The disk is updated before the base HUD, and drawn before it as well, so base
            // elements are drawn on top of the disk.
            energyDisk.Update(gametime);
            
            base.Update(gametime);
        }

        /// <summary>
        /// Draw the hud elements for the player
        /// </summary>
        /// <param name="gametime">Current gametime of the game</param>
        public override void Draw(GameTime gametime)
        {
            energyDisk.Draw(gametime);
            base.Draw(gametime);
        }
    }
}
