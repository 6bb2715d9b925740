// Stand-in for the Unity engine, which no registry serves: only the math structs that NativeAPI,
// its tests and its example use, laid out as Unity lays them out, so that they marshal as plain floats.
namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
	}

	/// <summary>Column after column: m03, m13 and m23 hold the translation.</summary>
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		/// <summary>Translation, rotation and scale, as a transform's localToWorldMatrix holds them.</summary>
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x = q.x, y = q.y, z = q.z, w = q.w;
			return new Matrix4x4
			{
				m00 = (1 - 2 * (y * y + z * z)) * s.x, m10 = 2 * (x * y + w * z) * s.x, m20 = 2 * (x * z - w * y) * s.x,
				m01 = 2 * (x * y - w * z) * s.y, m11 = (1 - 2 * (x * x + z * z)) * s.y, m21 = 2 * (y * z + w * x) * s.y,
				m02 = 2 * (x * z + w * y) * s.z, m12 = 2 * (y * z - w * x) * s.z, m22 = (1 - 2 * (x * x + y * y)) * s.z,
				m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1,
			};
		}
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;
	}
}
