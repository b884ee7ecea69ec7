/*
 * Declares trigger, playback direction, enable and disable option enums; Direction and
 * DisableCondition both put their reverse member at -1, a middle member at 0 and forward at 1.
 */
using UnityEngine;

namespace AnimationOrTween
{
	public enum Trigger
	{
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

	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
}
