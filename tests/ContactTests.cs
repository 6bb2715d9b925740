/*
 * These tests check that car body setup reads back, and that the host-side ray cast gives a wheel
 * its contact. A wheel asks for a ray with CX_WheelGetRayTraceInfo and gets the answer through
 * CX_WheelSetRayTraceRes. The patch, material, user data, deformation and pose queries then report
 * that contact, and a miss clears it. CarWithFrontWheel builds the shared starting point. Its
 * expected numbers come from the body at height 1 and the front-left wheel's top, radius and
 * spring.
 */
using System;
using PelvaLix.Internal;
using UnityEngine;
using Xunit;
using static PelvaLix.Internal.NativeAPI;

namespace PelvaLix.Tests
{
	public class ContactTests
	{
		static readonly Quaternion identity = new Quaternion { w = 1 };

		// A car standing at height 1 with its front left wheel, id 0, set up and enabled.
		static IntPtr CarWithFrontWheel(out IntPtr wheel)
		{
			IntPtr car = CX_CreateCar();
			// Body position (0, 1, 0) plus the wheel top (−0.8, 0, 1.3) gives the ray origin that
			// the tests assert.
			var body = new RigidBodyDesc { mass = 1000, position = new Vector3(0, 1, 0), rotation = identity };
			CX_CarSetRigidBody(car, ref body);
			// Putting wheels 0 and 1 on the front axle gives wheel 0 the front tyre width 0.2,
			// which sets the patch edges.
			CX_CarSetFront(car, 0, 1);
			CX_CarSetFrontTyreType(car, 0, 0.2f, 0.5f);
			wheel = CX_CarGetWheel(car, 0);
			CX_WheelSetEnable(wheel, true);
			var top = new Vector3(-0.8f, 0, 1.3f);
			CX_WheelSetTopPos(wheel, ref top);
			CX_WheelSetRadius(wheel, 0.3f);
			CX_WheelSetMaxSpringLen(wheel, 0.2f);
			return car;
		}

		[Fact]
		public void BodySetup()
		{
			IntPtr car = CX_CreateCar();
			CX_CarCalcInertia(car, 1200, 1.8f, 1.4f, 4.2f, out Inertia inertia);
			// Each moment is a solid box's m(b² + c²)/12 over the other two extents; x uses height
			// 1.4 and length 4.2.
			Assert.Equal(1200 * (1.4f * 1.4f + 4.2f * 4.2f) / 12, inertia.tensor.x, 2);
			Assert.Equal(1200 * (1.8f * 1.8f + 4.2f * 4.2f) / 12, inertia.tensor.y, 2);
			Assert.Equal(1200 * (1.8f * 1.8f + 1.4f * 1.4f) / 12, inertia.tensor.z, 2);
			Assert.Equal(1, inertia.rotation.w);
			Vector3 min = new Vector3(-1, 0, -2), max = new Vector3(1, 1.5f, 2);
			CX_CarCalcCenterMassLocalSpace(car, 50, false, 40, false, 30, ref min, ref max, out Vector3 cm);
			// x 0 is the middle of −1..1, y 0.45 is 30% of height 1.5, and z −0.4 is −2 + 40% of
			// length 4; Math.Round trims float noise in z.
			Assert.Equal((0f, 0.45f, -0.4f), (cm.x, cm.y, (float)Math.Round(cm.z, 5)));
			var body = new RigidBodyDesc { mass = 1200, inertia = inertia, position = new Vector3(1, 2, 3), rotation = identity };
			CX_CarSetRigidBody(car, ref body);
			// A fresh struct ensures the values asserted below come back from the native side.
			var read = new RigidBodyDesc();
			CX_CarGetRigidBody(car, ref read);
			Assert.Equal((1200f, 2f, 1f), (read.mass, read.position.y, read.rotation.w));
			Assert.Equal(inertia.tensor.z, read.inertia.tensor.z);
			var plane = new Plane { normal = new Vector3(1, 0, 0) };
			CX_CarSetAlignPlane(car, ref plane, true);
			CX_CarSetPositionIntegration(car, true);
			CX_CarSetUseDispMap(car, true);
			CX_CarSetIntegrationSteps(car, 4);
			CX_CarSetActive(car, false);
			CX_CarSetSimModeTraffic(car, true);
			Assert.True(CX_CarGetPositionIntegration(car) && CX_CarGetUseDispMap(car) && CX_CarGetSimModeTraffic(car));
			// Inactive reads back as false, and traffic mode leaves simple mode off.
			Assert.False(CX_CarGetActive(car) || CX_CarGetSimModeSimple(car));
			Assert.Equal(4, CX_CarGetIntegrationSteps(car));
			CX_DestroyCar(car);
		}

