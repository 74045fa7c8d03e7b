namespace AnimationOrTween
{
	/// <summary>
	/// Condition that must be met in order for the game object to get disabled after the animation finishes playing.
	/// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// Values match Direction: -1 reverse, 1 forward, 0 never.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}
