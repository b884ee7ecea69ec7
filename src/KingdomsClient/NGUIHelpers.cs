/*
 * Converts between Unity screen pixels, world positions and NGUI UI units, which are screen pixels
 * centred on the screen middle and divided by UIScale. WorldToScreenPosition produces centred UI
 * units. IsWorldPositionOnScreen tests those units against half the scaled screen size, and
 * ScreenPositionToAnchor turns them into offsets from an anchor side. UIScale is computed once
 * from the "UIRoot" object and cached until ResetUIScale clears it. The remaining extensions act
 * on UIButton children found by name, inactive ones included.
 */
using System;
using UnityEngine;

namespace KingdomsClient {
public static class NGUIHelpers
{
    // Gets the position of the mouse in widget pixel-coordinate space, relative to the centre of the screen
    public static Vector2 MousePos
    {
        get {
            float pixelSizeAdjustment = ClientComponent.UIRoot.GetComponent<UIRoot>().GetPixelSizeAdjustment (Screen.height);
            // Moves the origin from the bottom-left corner to the screen centre. On a 1920x1080
            // screen, a mouse at (960, 540) gives (0, 0).
            return (Input.mousePosition - new Vector3 (Screen.width / 2f, Screen.height / 2f, 0)) * pixelSizeAdjustment;
        }
    }
	
	public static void SetActive(this GameObject go, bool active)
    {
        // NGUITools.SetActive is only called when the state actually changes.
        if (go.activeSelf != active)
            NGUITools.SetActive(go, active);
    }
	
	public static bool GetActive(this GameObject go)
    {
        return NGUITools.GetActive(go);
    }
	
    public static UILabel GetLabel(this UIButton button, string labelName = null)
    {
        // The default child name is "Label". Because the lookup goes through
        // FindIncludingInactive, the name may be a slash-separated path and can match a descendant
        // at any depth.
        UILabel label = button.transform.FindIncludingInactive(labelName == null ? "Label" : labelName).GetComponent<UILabel>();
        return label;
    }

    public static UISprite GetSprite(this UIButton button, string spriteName = null)
    {
        UISprite sprite = button.transform.FindIncludingInactive(spriteName == null ? "Sprite" : spriteName).GetComponent<UISprite>();
        return sprite;
    }

    public static void SetSprite(this UIButton button, string name)
    {
        // Unlike GetSprite, this changes the UISprite on the button's own object rather than on a
        // child.
        UISprite sprite = button.GetComponent<UISprite>();
        if (sprite != null)
            sprite.spriteName = name;
    }

    public static void SetName(this UIButton button, LocalizedStringID nameStringID)
    {
        SetName(button, Client.Instance.LanguageManager.GetLocalizedString(nameStringID));
    }

    public static void SetName(this UIButton button, String name)
    {
        // When no "Label" descendant exists, the call does nothing.
        UILabel label = button.transform.FindIncludingInactive("Label") != null ? button.transform.FindIncludingInactive("Label").GetComponent<UILabel>() : null;
        if (label != null)
            label.text = name;
    }

    public static void SetLocalizedName(this UIButton button, LocalizedStringID tabNameID, String additionalInfo = "")
    {
        // None leaves the label unchanged, additional info included.
        if (tabNameID != LocalizedStringID.None)
            button.SetName(Client.Instance.LanguageManager.GetLocalizedString(tabNameID) + additionalInfo);
    }

    public static bool IsWorldPositionOnScreen(Vector3 worldPos)
    {
        Vector3 screenPos = WorldToScreenPosition(worldPos);

        // The bounds are half the screen in UI units, and the comparisons are strict, so points
        // exactly on an edge count as off screen. Example: with a 1920x1080 screen and a UIScale
        // of 1.5, x must lie strictly between -640 and 640, and y strictly between -360 and 360.
        float maxX = (Screen.width / UIScale) * 0.5f;
        float minX = -maxX;

        float maxY = (Screen.height / UIScale) * 0.5f;
        float minY = -maxY;

        return (screenPos.x > minX && screenPos.x < maxX) && (screenPos.y < maxY && screenPos.y > minY);
    }