		[Fact]
		public void CentreOfMassFromTheWheels()
		{
			IntPtr car = CX_CreateCar();
			float[,] tops = { { -0.7f, 1.4f }, { 0.9f, 1.4f }, { -0.7f, -1.2f }, { 0.9f, -1.2f } };
			for (int i = 0; i < 4; i++)
			{
				var top = new Vector3(tops[i, 0], 0, tops[i, 1]);
				CX_WheelSetTopPos(CX_CarGetWheel(car, i), ref top);
			}
			CX_CarSetFront(car, 0, 1);
			CX_CarSetRear(car, 2, 3);
			Vector3 min = new Vector3(-1, 0, -2), max = new Vector3(1, 1.5f, 2);
			CX_CarCalcCenterMassLocalSpace(car, 0, true, 25, true, 0, ref min, ref max, out Vector3 cm);
			// With the wheel flags set, x and z follow the wheel tops rather than the box: x 0.1
			// is midway between −0.7 and 0.9, and z is the rear axle −1.2 plus 25% of the 2.6
			// wheelbase.
			Assert.Equal(0.1f, cm.x, 5);
			Assert.Equal(-1.2f + 2.6f * 0.25f, cm.z, 5);
			CX_DestroyCar(car);
		}

		[Fact]
		public void CustomRayCastGivesTheWheelItsGround()
		{
			IntPtr car = CarWithFrontWheel(out IntPtr wheel);
			// Wheel 1 was never enabled, so it has no ray request.
			Assert.False(CX_WheelGetRayTraceInfo(CX_CarGetWheel(car, 1), out _, out _, out _));
			Assert.True(CX_WheelGetRayTraceInfo(wheel, out Vector3 origin, out Vector3 dir, out float maxDistance));
			Assert.Equal((-0.8f, 1f, 1.3f), (origin.x, origin.y, origin.z));
			Assert.Equal((0f, -1f, 0f), (dir.x, dir.y, dir.z));
			// 0.5 equals spring length 0.2 plus radius 0.3.
			Assert.Equal(0.5f, maxDistance, 5);
			IntPtr ground = CX_CreateMaterial();
			CX_MaterialSetType(ground, 3);
			var hit = new RayTraceInfo { target = new Vector3(-0.8f, 0.6f, 1.3f), normal = new Vector3(0, 1, 0), material = ground, userdata = 17 };
			CX_WheelSetRayTraceRes(wheel, true, ref hit);
			Assert.True(CX_WheelHasPatch(wheel));
			Assert.True(CX_WheelGetPatch(wheel, out Vector3 left, out Vector3 right, out Vector3 cnt, out Vector3 nrm));
			// The edges lie half the 0.2 tyre width either side of x −0.8.
			Assert.Equal(-0.9f, left.x, 5);
			Assert.Equal(-0.7f, right.x, 5);
			Assert.Equal((0.6f, 1.3f), (left.y, right.z));
			Assert.Equal((0.6f, 1f), (cnt.y, nrm.y));
			Assert.True(CX_WheelGetMarkPatch(wheel, out _, out _, out Vector3 mark, out _));
			Assert.Equal(cnt, mark);
			Assert.Equal(ground, CX_WheelGetPatchMaterial(wheel));
			// The surface type is the material's type 3.
			Assert.Equal(3, CX_WheelGetSurfaceType(wheel));
			Assert.True(CX_WheelGetUserData(wheel, out int user));
			Assert.Equal(17, user);
			Assert.True(CX_WheelGetDeform(wheel, out Vector3 dc, out Vector3 lat, out Vector3 lng, out Plane plane));
			Assert.Equal((0.6f, 0f, 0f), (dc.y, lat.x, lng.z));
			// Normal up with distance −0.6 fits the plane n·p − 0.6 = 0, which runs through the
			// hit height.
			Assert.Equal((1f, -0.6f), (plane.normal.y, plane.distance));
			CX_DestroyCar(car);
			CX_DestroyMaterial(ground);
		}

