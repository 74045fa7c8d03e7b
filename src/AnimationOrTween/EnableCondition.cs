namespace AnimationOrTween
{
	/// <summary>
	/// Condition that must be met in order to proceed with the animation playback routine.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		/// <summary>
		/// Zero means do nothing; other values change how playback starts.
		/// </summary>
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