    public static Vector3 WorldToScreenPosition(Vector3 worldPos, bool roundToIntegerCoordinates = false, Camera camera = null)
    {
        if (camera == null)
            camera = Camera.main;

        Vector3 screenPos = camera.WorldToScreenPoint(worldPos);

        if (camera.targetTexture != null)
        {
            // if drawing to a render texture, scale the coords from texture size to screen size
            screenPos.x *= ((float)Screen.width / camera.targetTexture.width);
            screenPos.y *= ((float)Screen.height / camera.targetTexture.height);
        }

        // Centres the point and divides by UIScale. With a 1920x1080 screen and a UIScale of 1.5,
        // screen point (1110, 690) becomes (100, 100). z is the camera depth divided by UIScale.
        Vector3 result = (screenPos - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0)) / UIScale;

        if (roundToIntegerCoordinates)
        {
            result.x = Mathf.RoundToInt(result.x);
            result.y = Mathf.RoundToInt(result.y);
            result.z = Mathf.RoundToInt(result.z);
        }

        return result;
    }

    public static Ray ScreenPointToRay(Vector3 pos)
    {
        Vector3 scaledPos = pos;
        if (Camera.main.targetTexture != null)
        {
            // This is the inverse of the scaling in WorldToScreenPosition: screen coordinates are
            // mapped to texture coordinates before the main camera casts the ray.
            scaledPos.x *= ((float)Camera.main.targetTexture.width / Screen.width);
            scaledPos.y *= ((float)Camera.main.targetTexture.height / Screen.height);
        }

        return Camera.main.ScreenPointToRay(scaledPos);
    }

    public static Vector3 ScreenPositionToAnchor(Vector3 screenPos, UIAnchor.Side anchor)
    {
        // The input is in centred UI units. Only the added half-screen offset is divided by
        // UIScale, and axes are negated for top and right anchors so the result measures inward
        // from that side. Example with a 1920x1080 screen and a UIScale of 1.5: BottomLeft maps
        // (0, 0) to (640, 360), and TopRight maps (100, 100) to (540, 260).
        switch (anchor)
        {
            case UIAnchor.Side.BottomLeft:
            {
                return screenPos + new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0) / UIScale;
            }

            case UIAnchor.Side.Left:
            {
                return screenPos + new Vector3(Screen.width * 0.5f, 0f, 0f) / UIScale;
            }

            case UIAnchor.Side.TopLeft:
            {
                screenPos.y = -screenPos.y;
                return screenPos + new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0) / UIScale;
            }

            case UIAnchor.Side.Top:
            {
                screenPos.y = -screenPos.y;
                return screenPos + new Vector3(0, Screen.height * 0.5f, 0) / UIScale;
            }

            case UIAnchor.Side.TopRight:
            {
                screenPos.x = -screenPos.x;
                screenPos.y = -screenPos.y;
                return screenPos + new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0) / UIScale;
            }

            case UIAnchor.Side.Right:
            {
                screenPos.x = -screenPos.x;
                return screenPos + new Vector3(Screen.width * 0.5f, 0f) / UIScale;
            }

            case UIAnchor.Side.BottomRight:
            {
                screenPos.x = -screenPos.x;
                return screenPos + new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0) / UIScale;
            }

            case UIAnchor.Side.Bottom:
            {
                return screenPos + new Vector3(0f, Screen.height * 0.5f, 0f) / UIScale;
            }

            case UIAnchor.Side.Center:
            {
                return screenPos;
            }
        }
        // Center and any side without a case return the input unchanged.
        return screenPos;
    }

    public static int UIHeight
    {
        get
        {
            // Searches for the object named "UIRoot" on every read; nothing is cached here.
            UIRoot uiRoot = GameObject.Find("UIRoot").GetComponent<UIRoot>();
            return uiRoot.activeHeight;
        }
    }

    /// <summary>
    /// A value of -1, or any non-positive value, means UIScale still has to be computed.
    /// </summary>
    private static float m_uiScale = -1.0f;

    public static float UIScale
    {
        get 
        {
            if (m_uiScale > 0)
                return m_uiScale;

            UIRoot uiRoot = GameObject.Find("UIRoot").GetComponent<UIRoot>();
            // Screen pixels per UI unit; a 1080-pixel screen with an active height of 720 gives
            // 1.5.
            m_uiScale = (float)Screen.height / uiRoot.activeHeight;
            return m_uiScale;
        }
    }

    public static void ResetUIScale()
    {
        // The cached scale is never refreshed on its own, so call this after the screen height or
        // the root's active height changes.
        m_uiScale = -1.0f;
    }
} 
}
