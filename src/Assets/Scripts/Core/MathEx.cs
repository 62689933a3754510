using UnityEngine;

// The game's maths: ballistic aiming of the arrows and projectiles (they fly at a fixed speed and
// fall with fGravity, see WeaponBallistaProjectile and EnemyProjectile), the elliptic hit area of a
// blast on the ground, and where a swipe line crosses a z plane.
public static class MathEx
{
	// Vertical acceleration of projectiles, units per second squared (negative: down).
	// GameSettings.Load sets it from Game/Game.xml (game/constants/gravity).
	public static float fGravity = -9.81f;

	// The rotation that makes a projectile fired from origin at the given speed land on target.
	// Of the two elevations that do, the flat one is taken, or the steep one when highArc is set.
	// Returns false when the target is out of reach at that speed; the rotation then points toward
	// the target at 45 degrees, the elevation that carries furthest.
	public static bool CalculateRotationToHit(Vector3 origin, Vector3 target, float speed, bool highArc, out Quaternion rotation)
	{
		float dx = target.x - origin.x;
		float dz = target.z - origin.z;
		float height = target.y - origin.y;
		float distance = Mathf.Sqrt(dx * dx + dz * dz);
		float gravity = Mathf.Abs(fGravity);

		float yaw = Mathf.Atan2(dx, dz) * Mathf.Rad2Deg;
		float pitch;
		bool reachable = true;

		if (distance < 0.0001f)
		{
			// straight up or down
			pitch = height >= 0.0f ? 90.0f : -90.0f;
		}
		else if (gravity < 0.0001f)
		{
			// no gravity: aim straight at it
			pitch = Mathf.Atan2(height, distance) * Mathf.Rad2Deg;
		}
		else
		{
			float speed2 = speed * speed;
			float root = speed2 * speed2 - gravity * (gravity * distance * distance + 2.0f * height * speed2);
			if (root < 0.0f)
			{
				pitch = 45.0f;
				reachable = false;
			}
			else
			{
				float sqrtRoot = Mathf.Sqrt(root);
				float tangent = highArc ? (speed2 + sqrtRoot) / (gravity * distance) : (speed2 - sqrtRoot) / (gravity * distance);
				pitch = Mathf.Atan(tangent) * Mathf.Rad2Deg;
			}
		}

		// Unity's pitch (euler x) turns the nose down when positive
		rotation = Quaternion.Euler(-pitch, yaw, 0.0f);
		return reachable;
	}

	// The velocity of something moving at speed with elevation pitch (degrees up from level) and
	// heading yaw (degrees about the up axis, 0 = +z, 90 = +x).
	public static Vector3 CalculateVelocityFromRotation(float pitch, float yaw, float speed)
	{
		float pitchRad = pitch * Mathf.Deg2Rad;
		float yawRad = yaw * Mathf.Deg2Rad;
		float horizontal = Mathf.Cos(pitchRad) * speed;
		return new Vector3(Mathf.Sin(yawRad) * horizontal, Mathf.Sin(pitchRad) * speed, Mathf.Cos(yawRad) * horizontal);
	}

	// The x at which the line through start and end crosses the plane at depth z
	// (start.x if the line runs parallel to that plane).
	public static float IntersectZ(Vector3 start, Vector3 end, float z)
	{
		float dz = end.z - start.z;
		if (Mathf.Abs(dz) < 0.0001f)
		{
			return start.x;
		}
		float t = (z - start.z) / dz;
		return start.x + (end.x - start.x) * t;
	}

	// Whether (x, y) lies inside (or on) the ellipse centred on (cx, cy) with radii rx and ry
	public static bool PointInEllipse(float x, float y, float cx, float cy, float rx, float ry)
	{
		float dx = x - cx;
		float dy = y - cy;
		if (rx <= 0.0f || ry <= 0.0f)
		{
			return dx == 0.0f && dy == 0.0f;
		}
		float nx = dx / rx;
		float ny = dy / ry;
		return nx * nx + ny * ny <= 1.0f;
	}
}
