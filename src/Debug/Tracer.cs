namespace Bravelio.Debug
{
    /// <summary>
    /// Writes the game's diagnostic lines to the engine's log.
    /// </summary>
    public static class Tracer
    {
        #region public methods

        public static void Trace(string inMessage)
        {
            UnityEngine.Debug.Log(inMessage);
        }

        /// <summary>Traces the values in one line, separated by spaces.</summary>
        public static void Trace(object[] inValues)
        {
            // string.Join turns each value into its ToString, and a null value into an empty
            // string.
            Trace(string.Join(" ", inValues));
        }

        #endregion
    }
}
