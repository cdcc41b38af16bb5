using System.Globalization;
using UnityEngine;

public static class Vector3Extensions
{
	/// <summary>
	/// x and z of this vector with the y of other.
	/// </summary>
	public static Vector3 XZ(this Vector3 v, Vector3 other)
	{
		return new Vector3(v.x, other.y, v.z);
	}

	public static Vector3 XY(this Vector3 v)
	{
		return new Vector3(v.x, v.y, 0f);
	}

	public static Vector3 YZ(this Vector3 v)
	{
		return new Vector3(0f, v.y, v.z);
	}

	/// <summary>
	/// Moves the point by a random offset of up to radius on x and on z.
	/// </summary>
	public static Vector3 RandomizeXZ(this Vector3 v, float radius)
	{
		return v + new Vector3(Random.Range(-radius, radius), 0f, Random.Range(-radius, radius));
	}

	/// <summary>
	/// Reads what Vector3.ToString writes, such as "(1.0, 2.0, 3.0)".
	/// </summary>
	public static Vector3 Vector3FromString(this string s)
	{
		string[] parts = s.Trim().TrimStart('(').TrimEnd(')').Split(',');

		return new Vector3(
			float.Parse(parts[0], CultureInfo.InvariantCulture),
			float.Parse(parts[1], CultureInfo.InvariantCulture),
			float.Parse(parts[2], CultureInfo.InvariantCulture));
	}
}
