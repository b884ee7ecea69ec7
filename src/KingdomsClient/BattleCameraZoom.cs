/*
 * Keeps the camera framing one unit while the unit lives. Initialize records the unit, its
 * starting distance and the current camera rotation, and Update eases the camera onto the unit and
 * orbits it at a fixed angle each frame. When the unit dies, control returns to the main camera
 * state.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class BattleCameraZoom
	{
		private readonly BattleCameraManager m_cameraManager;
		
		private UnitView m_zoomUnit = null;
		private Vector3 m_zoomCenter;
		private float m_zoomDistance;
		/// <summary>
		/// Captured once in Initialize, so each Update rebuilds the orientation from this rotation
		/// and not from the previous frame.
		/// </summary>
		private Quaternion m_keepRotation;
		/// <summary>
		/// x is the extra pitch being applied and y its target, and x eases toward y.
		/// </summary>
		private Vector2 m_angleExtra;
		
		
		public BattleCameraZoom(BattleCameraManager cameraManager)
		{
			m_cameraManager = cameraManager;
		}
		
		
		public void Initialize(UnitView unit)
		{
			m_zoomUnit = unit;
			if (m_zoomUnit != null)
			{
				m_cameraManager.SetupPostProcessing(GameObject.Find("CinematicCameras/Zoom"));
				
				float alive = (float)m_zoomUnit.Model.AliveFraction;
				m_zoomCenter = m_cameraManager.BattlefieldView.GetTerrainPosition(m_zoomUnit.CentrePosition, false);
				// Distance shrinks toward half of ZoomCameraDistance as the unit loses men. With
				// 10 and half alive, 10 × 0.5 + 5 × 0.5 = 7.5, plus 1 gives 8.5, and Update then
				// eases it toward 7.5, which has no added 1.
				m_zoomDistance = ClientBattle.CameraSettings.ZoomCameraDistance * alive + ClientBattle.CameraSettings.ZoomCameraDistance * 0.5f * (1.0f - alive);
				m_zoomDistance += 1.0f;
				Transform cameraTransform = m_cameraManager.Camera.transform;
				
				m_keepRotation = cameraTransform.rotation;
			}
		}
		
		
		public void Update(float deltaTime)
		{
			if (m_zoomUnit != null)
			{
				Vector3 zoomCenter = m_cameraManager.BattlefieldView.GetTerrainPosition(m_zoomUnit.CentrePosition, false);
				float alive = (float)m_zoomUnit.Model.AliveFraction;
				
				m_zoomCenter += (zoomCenter - m_zoomCenter) * Mathf.Min(1.0f, ClientBattle.CameraSettings.ZoomCameraSpeed * deltaTime * 50.0f);
				
				m_cameraManager.Camera.fieldOfView = ClientBattle.CameraSettings.ZoomCameraFOV;

				m_zoomDistance += ((ClientBattle.CameraSettings.ZoomCameraDistance * alive + ClientBattle.CameraSettings.ZoomCameraDistance * 0.5f * (1.0f - alive)) - m_zoomDistance) * Mathf.Min(1.0f, deltaTime * 2.0f);
				
				Transform cameraTransform = m_cameraManager.Camera.transform;
				
				// The pose is rebuilt each frame in this order: place at the unit, restore the
				// kept rotation, pitch, orbit the unit, then back off along the view.
				cameraTransform.localPosition = m_zoomCenter;
				cameraTransform.rotation = m_keepRotation;
				cameraTransform.Rotate(-ClientBattle.CameraSettings.ZoomCameraAngle + m_angleExtra.x, 0, 0);
				cameraTransform.RotateAround(m_zoomCenter, Vector3.up, ClientBattle.CameraSettings.ZoomCameraTurn);
				cameraTransform.Translate(new Vector3(0, 0, -m_zoomDistance), Space.Self);
				cameraTransform.position += new Vector3(0, 0, ClientBattle.CameraSettings.ZoomCameraOffsetZ);

				// tilt the camera up when it is inside another unit
				m_angleExtra.y = 0;
				foreach (UnitView unit in m_cameraManager.BattlefieldView.LeftArmy.Units)
				{
					if (m_zoomUnit == unit) { continue; }

					// The boxes' y components are compared with the camera's z.
					if (cameraTransform.position.x > unit.BoundingBoxGlobalMin.x && cameraTransform.position.x < unit.BoundingBoxGlobalMax.x &&
						cameraTransform.position.z > unit.BoundingBoxGlobalMin.y && cameraTransform.position.z < unit.BoundingBoxGlobalMax.y)
					{
						m_angleExtra.y = 10;
						break;
					}
				}

				// The tilt target is found after the camera is placed, so it takes effect from the
				// next frame.
				m_angleExtra.x += (m_angleExtra.y - m_angleExtra.x) * deltaTime * 0.25f;

				if (m_zoomUnit.Model.IsDead)
				{
					// if our zoom is dead then no more zoom
					m_zoomUnit = null;
					m_cameraManager.ClientBattle.EnableZoom(false);
					m_cameraManager.State = BattleCameraManager.StateType.Main;
				}
			}
		}
		
		
	}
}
