using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph
{
    /// <summary>
    /// Game object extra functional class used to represent a message on the screen that can be drawn
    /// </summary>
    class TextLabel
    {
        /// <summary>
        /// position of the text to be drawn
        /// </summary>
        Vector2 position;
        /// <summary>
        /// string of text to be drawn
        /// </summary>
        string labelText;
        /// <summary>
        /// colour of text to be drawn
        /// </summary>
        Color labelColour;

        /// <summary>
        /// Gets the position of the text
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
        }

        /// <summary>
        /// Gets the string value of the text to be drawn
        /// </summary>
        public string LabelText
        {
            get { return labelText; }
        }

        /// <summary>
        /// Constructor for the text label passing in the position, string text and colour
        /// </summary>
        /// <param name="position">position of the text to be drawn</param>
        /// <param name="text">text to be drawn</param>
        /// <param name="colour">colour for the text to be drawn</param>
        public TextLabel(Vector2 position, string text, Color colour)
        {
            this.position = position;
            labelText = text;
            labelColour = colour;
        }

        /// <summary>
        /// Draw the object to the screen passing the sprite batch and font to be used for drawing with
        /// </summary>
        /// <param name="spriteBatch">sprite batch used for drawing the object</param>
        /// <param name="font">font used for drawing the text label</param>
        public void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            // The colour is fixed when the label is constructed; no member changes it.
            spriteBatch.DrawString(font, labelText, position, labelColour);
        }
    }
}
