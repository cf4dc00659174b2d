/*
 * Draws a square radar image on the HUD. The constructor stores the screen position and scale,
 * then loads the cockpit background and ship textures and builds a 256-by-256 rectangle at that
 * position. Draw opens its own sprite batch and stretches whatever image was given through
 * RadarImage into that rectangle, and draws nothing when none has been given.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AlphaMorph.Hud
{
	/// <summary>
	/// Draw the friendlies and targets View
	/// </summary>
	public class Radar
	{
		public Texture2D RadarImage { set { radarImage = value; } }
		public Rectangle Position { get { return position; } set { position = value; } }
		/// <summary>
		/// The background texture is static, so every Radar shares it, and each new instance loads
		/// it again in LoadContent.
		/// </summary>
		public static Texture2D RadarBackground { get { return radarBackground; } }
		private const int RADAR_DIM = 256;
		private Texture2D radarImage;
		private static Texture2D radarBackground;
		private Texture2D ship;
		private Rectangle position;
		private Vector2 scale;
		private Vector2 origin;
		private Vector2 initialPos;

		public Radar(Vector2 incomingPosition, Vector2 scale)
		{
			initialPos = incomingPosition;
			this.scale = scale;
			Initialize();
			LoadContent();
		}

		private void Initialize()
		{
		}

		private void LoadContent()
		{
			radarBackground = Globals.alphaMorph.Content.Load<Texture2D>("Hud elements/Cockpit/radar_bkg");
			ship = Globals.alphaMorph.Content.Load<Texture2D>("Hud elements/Cockpit/ship");
			// The coordinates are truncated to int. For example, an initialPos of (100.7, 50.2)
			// gives a rectangle at (100, 50) that is 256 by 256.
			position = new Rectangle((int)initialPos.X, (int)initialPos.Y, RADAR_DIM, RADAR_DIM);
		}

		public void Update(GameTime gametime)
		{

		}

		public void Draw()
		{
			// Begin and End are paired inside Draw, so callers must not already have this sprite
			// batch open.
			Globals.alphaMorph.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

			float scale = 0.5f;
			// This is a half-size rectangle centred on the radar. For a 256 square at (0, 0), the
			// centre is 128, 128 - 256 * 0.5 / 2 = 64, and the result is (64, 64, 128, 128).
			Rectangle shipposition = new Rectangle((int)(position.Center.X - position.Width * scale / 2),
													(int)(position.Center.Y - position.Height * scale / 2),
													(int)(position.Width * scale),
													(int)(position.Height * scale));

			if (radarImage != null)
			{
				Globals.alphaMorph.SpriteBatch.Draw(radarImage, position, Color.White);
			}

			Globals.alphaMorph.SpriteBatch.End();
		}
	}
}
