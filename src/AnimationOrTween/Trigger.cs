namespace AnimationOrTween
{
	/// <summary>
	/// Animation direction.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The values are signs, so a direction can multiply a playback step.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Condition that must be met in order for the animation to stop playing.
	/// </summary>
	
	public enum DisableCondition
	{
		/// <summary>
		/// The sign matches the Direction that causes the disable.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
	
	/// <summary>
	/// Special condition used when enabling the animation.
	/// </summary>
	
	public enum EnableCondition
	{
		/// <summary>
		/// EnableThenPlay activates the target before it plays. DoNothing leaves an inactive target
		/// inactive.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
	}

	/// <summary>
	/// Supported triggering conditions.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// The True and False forms fire on one edge of the event only. The plain forms fire on
		/// both edges.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