		[Fact]
		public void TessellatedHitTurnsTheNormalAndAMissClearsTheContact()
		{
			IntPtr car = CarWithFrontWheel(out IntPtr wheel);
			IntPtr ground = CX_CreateMaterial();
			// The hit object is turned 90 degrees about y and moved; its normals interpolate by u and v.
			var hit = new RayTraceInfo
			{
				target = new Vector3(-0.8f, 0.6f, 1.3f), normal = new Vector3(0, 0, 1), material = ground, userdata = 9, tessellate = true,
				n0 = new Vector3(0, 1, 0), n1 = new Vector3(1, 0, 0), n2 = new Vector3(0, 0, 1), u = 0.25f, v = 0.5f,
				worldMatrix = new Matrix4x4 { m20 = -1, m11 = 1, m02 = 1, m03 = 5, m33 = 1 },
			};
			CX_WheelSetRayTraceRes(wheel, true, ref hit);
			CX_WheelGetPatch(wheel, out _, out _, out _, out Vector3 nrm);
			// Weights 1−u−v, u and v on n0, n1 and n2 blend to (0.25, 0.25, 0.5), or (1, 1, 2)/√6.
			// The matrix rotation maps (x, y, z) to (z, y, −x), giving (2s, s, −s). The hit's own
			// normal (0, 0, 1) and the translation m03 play no part.
			float s = 1 / (float)Math.Sqrt(6);
			Assert.Equal(2 * s, nrm.x, 5);
			Assert.Equal(s, nrm.y, 5);
			Assert.Equal(-s, nrm.z, 5);
			Assert.Equal(ground, CX_WheelGetPatchMaterial(wheel));
			Assert.True(CX_WheelGetUserData(wheel, out int user));
			Assert.Equal(9, user);
			// The same info goes in with false, and every contact query below, material and user
			// data included, reports nothing.
			CX_WheelSetRayTraceRes(wheel, false, ref hit);
			Assert.False(CX_WheelHasPatch(wheel));
			Assert.False(CX_WheelGetPatch(wheel, out _, out _, out _, out _));
			Assert.False(CX_WheelGetMarkPatch(wheel, out _, out _, out _, out _));
			Assert.Equal(IntPtr.Zero, CX_WheelGetPatchMaterial(wheel));
			Assert.False(CX_WheelGetUserData(wheel, out _));
			Assert.False(CX_WheelGetDeform(wheel, out _, out _, out _, out _));
			CX_DestroyCar(car);
			CX_DestroyMaterial(ground);
		}

		[Fact]
		public void WheelPoseFollowsSpringSteerAndCarMatrix()
		{
			IntPtr car = CarWithFrontWheel(out IntPtr wheel);
			var hit = new RayTraceInfo { target = new Vector3(-0.8f, 0.55f, 1.3f), normal = new Vector3(0, 1, 0) };
			CX_WheelSetRayTraceRes(wheel, true, ref hit);
			CX_CarSetSteerAngle(car, 10);
			IntPtr rear = CX_CarGetWheel(car, 2);
			CX_WheelSetMaxSpringLen(rear, 0.25f);
			CX_WheelSetRollAngle(rear, 90);
			// The car turned 90 degrees about y and moved to (10, 0, 5).
			var carMatrix = new Matrix4x4 { m20 = -1, m11 = 1, m02 = 1, m03 = 10, m23 = 5, m33 = 1 };
			CX_CarUpdateWheels(car, ref carMatrix);
			CX_WheelGetLocalPositionAndRotation(wheel, out Vector3 pos, out Quaternion rot);
			// The ray from y 1 hits 0.55, 0.45 down; taking off radius 0.3 leaves the centre 0.15
			// below the top.
			Assert.Equal(-0.15f, pos.y, 5);
			// A 10° steer shows as quaternion y sin(5°), half the angle.
			Assert.Equal((float)Math.Sin(5 * Math.PI / 180), rot.y, 5);
			CX_WheelGetLocalMatrix(wheel, out Matrix4x4 local);
			Assert.Equal((-0.8f, 1.3f), (local.m03, local.m23));
			Assert.Equal((float)Math.Sin(10 * Math.PI / 180), local.m02, 5);
			CX_WheelGetMatrix(wheel, out Matrix4x4 world);
			// The car matrix maps local (x, y, z) to (z + 10, y, −x + 5), so (−0.8, −0.15, 1.3)
			// becomes (11.3, −0.15, 5.8). The body's height 1 does not enter.
			Assert.Equal(11.3f, world.m03, 5);
			Assert.Equal(-0.15f, world.m13, 5);
			Assert.Equal(5.8f, world.m23, 5);
			// A rear wheel with no contact hangs at its full spring length, not steered, rolled about its axle.
			CX_WheelGetLocalPositionAndRotation(rear, out pos, out rot);
			Assert.Equal(-0.25f, pos.y, 5);
			// A 90° roll about the axle gives quaternion x sin(45°).
			Assert.Equal((float)Math.Sin(Math.PI / 4), rot.x, 5);
			Assert.Equal(0, rot.y, 5);
			CX_DestroyCar(car);
		}
	}
}
