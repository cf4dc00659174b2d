using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// As IDrawable and IUpdateable, it takes part in the game's draw and update passes.
    /// </summary>
    public interface IMessageDisplay : IDrawable, IUpdateable
    {
        /// <summary>
        /// Logs a new message to be displayed.
        /// </summary>
        void ShowMessage(String message, params Object[] parameters);
    }
}
