// Stand-in for NGUI's UIButton (NGUI 3.x UI library: a clickable widget): not its code. It holds
// its enabled and pressed state; presses and drags reach it as messages (OnPress, OnDragOver,
// OnDragOut), and colours go to the widget on the same object.
using UnityEngine;

public class UIButton : UIButtonColor
{
	private bool m_isEnabled = true;

	/// <summary>Whether colour changes also go to the widgets below the button.</summary>
	public bool recursiveChildColorTweening;

	public bool isEnabled { get { return m_isEnabled; } set { m_isEnabled = value; } }
	/// <summary>True between a press and its release (the game's addition to NGUI).</summary>
	public bool IsPressed { get; private set; }

	/// <summary>
	/// Puts the colour of the pressed state (or else of the enabled or disabled state) on the
	/// widget at once (the game's addition to NGUI; nothing fades here, so immediate changes nothing).
	/// </summary>
	public void UpdateColorAndOverBright(bool isPressed, bool immediate)
	{
		Color target = isPressed ? pressed : (m_isEnabled ? defaultColor : disabledColor);
		foreach (UIWidget widget in recursiveChildColorTweening ? GetComponentsInChildren<UIWidget>(true) : GetComponents<UIWidget>())
		{
			widget.color = target;
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		IsPressed = isPressed;
	}

	protected virtual void OnDragOver()
	{
	}

	protected virtual void OnDragOut()
	{
	}
}
