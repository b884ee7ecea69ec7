/*
 * Flies a resource sprite from the screen point of a world position toward that resource's sprite
 * in the top panel over one second. Once it arrives it destroys its object and returns true.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class CollectedResourceAnimatedIcon : AnimatedIcon2D
	{
		private const float AnimationTime = 1.0f;

		#region Public interface

		public CollectedResourceAnimatedIcon(ResourceType resource, Vector3 startPos)
			: base(ClientRealm.RealmUISettings.GridCellIconPrefab)
		{
			// Subtracting half the screen size makes the point relative to the screen centre.
			m_startPos = Camera.main.WorldToScreenPoint(startPos) - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);

			var topPanel = GameObject.Find("TopPanel");

			var iconTransform = topPanel.transform.FindChild("Sprite (" + resource + ")").transform;
			Vector3 localScale = iconTransform.transform.localScale;
			// The panel sprite is briefly reparented to the UI camera so its local position can be
			// read in that camera's space. It is then returned to the panel with its scale
			// restored.
			iconTransform.parent = UICamera.currentCamera.transform;
			m_targetPos = iconTransform.transform.localPosition;

			iconTransform.parent = topPanel.transform;
			iconTransform.transform.localScale = localScale;

			m_startTime = Time.time;

			m_gameObject.GetComponent<UISprite>().spriteName = resource.ToString();
		}

		public override bool Update()
		{
			// Eased curve sin(π/2·t)³: halfway through it is about 0.35, and it reaches 1 when the
			// full second has passed.
			var progress = Mathf.Pow(Mathf.Sin(0.5f * (Mathf.PI *
				Mathf.Clamp01((Time.time - m_startTime) / AnimationTime))), 3.0f);
			var newPos = Vector2.Lerp(m_startPos, m_targetPos, progress);

			// Both endpoints are in centred screen units, so the result is divided by UIScale to
			// get panel coordinates.
			m_gameObject.transform.localPosition =
				new Vector3(newPos.x, newPos.y, -1.0f) / NGUIHelpers.UIScale;

			var hasFinished = progress >= 1.0f;
			if (hasFinished)
			{
				GameObject.Destroy(m_gameObject);
			}
			return hasFinished;
		}

		#endregion

		#region Private data

		private readonly float m_startTime;
		private readonly Vector2 m_startPos;
		private readonly Vector2 m_targetPos;

		#endregion
	}
}
