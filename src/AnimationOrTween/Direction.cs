namespace AnimationOrTween
{
	/// <summary>
	/// Animation direction in its simplest form -- forward or reverse.
	/// </summary>

    public enum Direction
    {
        /// <summary>
        /// Reverse and Forward are -1 and 1, usable as a sign.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
