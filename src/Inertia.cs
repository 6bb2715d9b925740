using UnityEngine;
using System.Runtime.InteropServices;

namespace PelvaLix.Internal
{
	/// <summary>
	/// Principal moments and their orientation, as a Unity Rigidbody takes them in inertiaTensor
	/// and inertiaTensorRotation.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct Inertia
	{
		public Vector3 tensor;
		public Quaternion rotation;
	}
}
