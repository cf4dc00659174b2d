using System;
using static AlphaMorph.MenuSystem.TutorialSystem;

namespace AlphaMorph.Event
{
    /// <summary>
    /// Event args that might be used for key tutorial triggers
    /// </summary>
    public class TutorialEventArgs
        : EventArgs
    {
        /// <summary>
        /// The tutorial message that should be activated
        /// </summary>
        public TutorialMessage Message { get; private set; }

        /// <summary>
        /// Any special string containing extra information that's 
        /// being passed around
        /// </summary>
        public string Extra { get; private set; }

        /// <summary>
        /// Just in case, instead of just using Extra
        /// </summary>
        public string Extra1 { get; private set; }

        /// <summary>
        /// How many times this type of tutorial has been
        /// created vs being triggered
        /// </summary>
        public int Total { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theMessage">The tutorial message to send</param>
        public TutorialEventArgs(TutorialMessage theMessage)
        {
            this.Message = theMessage;

            // Total starts at 0 on a new instance and each constructor in the chain adds one. A
            // one-argument build ends at 1, a two-argument build at 2 and a three-argument build
            // at 3.
            this.Total += 1;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theMessage">The tutorial message to send</param>
        /// <param name="extra">Any additional information to pass the screen</param>
        public TutorialEventArgs(TutorialMessage theMessage, string extra)
            : this(theMessage)
        {
            this.Extra = extra;

            this.Total += 1;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theMessage">The tutorial message to send</param>
        /// <param name="extra">Any additional information to pass the screen</param>
        /// <param name="extra1">Any additional information to pass the screen</param>
        public TutorialEventArgs(TutorialMessage theMessage, string extra, string extra1)
            : this(theMessage, extra)
        {
            this.Extra1 = extra1;

            this.Total += 1;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theMessage">The tutorial message to send</param>
        /// <param name="extras">Up to two pieces of additional information, as Extra and Extra1</param>
        public TutorialEventArgs(TutorialMessage theMessage, params object[] extras)
            : this(theMessage)
        {
            if (extras.Length > 0)
                this.Extra = extras[0].ToString();
            if (extras.Length > 1)
                this.Extra1 = extras[1].ToString();

            this.Total += extras.Length;
        }
    }
}
