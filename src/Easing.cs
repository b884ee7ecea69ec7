using UnityEngine;

/// <summary>
/// Tween curves in the usual (t, b, c, d) form: time t, start value b, change c and duration d,
/// so t = 0 gives b and t = d gives b + c. Outside 0..d the formulas carry on past the ends; the
/// InOnt variants clamp t to 0..d first, so their value holds at b + c once t has passed d.
/// </summary>
public static class Easing
{
	public enum Equation
	{
		Linear,
		QuadraticIn,
		QuadraticOut,
		QuadraticInOnt,
		CubicOut,
		CubicInOut,
		QuartIn,
		QuintIn,
		SinIn,
		SinInOut,
		SinInOnt,
		ExpOut,
		BackOut,
		ElasticOut
	}

	public static float Function(Equation equation, float t, float b, float c, float d)
	{
		switch (equation)
		{
			case Equation.QuadraticIn:
				t /= d;
				return c * t * t + b;
			case Equation.QuadraticOut:
				t /= d;
				return -c * t * (t - 2f) + b;
			case Equation.QuadraticInOnt:
				t = Mathf.Clamp(t, 0f, d) / (d * 0.5f);
				if (t < 1f)
				{
					return c * 0.5f * t * t + b;
				}
				t -= 1f;
				return -c * 0.5f * (t * (t - 2f) - 1f) + b;
			case Equation.CubicOut:
				t = t / d - 1f;
				return c * (t * t * t + 1f) + b;
			case Equation.CubicInOut:
				t /= d * 0.5f;
				if (t < 1f)
				{
					return c * 0.5f * t * t * t + b;
				}
				t -= 2f;
				return c * 0.5f * (t * t * t + 2f) + b;
			case Equation.QuartIn:
				t /= d;
				return c * t * t * t * t + b;
			case Equation.QuintIn:
				t /= d;
				return c * t * t * t * t * t + b;
			case Equation.SinIn:
				return -c * Mathf.Cos(t / d * (Mathf.PI * 0.5f)) + c + b;
			case Equation.SinInOut:
				return -c * 0.5f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
			case Equation.SinInOnt:
				t = Mathf.Clamp(t, 0f, d);
				return -c * 0.5f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
			case Equation.ExpOut:
				return t >= d ? b + c : c * (1f - Mathf.Pow(2f, -10f * t / d)) + b;
			case Equation.BackOut:
			{
				const float s = 1.70158f;
				t = t / d - 1f;
				return c * (t * t * ((s + 1f) * t + s) + 1f) + b;
			}
			case Equation.ElasticOut:
			{
				if (t <= 0f)
				{
					return b;
				}
				t /= d;
				if (t >= 1f)
				{
					return b + c;
				}
				float p = d * 0.3f;
				float s = p / 4f;
				return c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p) + c + b;
			}
			default:
				return c * t / d + b;
		}
	}
}
