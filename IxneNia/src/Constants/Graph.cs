namespace IxneNia.Constants
{
    /// <summary>
    /// Shared plot settings; change RefreshRate here rather than in each plot.
    /// </summary>
    public class Graph
    {
        /// <summary>
        /// How often the graph is redrawn
        /// </summary>
        public static readonly int RefreshRate = 100;
    }
}
