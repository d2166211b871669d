using UnityEngine;

public static class Geometry
{
	/// <summary>
	/// Folds each euler angle from 0..360 into -180..180, so 359 reads as -1 and 90 stays 90.
	/// </summary>
	public static Vector3 EulerAnglesToHumanAngles(Vector3 angles)
	{
		return new Vector3(ToHumanAngle(angles.x), ToHumanAngle(angles.y), ToHumanAngle(angles.z));
	}

	static float ToHumanAngle(float angle)
	{
		angle = angle % 360f;
		if (angle > 180f)
		{
			angle -= 360f;
		}
		else if (angle < -180f)
		{
			angle += 360f;
		}
		return angle;
	}
}
