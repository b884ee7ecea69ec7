/*
 * Blends the battle camera between the main view at zoom 0 and a close, pannable view at zoom 1.
 * UpdateZoom picks the close view's centre, from the terrain under the mouse or from ZoomIn, and
 * smooths it into the pan offset. Drag feeds drag deltas. Update acts only in the Main state: it
 * eases the zoom, limits panning to the area around living units, builds the close pose and mixes
 * it with the main camera, and fades flags by height.
 */
using UnityEngine;

using System.Collections.Generic;

namespace KingdomsClient
{
	public class BattleCameraZoomPan
	{
		private readonly BattleCameraManager m_cameraManager;
		private readonly BattleCameraMain m_cameraMain;
		private readonly GameObject m_cameraObject;
		private readonly Quaternion m_keepRotation;
		private readonly float m_zoomDistance;

		private Vector2 m_dragDelta = Vector2.zero;
		/// <summary>
		/// Set by Drag and cleared in Update, so panning happens only in frames where Drag was
		/// called.
		/// </summary>
		private bool m_dragEnable = false;

		private float m_zoom = 0.0f;
		private float m_alpha = 1.0f;

		
		private Bounds m_actualBounds;
		private Vector3 m_finalPosZoomIn;
		private Vector3 m_offsetPan = Vector3.zero;
		private Vector3 m_dragVelocity = Vector3.zero;
		/// <summary>
		/// m_posZoom is the smoothed pan centre and m_posZoom2 its target.
		/// </summary>
		private Vector3 m_posZoom;
		private Vector3 m_posZoom2;
		
		private Vector3 m_mouseLast;

		private Bounds m_cameraPanLimits;

		private readonly float m_groundHeight;
		private float m_targetHeight;
		private float m_height;

		private float m_speed;

		/// <summary>
		/// Set false by ZoomIn, so pan limits are ignored until ResetSpeed runs once the zoom is
		/// back near zero.
		/// </summary>
		private bool m_collideLimits;

		private Plane m_extraHeight;

		private float m_dragTime;
		private Vector2 m_position;

		/// <summary>
		/// Zooming out re-arms this, so the next zoom-in picks a fresh target at once.
		/// </summary>
		private bool m_canChangeTargetZoom = true;
		
		public BattleCameraZoomPan(BattleCameraManager cameraManager)
		{
			m_cameraManager = cameraManager;
			m_cameraMain = m_cameraManager.CameraMain;
			m_zoom = 0;
			m_zoomDistance = ClientBattle.CameraSettings.ZoomCameraDistance + 1.0f;
			m_offsetPan = Vector3.zero;
			ResetSpeed();

			Transform cameraTransform = m_cameraManager.Camera.transform;			
			m_keepRotation = cameraTransform.rotation;

			m_cameraObject = GameObject.Find("CinematicCameras/Zoom");
			
			// m_actualBounds starts as an empty box at the origin, so it also contains the origin.
			UnitsBounds(m_cameraManager.BattlefieldView.LeftArmy.Units, ref m_actualBounds );
			UnitsBounds(m_cameraManager.BattlefieldView.RightArmy.Units, ref m_actualBounds );

			m_actualBounds.Encapsulate(new Vector3(m_actualBounds.min.x, m_actualBounds.min.y, ClientBattle.CameraSettings.MainCameraWidthNeg * -0.25f));
			m_actualBounds.Encapsulate(new Vector3(m_actualBounds.max.x, m_actualBounds.max.y, ClientBattle.CameraSettings.MainCameraWidthPos * +0.25f));

			RaycastHit hit;
			if (Physics.Raycast(new Ray(new Vector3(0, 10, 0), new Vector3(0, -1, 0)), out hit, 1000, 1 << RealmRendering.TerrainLayer))
			{
				m_height = m_targetHeight = m_groundHeight = hit.point.y;
			}

			Vector3 normal = new Vector3(ClientBattle.CameraSettings.MainCameraWidthNeg * -1.5f, 0, 0);
			m_extraHeight.SetNormalAndPosition(normal.normalized, normal);
		}

		public float Zoom
		{
			get
			{
				return m_zoom;
			}
		}
		
		public void ResetSpeed()
		{
			m_speed = 10.0f;
			m_collideLimits = true;
		}
		
