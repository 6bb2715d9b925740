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
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;
	}
}
