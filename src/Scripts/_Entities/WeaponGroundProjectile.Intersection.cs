using UnityEngine;

public partial class WeaponGroundProjectile
{
	/// <summary>
	/// Casts a ray on the ground plane from 'origin' along (dirX, dirZ) and looks for where it leaves
	/// the arena through the edge between the corners m_gridBounds[boundA] and m_gridBounds[boundB]
	/// (0 far left, 1 far right, 2 near left, 3 near right). On a hit, 'hit' gets that point of the edge.
	/// </summary>
	protected bool CheckIntersection(float dirX, float dirZ, Vector3 origin, int boundA, int boundB, ref Vector3 hit)
	{
		Vector3 a = NavigationGrid.m_gridBounds[boundA];
		Vector3 b = NavigationGrid.m_gridBounds[boundB];

		float edgeX = b.x - a.x;
		float edgeZ = b.z - a.z;

		// solve origin + dir * t = a + edge * s on the XZ plane
		float denominator = dirX * edgeZ - dirZ * edgeX;
		if (Mathf.Abs(denominator) < 0.000001f)
		{
			return false;	// parallel to this edge
		}

		float offsetX = a.x - origin.x;
		float offsetZ = a.z - origin.z;
		float t = (offsetX * edgeZ - offsetZ * edgeX) / denominator;
		float s = (offsetX * dirZ - offsetZ * dirX) / denominator;

		if (t < 0.0f || s < 0.0f || s > 1.0f)
		{
			return false;
		}

		hit = a + (b - a) * s;
		return true;
	}
}
