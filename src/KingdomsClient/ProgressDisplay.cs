/*
 * GridCellIcon clones an NGUI icon prefab into a panel for one grid cell. It layers the frame, the
 * inner icon and the label by depth, then applies the sprite, label, scale, rotation and click
 * handling. Update moves it over the cell each frame, and Destroy releases it. GridCellProgressBar
 * clones the "StructureConstructionProgress" object, which is found once under UIRoot and shared.
 * The clone goes beside the template, and its value, colour, position and width are driven through
 * setters.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class GridCellIcon
	{
		//
		// Properties
		//

		public Vector2    Offset { get; set; }
		
		public GameObject GameObject { get; private set; }

		public ClientGridCell Cell { get; private set; }

		public IconType   Type { get; set; }

		public string     ID { get; private set; }

		/// <summary>
		/// The prefab's scale as cloned; the Scale setter multiplies against this base rather than
		/// the current scale.
		/// </summary>
		public readonly Vector3 OriginalScale;


		//
		// Constructor
		//

		public GridCellIcon(ClientRealmState clientRealmState, GameObject panel, GameObject prefab, ClientGridCell cell, Vector2 offset, string id, IconType iconType, Color colour, Vector3 scale, bool showFrame, float angle = 0, bool interactive = false)
		{
			m_realmState = clientRealmState;
			ID = id;
			Cell = cell;
			Type = iconType;

			// Create icon
			GameObject = UnityEngine.Object.Instantiate(prefab);
			if (GameObject != null)
			{
				GameObject.name = id;

				// Get depth
				int depth = (int) iconType * 3;

				// Icon background frame
				UISprite icon_background = GameObject.GetComponent<UISprite>();
				// Each icon type owns three consecutive depths: type*3 for this frame, +1 for the
				// inner icon and +2 for the label. Type value 5 gives 15, 16 and 17, so higher
				// types draw over lower ones.
				if (icon_background != null)
				{
					icon_background.color = colour;
					icon_background.pivot = UIWidget.Pivot.Center;
					icon_background.depth = depth; 
				}

				// Icon
				UISprite icon = TransformHelpers.FindIncludingInactive(GameObject.transform, "Icon").GetComponent<UISprite>();
				// For this type the prefab's own icon sprite is left in place.
				if (iconType != IconType.Libary)
				{
					icon.spriteName = IconTypeInfo.GetIconSpriteName(iconType);
				}
				icon.depth = depth + 1;

				Transform t_labelDepth = TransformHelpers.FindIncludingInactive(GameObject.transform, "Label");
				if (t_labelDepth != null)
				{
					t_labelDepth.GetComponent<UILabel>().depth = depth + 2; 
				}

				// Scale
				OriginalScale = GameObject.transform.localScale;
				// Component-wise product, e.g. prefab scale (2, 2, 1) times (1.5, 1.5, 1) gives
				// (3, 3, 1).
				Vector3 targetScale = OriginalScale;
				targetScale.Scale(scale);

				// Position
				GameObject.transform.parent = panel.transform;
				// Sets the product worked out above. The Scale setter applies
				// the product of OriginalScale and the given value.
				GameObject.transform.localScale = targetScale;
				// Rotates only the inner "Icon" child, so the frame and label stay upright.
				Angle = angle;
				Offset = offset;
		
				// Label
				if (t_labelDepth != null)
				{ 
					// Siege-level types show their index from SIEGE_LEVEL_START, so START+3 shows
					// "3". Every other type gets an empty string, which hides the Label object on
					// the next line.
					string label = (iconType >= IconType.SIEGE_LEVEL_START && iconType <= IconType.SIEGE_LEVEL_END) ? ((int)iconType - (int)IconType.SIEGE_LEVEL_START).ToString() : string.Empty;
					if (label == "4")
					{
						label += " ";
					}
					t_labelDepth.GetComponent<UILabel>().text = label;
					NGUIHelpers.SetActive(TransformHelpers.FindIncludingInactive(GameObject.transform, "Label").gameObject, !string.IsNullOrEmpty(label));
				}

				// Make active
				NGUIHelpers.SetActive(GameObject, true);

				// Setup circle
				ShowCircleFrame = showFrame;

				// The click handler is always attached, but it only fires when the icon was built
				// as interactive.
				UIButtonClick click_component = GameObject.GetComponent<UIButtonClick>();
				if (click_component != null)
				{
					click_component.enabled = interactive;
					click_component.OnClicked = OnClicked;
				}
			}
		}


		//
		// Methods
		//

		public void ShowEnabled(bool enabled)
		{
			// Tints every child sprite, the frame included, which overwrites the colour given to
			// the constructor.
			UISprite[] sprites = GameObject.GetComponentsInChildren<UISprite>();
			foreach(UISprite s in sprites)
			{
				s.color = (enabled) ? Color.white : Color.gray;
			}
		}

		public bool ShowCircleFrame
		{
			set
			{
				UISprite icon_background = GameObject.GetComponent<UISprite>();
				if (icon_background != null)
				{ 
					// Gold and the four resource types always use the round frame whatever the
					// value. Any other type gets the round frame when true and the diamond frame
					// when false.
					switch(Type)
					{
						case IconType.Gold:
							icon_background.spriteName = "RE_resource_frame";
							break;
						case IconType.Food:
						case IconType.Stone:
						case IconType.Silver:
						case IconType.Wood:
							icon_background.spriteName = "RE_resource_frame";
							break;
						default:
							icon_background.spriteName = value ? "RE_resource_frame" : "RE_resource_frame_diamond";
							break;
					}
				}
			}
		}

		public Color Colour
		{
			set
			{
				UISprite icon_background = GameObject.GetComponent<UISprite>();
				if (icon_background != null)
				{
					GameObject.GetComponent<UISprite>().color = value;
				}
			}
		}

		public Vector3 Scale
		{
			set
			{ 
				// Starts from OriginalScale on each set, so setting (2, 2, 1) twice still gives
				// twice the prefab size, not four times.
				Vector3 targetScale = OriginalScale;
				targetScale.x *= value.x;
				targetScale.y *= value.y;
				targetScale.z *= value.z;

				GameObject.transform.localScale = targetScale;
			}
		}

		public float Angle 
		{
			set
			{
				Transform i = TransformHelpers.FindIncludingInactive(GameObject.transform, "Icon");
				if (i != null)
				{
					i.localRotation = Quaternion.Euler(0f, 0f, value);
				}
			}
		}

		public void Destroy()
		{
			if (GameObject != null)
			{
				UnityEngine.Object.Destroy(GameObject);
				// Clearing the reference makes a second Destroy call do nothing.
				GameObject = null;
			}
		}

		private void OnClicked(GameObject icon)
		{
			// Only respond if in the middle of the tutorial and highlighting this icon
			if (!m_realmState.TutorialActive || m_realmState.UIManager.IsIconHighlighted(icon))
			{
				m_realmState.OnGridCellIconClicked(Cell, ID);
			}
		}

		public virtual void Update() 
		{
			// Same placement as in the constructor's prefab panel: the cell centre plus the offset
			// scaled down by NGUIHelpers.UIScale, with z held at 10.
			Vector3 pos = Cell.NGUIPosition(UIAnchor.Side.Center) + (new Vector3(Offset.x, Offset.y, 0f) / NGUIHelpers.UIScale);

			int height = 0;

			GameObject.transform.localPosition = new Vector3(pos.x, pos.y + height, 10f);
		}


		//
		// Members
		//

		protected readonly ClientRealmState m_realmState;
	}

	public class GridCellProgressBar
	{
		//
		// Statics
		//

		private static GameObject ms_progressDisplayPrefab;


		//
		// Properties
		//

		public bool Active
		{
			set
			{
				NGUITools.SetActive(m_progressDisplay.gameObject, value);
			}
		}

		public float Value
		{
			set
			{
				m_progressDisplay.value = value;
			}
		}

		public Color Colour
		{
			set
			{
				m_progressDisplayBar.color = value;
			}
		}

		public Vector3 Position
		{
			set
			{
				m_progressDisplay.transform.localPosition = value;
			}
		}

		public int PixelWidth
		{
			set
			{
				// Widget widths are written only on change. The foreground is 4 pixels narrower
				// than the background, so 100 gives 96.
				if (m_pixelWidth != value)
				{
					m_progressDisplay.backgroundWidget.width = value;
					m_progressDisplay.foregroundWidget.width = value - 4;

					m_pixelWidth = value;
				}
			}
		}


		//
		// Constructor
		//

		public GridCellProgressBar(string name = null)
		{
			// Setup prefab
			if (ms_progressDisplayPrefab == null)
			{
				// Looked up once and cached in a static shared by every bar; the template itself
				// is never moved or destroyed here.
				ms_progressDisplayPrefab = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "StructureConstructionProgress").gameObject;
			}

			// Clone prefab
			GameObject result = UnityEngine.Object.Instantiate(ms_progressDisplayPrefab);
			if (name != null)
			{
				result.name = name;
			}
			result.SetActive(true);
			// The clone is placed under the template's parent at the origin and copies its scale.
			// On small screens that scale is then multiplied by CellProgressBarScale.
			result.transform.parent = ms_progressDisplayPrefab.transform.parent;
			result.transform.localPosition = Vector3.zero;
			result.transform.localScale = ms_progressDisplayPrefab.transform.localScale;
			if (Client.IsSmallScreen)
			{
				result.transform.localScale *= Client.DisplaySettings.SmallScreenSettings.CellProgressBarScale;
			}

			// Get components
			m_progressDisplay = result.GetComponent<UISlider>();
			// The "Foreground" child's sprite is the one the Colour setter tints.
			m_progressDisplayBar = TransformHelpers.FindIncludingInactive(result.transform, "Foreground").GetComponent<UIFilledSprite>();

			NGUIHelpers.SetActive(m_progressDisplay.gameObject, true);
		}


		//
		// Methods
		//

		public void Destroy()
		{
			// Destroys only this bar's clone.
			UnityEngine.Object.Destroy(m_progressDisplay.gameObject);
		}


		//
		// Members
		//

		private readonly UISlider       m_progressDisplay;

		private readonly UIFilledSprite m_progressDisplayBar;

		/// <summary>
		/// Starts at -1 so the first PixelWidth set always reaches the widgets.
		/// </summary>
		private int                     m_pixelWidth = -1;
	}
}