		public void ZoomIn(Vector3 position, float speed=4.0f)
		{
			m_speed = speed;
			m_collideLimits = false;
			RaycastHit hit;
			
			// The hit point is flattened to y = 0, and since clamping was just switched off,
			// CollideLimits returns it unchanged.
			if (Physics.Raycast(new Ray(position + new Vector3(0, 100, 0), new Vector3(0, -1, 0)), out hit, 1000, 1 << RealmRendering.TerrainLayer))
			{
				m_posZoom2 = hit.point;
				m_posZoom2.y = 0.0f;
				m_posZoom2 = CollideLimits(m_posZoom2);
				m_posZoom = m_offsetPan;
				
				m_finalPosZoomIn = m_posZoom2;
			}
		}
		
		public void UpdateZoom(float deltaTime)
		{
			if (m_cameraManager.CanChangeZoomTarget)
			{
				if (m_cameraManager.ZoomDelta > 0.001f && m_zoom < 0.99f)
				{
					// A new target is taken only after the eased zoom has caught up with the
					// request (within 0.01), or on the first scroll after zooming out, and only
					// while flags are not fully faded.
					if (Mathf.Abs(m_zoom - m_cameraManager.Zoom) < 0.01f || m_canChangeTargetZoom)
					{
						if (m_alpha > 0.0f)
						{
							Vector3 mousePosition = new Vector3((float)Input.mousePosition.x / (float)Screen.width, (float)Input.mousePosition.y / (float)Screen.height, 0);
						
							// Positions are fractions of the screen, so the mouse must move more
							// than 3.5% of it.
							if ( (m_mouseLast - mousePosition).magnitude > 0.035f || m_canChangeTargetZoom) 
							{
								m_canChangeTargetZoom = false;
								m_mouseLast = mousePosition;

								Ray ray = NGUIHelpers.ScreenPointToRay(Input.mousePosition);

								RaycastHit hit;
								if (Physics.Raycast(ray, out hit, 1000, 1 << RealmRendering.TerrainLayer))
								{
									m_posZoom2 = hit.point;
									m_posZoom2.y = 0;
									m_posZoom2 = CollideLimits(m_posZoom2);
									m_posZoom = m_offsetPan;
								}
							}
						}
					}
				}
			}

			if (m_cameraManager.ZoomDelta < 0)
			{
				m_canChangeTargetZoom = true;
			}

			if (!m_collideLimits)
			{
				RaycastHit hit;
				if (Physics.Raycast(new Ray(UnityEngine.Camera.main.transform.position, UnityEngine.Camera.main.transform.forward), out hit, 1000, 1 << RealmRendering.TerrainLayer))
				{
					// While limits are off, if the camera looks more than 10 units from the ZoomIn
					// point, the target shifts by that gap times deltaTime.
					if ( (m_finalPosZoomIn - hit.point).magnitude > 10.0f)
					{
						m_posZoom2 += (m_finalPosZoomIn - hit.point) * deltaTime;
					}
				}
			}

			// The Min caps the step at the full gap on long frames, and m_offsetPan.y is left
			// alone.
			m_posZoom += (m_posZoom2 - m_posZoom) * Mathf.Min(deltaTime * 8.0f, 1.0f);
			m_offsetPan.x = m_posZoom.x;
			m_offsetPan.z = m_posZoom.z;
		}
		
