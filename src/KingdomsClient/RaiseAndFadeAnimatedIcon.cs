/*
 * Icon that stays hidden for an optional delay, then raises its world anchor 20 units over 2 s.
 * Each frame the anchor is projected to the screen and the icon fades out. When the animation
 * ends, the icon destroys itself and Update returns true. The subclasses only choose the prefab
 * and fill in its sprite or label.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class RaiseAndFadeAnimatedIcon : AnimatedIcon2D
	{
		private const float AnimationTime = 2.0f;

		#region Infrastructure

		protected RaiseAndFadeAnimatedIcon(GameObject prefab, Vector3 startPos, float delay)
			: base(prefab)
		{
			m_startPos = startPos;
			m_targetPos = startPos + Vector3.up * 20.0f;
			m_startTime = Time.time + delay;
		}

		public override bool Update()
		{
			// Kept inactive until the delay has passed, so a delayed icon shows nothing in the
			// meantime.
			m_gameObject.SetActive(Time.time >= m_startTime);
			if (Time.time < m_startTime)
			{
				return false;
			}

			// Ease-out sine: one second into the two, progress is sin(π/4) ≈ 0.71.
			var progress = Mathf.Sin(0.5f * (Mathf.PI *
				Mathf.Clamp01((Time.time - m_startTime) / AnimationTime)));
			var worldPos = Vector3.Lerp(m_startPos, m_targetPos, progress);
			var newPos = Camera.main.WorldToScreenPoint(worldPos);
			// The division by the realm render size happens before the centring offset is
			// subtracted, so the offset itself is not scaled.
			newPos.x /= Client.PlatformQualitySettings.RealmRenderSize.x;
			newPos.y /= Client.PlatformQualitySettings.RealmRenderSize.y;
			newPos -= new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);

			m_gameObject.transform.localPosition =
				new Vector3(newPos.x, newPos.y, -1.0f) / NGUIHelpers.UIScale;

			// Alpha 1 − progress³ stays mostly opaque early: at progress 0.71 it is about 0.65,
			// and it reaches 0 when progress reaches 1.
			var alpha = 1.0f - Mathf.Pow(progress, 3.0f);
			m_gameObject.GetComponent<UIWidget>().alpha = alpha;
			// NOTE: workaround until NGUI gives us a UIPanel alpha tweaker
			foreach (Transform child in m_gameObject.transform)
			{
				// Only direct children are visited, so widgets nested deeper keep their own alpha.
				var widget = child.GetComponent<UIWidget>();
				if (widget != null)
				{
					widget.alpha = alpha;
				}
			}

			var hasFinished = progress >= 1.0f;
			if (hasFinished)
			{
				UnityEngine.Object.Destroy(m_gameObject);
			}
			return hasFinished;
		}

		#endregion

		#region Private data

		private readonly float m_startTime;
		private readonly Vector3 m_startPos;
		private readonly Vector3 m_targetPos;

		#endregion
	}

	public class WorkerAdjustmentAnimatedIcon : RaiseAndFadeAnimatedIcon
	{
		public WorkerAdjustmentAnimatedIcon(int amount, bool skilled, Vector3 startPos, float delay)
			: base(ClientRealm.RealmUISettings.WorkerAddedPrefab, startPos, delay)
		{
			var iconSprite = TransformHelpers.FindIncludingInactive(m_gameObject.transform, "Icon").GetComponent<UISprite>();
			iconSprite.spriteName = skilled ? "RE_icon_worker_skilled" : "RE_icon_worker";

			var label = TransformHelpers.FindIncludingInactive(m_gameObject.transform, "Label").GetComponent<UILabel>();
			// Positive amounts get an explicit plus sign, e.g. 3 shows "+3". Negative amounts keep
			// the minus sign from ToString and are drawn red, and zero shows "0" in white.
			label.text = amount > 0 ? "+" + amount : amount.ToString();
			label.color = amount < 0 ? Color.red : Color.white;

		}
	}

	public class PickupResourceValueAnimatedIcon : RaiseAndFadeAnimatedIcon
	{
		/// <summary>
		/// Pickup value icons use no start delay.
		/// </summary>
		public PickupResourceValueAnimatedIcon(int value, Vector3 startPos)
			: base(ClientRealm.RealmUISettings.PickupResouceValuePrefab, startPos, 0.0f)
		{
			var label = TransformHelpers.FindIncludingInactive(m_gameObject.transform, "Value").GetComponent<UILabel>();
			label.text = value.ToString();
		}
	}
}
