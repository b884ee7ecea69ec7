/*
 * Lists quality presets by platform and tier, from Default at 0 to OSXHigh at 19, with Android and
 * Windows each ranked from very high to very low.
 */
using UnityEngine;

public enum QualityType
{
	Default,
	Android0VeryHigh,
	Android1High,
	Android2Middle,
	Android3Low,
	Android4VeryLow,
	iPad2,
	iPad3,
	iPad4,
	iPad5,
	iPad6,
	iPhone6,
	iPhone6S,
	WebGL,
	Windows0VeryHigh,
	Windows1High,
	Windows2Middle,
	Windows3Low,
	Windows4VeryLow,
	OSXHigh
}
