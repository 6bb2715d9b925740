using UnityEngine;
using System.Runtime.InteropServices;

namespace PelvaLix.Internal
{
	/// <summary>
	/// Hitches a trailer car to a car: the trailer's handle, IntPtr.Zero for none, and the hitch
	/// point in the car's local space and in the trailer's.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct TrailerJoint
	{
		public System.IntPtr trailer; // CXCar
		public Vector3 carPoint;
		public Vector3 trailerPoint;
	}
}
