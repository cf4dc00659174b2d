namespace GameLibrary.Lightning
{
    /// <summary>
    /// One shaping pass of a bolt's topology. The passes in LightningDescriptor.Topology are
    /// applied in order to a straight line from source to destination.
    /// </summary>
    public enum LightningOption
    {
        /// <summary>One midpoint-displacement pass: every segment is split at a displaced midpoint.</summary>
        Jitter,

        /// <summary>A Jitter pass that also grows side branches from some of the new midpoints.</summary>
        JitterAndFork,

        /// <summary>
        /// "Alternating current": a full five-level midpoint displacement without branches, which
        /// gives a dense, crackling arc in a single option.
        /// </summary>
        AcCur
    }
}
