using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Animation direction.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// Values match the sign of play direction; Toggle is 0.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1
	}

	/// <summary>
	/// What to do on the 'Enable' event.
	/// </summary>
	public enum EnableCondition
	{
		/// <summary>
		/// What to do when re-enabled.
		/// </summary>
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState
	}

	/// <summary>
	/// What to do on the 'Disable' event.
	/// </summary>
	public enum DisableCondition
	{
		/// <summary>
		/// Values follow Direction's signs, so a direction can be matched to when to disable.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1
	}

	/// <summary>
	/// Determines how the object will play the specified tween.
	/// </summary>
	public enum Trigger
	{
		/// <summary>
		/// Input event that starts the tween.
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
};
