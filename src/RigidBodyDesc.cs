using UnityEngine;
using System.Runtime.InteropServices;

namespace PelvaLix.Internal
{
	/// <summary>
	/// The car body's state, passed by ref to CX_CarSetRigidBody and CX_CarGetRigidBody.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RigidBodyDesc
	{
		public float mass;
		public Inertia inertia;
		public Vector3 centerOfMass; // local space
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}
}
