using UnityEngine;

/// <summary>
/// Easing equations taking (time, start value, change in value, duration). Time is not clamped:
/// callers stop at the duration themselves.
/// </summary>
public static class Tween
{
	public static float Linear(float t, float b, float c, float d)
	{
		return c * t / d + b;
	}

	public static float QuadIn(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t + b;
	}

	public static float QuadOut(float t, float b, float c, float d)
	{
		t /= d;
		return -c * t * (t - 2) + b;
	}

	public static float QuadInOut(float t, float b, float c, float d)
	{
		t /= d / 2;
		if (t < 1)
		{
			return c / 2 * t * t + b;
		}
		t--;
		return -c / 2 * (t * (t - 2) - 1) + b;
	}

	/// <summary>
	/// The vector versions ease every component alike; a Vector2 passed in comes back as a Vector3
	/// with z 0.
	/// </summary>
	public static Vector3 Linear(float t, Vector3 b, Vector3 c, float d)
	{
		return b + c * Linear(t, 0f, 1f, d);
	}

	public static Vector3 QuadIn(float t, Vector3 b, Vector3 c, float d)
	{
		return b + c * QuadIn(t, 0f, 1f, d);
	}

	public static Vector3 QuadOut(float t, Vector3 b, Vector3 c, float d)
	{
		return b + c * QuadOut(t, 0f, 1f, d);
	}

	public static Vector3 QuadInOut(float t, Vector3 b, Vector3 c, float d)
	{
		return b + c * QuadInOut(t, 0f, 1f, d);
	}
}
