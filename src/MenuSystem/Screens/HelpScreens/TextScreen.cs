/*
 * Draws one help page inside a given rectangle: a light-blue header centred at the top, then each
 * string down the left edge. When an icon array is given, each line gets its icon tinted from
 * systemColors, with the text to the icon's right and three font heights between lines. Without
 * icons, the lines are text only and one and a half heights apart. The static info and systems
 * arrays and the two header constants hold page text for callers to pass in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.Gameplay;
using AlphaMorph.Ships;

namespace AlphaMorph.MenuSystem.Screens.HelpScreens
{
    class TextScreen : HelpScreen
    {
        public const string HEADER = "Basic Information";
        public const string SYSTEM = "Ship Systems";

        /// <summary>
        /// Tint for icon i; when icons are supplied, strings can have at most four entries and
        /// icons at least as many as strings, or the indexing throws.
        /// </summary>
        Color[] systemColors = {
            Color.Red,
            Color.Green,
            Color.Blue,
            Color.Yellow
        };

        SpriteFont font;
        Texture2D[] icons;
        string[] strings;
        string header;

        public static string[] info =
        {
            "The Alpha can upgrade a system any time it has enough energy.",
            "Using ship systems consumes energy.",
            "Taking damage consumes energy.",
            "Defeated enemies release energy that can be collected.",
            "Too much damage will force a system to downgrade.",
            "Enough upgrades will open a portal to the next level.",
            "Too many downgrades will open a wormhole to the previous level.",
            "The Alpha moves in the direction its engines were last thrust in,\nregardless of orientation."
        };

        public static string[] systems =
        {
            "Laser Cannon:  Forward-firing energy blasts.\nUpgrading increases damage and rate of fire.",
            "Missile Pod:  Tracking projectiles.\nUpgrading increases damage, missiles fired, and homing ability.",
            "Repulsar Shield:  Stuns nearby enemies, collects energy,\n and reduces damage taken.\nUpgrading increases stun time, radius and damage reduction.",
            "Turbine Engine:  Handling and thrust.\nUpgrading increases speed, maneuverability, and thruster power."
        };

        public TextScreen(SpriteFont font, Texture2D[] icons, string[] strings, string header)
        {
            this.font = font;
            this.icons = icons;
            this.strings = strings;
            this.header = header;
        }


        public override void Draw(SpriteBatch spritebatch, Rectangle boundaries)
        {
            int center = boundaries.Center.X;

            Vector2 size = font.MeasureString(header);

            spritebatch.DrawString(font, header, new Vector2(center - size.X / 2, boundaries.Top),
                Color.LightBlue);

            for (int i = 0; i < strings.Length; i++)
            {
                if (icons != null)
                {
                    // The header's measured height drives all spacing: with Top 100 and a 20-pixel
                    // font, lines land at 140, 200 and 260, while the text-only branch gives 140,
                    // 170 and 200.
                    int spacing = (int)(boundaries.Top + size.Y * 2 + size.Y * i * 3);
                    spritebatch.Draw(icons[i], new Vector2(boundaries.Left, spacing), systemColors[i]);

                    // Text starts at the icon's unscaled width, matching the icon drawn at native
                    // size just before it.
                    spritebatch.DrawString(font, strings[i], new Vector2(boundaries.Left + icons[i].Width,
                        spacing), Color.LightBlue);
                }
                else
                {
                    int spacing = (int)(boundaries.Top + size.Y * 2 + size.Y * i * 1.5);

                    spritebatch.DrawString(font, strings[i], new Vector2(boundaries.Left,
                        spacing), Color.LightBlue);
                }
            }
        }
    }
}