		public void Update(float deltaTime)
		{
			if (m_cameraManager.State == BattleCameraManager.StateType.Main)
			{
				// For example, a rate of 10 and a 0.02 s frame close 20% of the gap.
				m_zoom += (m_cameraManager.Zoom - m_zoom) * Mathf.Min(deltaTime * m_speed, 1.0f);
				
				if (m_cameraManager.Zoom < 0.01f && m_zoom < 0.01f)
				{
					ResetSpeed();
				}
				
				
				// Bounds are built in battlefield space, and only their two corners are converted
				// with GlobalPosition.
				Bounds actualBounds = new Bounds(Vector3.zero, Vector3.zero);
				UnitsBounds(m_cameraManager.BattlefieldView.LeftArmy.Units, ref actualBounds );
				UnitsBounds(m_cameraManager.BattlefieldView.RightArmy.Units, ref actualBounds );
				
				Vector3 min = m_cameraManager.BattlefieldView.GlobalPosition(actualBounds.min);
				Vector3 max = m_cameraManager.BattlefieldView.GlobalPosition(actualBounds.max);
				
				actualBounds = new Bounds(Vector3.zero, Vector3.zero);
				actualBounds.Encapsulate(min);
				actualBounds.Encapsulate(max);
				float speed = Mathf.Min(1.0f, ClientBattle.CameraSettings.MainCameraSpeed * deltaTime * 15.0f);
				
				// The z extent follows at only 1% of the x and y rate.
				m_actualBounds.max += new Vector3((actualBounds.max.x - m_actualBounds.max.x) * speed, (actualBounds.max.y - m_actualBounds.max.y) * speed, (actualBounds.max.z - m_actualBounds.max.z) * speed * 0.01f);
				m_actualBounds.min += new Vector3((actualBounds.min.x - m_actualBounds.min.x) * speed, (actualBounds.min.y - m_actualBounds.min.y) * speed, (actualBounds.min.z - m_actualBounds.min.z) * speed * 0.01f);
				
				actualBounds = m_actualBounds;
				actualBounds.min -= new Vector3(ClientBattle.CameraSettings.ZoomPanExtraBorder, 0, ClientBattle.CameraSettings.ZoomPanExtraBorder);
				actualBounds.max += new Vector3(ClientBattle.CameraSettings.ZoomPanExtraBorder, 0, ClientBattle.CameraSettings.ZoomPanExtraBorder);
				
				m_cameraPanLimits = actualBounds;
				
				if (m_dragEnable)
				{ 
					Vector3 d = new Vector3(m_dragDelta.x, 0, m_dragDelta.y);
					d = m_cameraMain.TransformRight * d.x + m_cameraMain.TransformUp * d.z;
					// Pan speed falls from ZoomPanCameraSpeed at zoom 0 to half at zoom 1. With 2
					// and zoom 0.5: 0.5 + 1 = 1.5.
					m_dragVelocity = d * (m_zoom * ClientBattle.CameraSettings.ZoomPanCameraSpeed * 0.5f + (1.0f - m_zoom) * ClientBattle.CameraSettings.ZoomPanCameraSpeed);
					m_offsetPan -= m_dragVelocity * Mathf.Min(1.0f, deltaTime * 35.0f);
				}
				else if (m_dragVelocity != Vector3.zero)
				{
					// Once dragging stops, momentum loses ZoomCameraPanDamp × deltaTime of itself
					// each frame and is cut to zero below 0.01.
					Vector3 delta = m_dragVelocity * Mathf.Min(ClientBattle.CameraSettings.ZoomCameraPanDamp * deltaTime , 1.0f);
					m_dragVelocity -= delta;
					if (m_dragVelocity.magnitude < 0.01f)
					{
						m_dragVelocity = Vector3.zero;
					}
					else
					{
						m_offsetPan -= m_dragVelocity * Mathf.Min(1.0f, deltaTime * 35.0f);
					}
				}
				
				m_dragEnable = false;
				
				m_offsetPan = CollideLimits(m_offsetPan);
				
				// While the pan moves, the zoom target follows it, so UpdateZoom's smoothing does
				// not pull the view back.
				if (m_dragEnable || m_dragVelocity.magnitude >= 0.01f)
				{
					m_posZoom2 = m_offsetPan;
					m_posZoom = m_offsetPan;
				}
				
				Transform cameraTransform = m_cameraManager.Camera.transform;
				
				cameraTransform.localPosition = Vector3.zero;
				cameraTransform.rotation = m_keepRotation;
				cameraTransform.Rotate(-ClientBattle.CameraSettings.ZoomCameraAngle, 0, 0);
				cameraTransform.RotateAround(Vector3.zero, Vector3.up, ClientBattle.CameraSettings.ZoomCameraTurn);
				cameraTransform.Translate(new Vector3(0, 0, -m_zoomDistance), Space.Self);
				cameraTransform.position += new Vector3(0, ClientBattle.CameraSettings.ZoomPanExtraHeight, ClientBattle.CameraSettings.ZoomCameraOffsetZ);
				
				// Rotation, FOV and post-processing use this eased value, while position below
				// mixes with m_zoom directly.
				float alphaBlend = Easing.Function(Easing.Equation.QuintIn, m_zoom, 0.0f, 1.0f, 1.0f);

				m_cameraManager.Camera.fieldOfView = ClientBattle.CameraSettings.ZoomCameraFOV * alphaBlend + m_cameraMain.FOV * (1.0f - alphaBlend);
				cameraTransform.rotation = Quaternion.Slerp(m_cameraMain.Rotation, cameraTransform.rotation, alphaBlend);

				cameraTransform.position += m_offsetPan;
				
				float k = ClientBattle.CameraSettings.MainCameraWidthNeg;

				float dist = m_extraHeight.GetDistanceToPoint(cameraTransform.position + Vector3.zero);
				float extraMirror = 0.0f;
				// Close to the plane on its normal side the camera rises by up to 4. With k 20 and
				// distance 5, the rise is 4 × 0.25 = 1.
				if (dist > 0 && dist < k)
				{
					extraMirror = 4.0f * (dist / k);
				}

				Ray ray = new Ray(cameraTransform.position + new Vector3(0, 10, 0), new Vector3(0, -1, 0));

				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, 1000, 1 << RealmRendering.TerrainLayer))
				{
					// Scaled by m_zoom, so the extra height vanishes at zoom 0, and a missed ray
					// falls back to the constructor's ground height.
					m_targetHeight = (hit.point.y + extraMirror) * m_zoom;
				}
				else
				{
					m_targetHeight = (m_groundHeight + extraMirror) * m_zoom;
				}

