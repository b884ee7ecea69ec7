using UnityEngine;

/// <summary>
/// Keeps a button's ring, icon and label tinted like the button itself, and passes clicks on the
/// ring through to the button.
/// </summary>
public class SelectedCellOptionsButtonBehaviour : MonoBehaviour
{
	void Start()
	{
		// Find transforms
		m_ring = KingdomsClient.TransformHelpers.FindIncludingInactive( transform, "Ring" ).gameObject;
		m_icon = KingdomsClient.TransformHelpers.FindIncludingInactive( m_ring.transform, "Sprite" ).gameObject;
		m_label = KingdomsClient.TransformHelpers.FindIncludingInactive( transform, "Label" ).gameObject;

		// Attach delegates to ring button
		KingdomsClient.UIButtonClick buttonClick = m_ring.GetComponent<KingdomsClient.UIButtonClick>();
		buttonClick.OnClicked = OnComponentClicked;
		// Disabled ring clicks are forwarded too, so the panel's disabled-click handler still
		// runs.
		buttonClick.OnClickedDisabled = OnComponentClicked;

		UpdateColor();
	}

	/// <summary>
	/// Colour is copied every frame because tweened colours change over several frames.
	/// </summary>
	void Update()
	{
		UpdateColor();
	}

	void UpdateColor()
	{
		// Match the ring enabled state to the button
		m_ring.GetComponent<UIButton>().isEnabled = GetComponent<UIButton>().isEnabled;
		// While a TweenColor is running its current value is used; otherwise the widget's resting
		// colour is.
		Color currColour = ( null != GetComponent<TweenColor>() && GetComponent<TweenColor>().enabled ) ? GetComponent<TweenColor>().value : GetComponent<UIWidget>().color;

		m_ring.GetComponent<UISprite>().color = currColour;
		m_icon.GetComponent<UISprite>().color = currColour;
		m_label.GetComponent<UILabel>().color = currColour;

		GetComponent<UISprite>().color = currColour;
	}

	private void OnComponentClicked( GameObject button )
	{
		// Send the click to the component that created this so that it can handle the implicit button
		GetComponent<KingdomsClient.UIButtonClick>().OnClick();
	}

	// cached objects
	private GameObject m_ring;
	private GameObject m_icon;
	private GameObject m_label;
}
