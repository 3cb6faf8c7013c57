namespace AnimationOrTween
{
	/// <summary>
	/// How the tween should be activated when attached to the clickable game objects.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// OnClick is 0 and is the default. The implicit values run up to OnSelectFalse at 13.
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
		OnSelectFalse
	}
}