				m_height += (m_targetHeight - m_height) * Mathf.Min(1.0f, deltaTime * 6.0f);

				cameraTransform.position += new Vector3(0, m_height, 0);
				
				cameraTransform.position = cameraTransform.position * m_zoom + m_cameraMain.Position * (1.0f - m_zoom);
				
				m_cameraManager.SetupPostProcessingBlend(m_cameraObject, alphaBlend);

				Shader.SetGlobalFloat("_FresnelPower", ClientBattle.BattleSettings.FresnelEffectMin * m_zoom + ClientBattle.BattleSettings.FresnelEffectMax * (1.0f - m_zoom));

				float alpha;
				// Below this height flags fade at 3 per second and banners hide once fully faded.
				// Above it, banners show at once and flags fade back in.
				if (cameraTransform.position.y < ClientBattle.CameraSettings.ZoomPanFlagsDisappear)
				{
					m_alpha -= deltaTime * 3.0f;
					if (m_alpha < 0) { m_alpha = 0; m_cameraManager.ClientBattle.ShowBanners = false; }
					
					alpha = Easing.Function(Easing.Equation.QuadraticOut, m_alpha, 0.0f, 1.0f, 1.0f);
				}
				else
				{
					m_cameraManager.ClientBattle.ShowBanners = true;
					
					m_alpha += deltaTime * 3.0f;
					if (m_alpha > 1) { m_alpha = 1; }
					
					alpha = Easing.Function(Easing.Equation.QuadraticIn, m_alpha, 0.0f, 1.0f, 1.0f);
				}

				m_cameraManager.AlphaFlag = alpha;
				Shader.SetGlobalFloat("_FlagAlpha", alpha);
			}
		}
		
		public void Drag(Vector2 delta)
		{
			// After more than 0.25 s without an accepted delta, deltas are zeroed until the touch
			// leaves a radius around the last recorded point. That call restarts the timer, so the
			// next calls apply.
			if ((Time.time - m_dragTime) > 0.25f)
			{
				// For example, 0.1 on a 1080-pixel-high screen gives 0.1 × 1080 × 0.5 = 54 pixels.
				float radius = Client.ClientSettings.MinMoveToDragBattle * Screen.height * 0.5f;
				if ((m_position - UICamera.lastTouchPosition).magnitude > radius)
				{
					m_dragTime = Time.time;
				}
				
				m_dragDelta = Vector2.zero;
				
			}
			else
			{
				m_dragDelta = delta;
				m_dragTime = Time.time;
				m_position = UICamera.lastTouchPosition;
			}
			
			// Set even for a zeroed delta, which makes Update zero the velocity and stop momentum.
			m_dragEnable = true;
		}
		


		private Vector3 CollideLimits(Vector3 position)
		{
			// Only x and z are clamped, to the limits Update last computed.
			if (m_collideLimits)
			{
				if (position.x < m_cameraPanLimits.min.x)
				{
					position.x = m_cameraPanLimits.min.x;
				}
				
				if (position.x > m_cameraPanLimits.max.x)
				{
					position.x = m_cameraPanLimits.max.x;
				}
				
				if (position.z < m_cameraPanLimits.min.z)
				{
					position.z = m_cameraPanLimits.min.z;
				}
				
				if (position.z > m_cameraPanLimits.max.z)
				{
					position.z = m_cameraPanLimits.max.z;
				}
			}

			return position;
		}

		private static void UnitsBounds(IEnumerable<UnitView> units, ref Bounds bounds)
		{
			foreach (UnitView unit in units)
			{
				// skip dead or reserve units
				if (unit.Model.IsDead || unit.Model.CurrentState.IsReserve)	{ continue; }
				
				// With no living, non-reserve units, the bounds come back as passed in.
				bounds.Encapsulate(VectorHelpers.ToVector3(unit.Model.AliveCentrePosition));
			}
		}

	}
}
