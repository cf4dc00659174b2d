/*
 * An abstract, untitled list menu whose subclasses draw themselves with a given sprite batch
 * inside given bounds.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AlphaMorph.MenuSystem.Screens.HelpScreens
{
	abstract class HelpScreen : MenuScreen
	{
		//Draw with given spritebatch
		public abstract void Draw(SpriteBatch spritebatch, Rectangle boundaries);

		public HelpScreen()
			: base("", MenuType.LIST)
		{

		}
	}
}
