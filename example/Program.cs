/*
 * Drives one car on a flat plane for fifteen simulated seconds and prints its progress. Main
 * builds a ground material and a four-wheel car through the native calls, registers the car with
 * CX_AddCar, cranks the engine for one step, then runs a fixed 0.02 s loop. Each frame answers the
 * wheel ray requests with CastOnGround before CX_Update, reads the body back to rebuild the car
 * matrix for CX_CarUpdateWheels, and moves at most one gear toward the optimal one. Teardown
 * removes the car from the simulation before destroying it.
 */
using System;
using PelvaLix.Internal;
using UnityEngine;
using static PelvaLix.Internal.NativeAPI;

namespace PelvaLix.Example
{
	/// <summary>
	/// The host's part, as a Unity script plays it: one car on the ground plane y = 0, started and
	/// driven at full throttle, with the host casting each wheel's ray itself.
	/// </summary>
	static class Program
	{
		static void Main()
		{
			var gravity = new Vector3(0, -9.81f, 0);
			CX_SetGravity(ref gravity);
			IntPtr ground = CX_CreateMaterial();
			CX_MaterialSetFrictionMultiplier(ground, 1);

			IntPtr car = CX_CreateCar();
			for (int i = 0; i < 4; i++)
			{
				IntPtr wheel = CX_CarGetWheel(car, i);
				// Even ids sit on the left (x −0.75) and ids 0 and 1 in front (z 1.3), so wheel 0
				// is front left and wheel 3 rear right, matching the axle pairs set below.
				var top = new Vector3(i % 2 == 0 ? -0.75f : 0.75f, 0, i < 2 ? 1.3f : -1.25f);
				CX_WheelSetEnable(wheel, true);
				CX_WheelSetLeftHanded(wheel, i % 2 == 0);
				CX_WheelSetTopPos(wheel, ref top);
				CX_WheelSetRadius(wheel, 0.32f);
				CX_WheelSetMass(wheel, 20);
				CX_WheelSetMaxSpringLen(wheel, 0.25f);
				CX_WheelSetSpringCoef(wheel, 35000);
			}
			CX_CarSetFront(car, 0, 1);
			CX_CarSetRear(car, 2, 3);
			CX_CarSetFrontTyreType(car, 0, 0.205f, 0.55f);
			CX_CarSetRearTyreType(car, 0, 0.225f, 0.5f);

			Vector3 boxMin = new Vector3(-0.9f, 0, -2.2f), boxMax = new Vector3(0.9f, 1.4f, 2.2f);
			CX_CarCalcInertia(car, 1200, 1.8f, 1.4f, 4.4f, out Inertia inertia);
			CX_CarCalcCenterMassLocalSpace(car, 50, true, 55, true, 35, ref boxMin, ref boxMax, out Vector3 cm);
			var body = new RigidBodyDesc { mass = 1200, inertia = inertia, centerOfMass = cm, position = new Vector3(0, 0.5f, 0), rotation = new Quaternion { w = 1 } };
			CX_CarSetRigidBody(car, ref body);
			CX_CarSetPositionIntegration(car, true);

			float[,] torque = { { 1000, 180 }, { 3000, 240 }, { 4500, 260 }, { 6000, 220 }, { 6800, 190 } };
			CX_CarSetEngineTorqueCurveNumSamples(car, torque.GetLength(0));
			for (int i = 0; i < torque.GetLength(0); i++) CX_CarSetEngineTorqueCurveSample(car, i, torque[i, 0], torque[i, 1]);
			CX_CarSetEngineTorqueCurveFinalize(car);
			CX_CarSetEngineIdleRPM(car, 900);
			CX_CarSetEngineRevLimiter(car, 7000);
			CX_CarSetEngineCutRPM(car, 500);
			CX_CarSetStarterMaxRPM(car, 1000);
			float[] ratios = { 3.3f, 3.6f, 2.1f, 1.4f, 1.0f, 0.8f };
			for (int i = 0; i < ratios.Length; i++) CX_CarSetGearRatio(car, i, ratios[i]);
			// Ratio index i serves gear i, as DrivingTests shows, so 3.3 at index 0 is outside
			// forward gears 1 to 5 and the count is Length − 1 = 5.
			CX_CarSetNumGears(car, ratios.Length - 1);
			CX_CarSetFinaldrive(car, 4.1f);
			CX_CarSetGearBoxUpLimitRPM(car, 6500);
			CX_CarSetGearBoxDownLimitRPM(car, 2500);
			CX_CarSetGearShiftingDelay(car, 0.2f);
			CX_CarSetClutchMaxTorque(car, 400);
			CX_CarSetAutoClutch(car, true);
			CX_CarSetTransmissionLoss(car, 0.1f);
			CX_CarSetBrakeTorque(car, 2500);
			CX_CarSetAeroCx(car, 0.32f);
			CX_CarSetAeroSx(car, 2.1f);
			CX_AddCar(car);

			const float dt = 0.02f;
			CX_CarSetIgnition(car, true);
			// One step with the starter on is enough for the engine to run, as DrivingTests.Start
			// also relies on; the starter is then released before driving.
			CX_CarSetStarter(car, 1);
			CX_Update(dt);
			CX_CarSetStarter(car, 0);
			CX_CarSetGear(car, 1);
			CX_CarSetAccel(car, 1);
			// 15 / dt gives 750 frames, and frame % 50 prints once per simulated second.
			for (int frame = 1; frame <= 15 / dt; frame++)
			{
				// The rays are answered before CX_Update, so the step works with contacts cast
				// from the pose that the previous frame left.
				for (int i = 0; i < 4; i++) CastOnGround(CX_CarGetWheel(car, i), ground);
				CX_Update(dt);
				CX_CarGetRigidBody(car, ref body);
				Matrix4x4 carMatrix = Matrix4x4.TRS(body.position, body.rotation, new Vector3(1, 1, 1));
				CX_CarUpdateWheels(car, ref carMatrix);
				// A shift is requested only when none is pending, and only one step up or down, so
				// a jump of several gears takes several shift delays.
				int gear = CX_CarGetGear(car), best = CX_CarGetOptimalGear(car, CX_CarGetSpeedMPS(car), 0, gear);
				if (!CX_CarIsShifting(car) && best > gear) CX_CarGearUp(car);
				else if (!CX_CarIsShifting(car) && best < gear) CX_CarGearDown(car);
				if (frame % 50 == 0)
					Console.WriteLine($"t {frame * dt,4:0}s  gear {CX_CarGetGear(car)}  rpm {CX_CarGetRPM(car),5:0}  speed {CX_CarGetSpeedKMH(car),5:0.0} km/h");
			}
			// CX_CarCalcTopSpeed returns metres per second, hence × 3.6; 100 / 3.6 ≈ 27.78 m/s is
			// the 100 km/h target.
			Console.WriteLine($"top speed {CX_CarCalcTopSpeed(car) * 3.6f:0.0} km/h, 0 to 100 km/h in {CX_CarCalcAccelTime(car, 0, 100 / 3.6f):0.00} s");
			CX_RemoveCar(car);
			CX_DestroyCar(car);
			CX_DestroyMaterial(ground);
		}

		/// <summary>Answers a wheel's ray query against the plane y = 0.</summary>
		static void CastOnGround(IntPtr wheel, IntPtr ground)
		{
			// A wheel with no pending request, such as a disabled one, returns false and gets no
			// answer.
			if (!CX_WheelGetRayTraceInfo(wheel, out Vector3 origin, out Vector3 dir, out float maxDistance)) return;
			// A downward ray from height h meets y = 0 after h / −dir.y; for example, origin y 0.5
			// with dir (0, −1, 0) gives 0.5. A level or upward ray gets infinity and so reports a
			// miss.
			float distance = dir.y < 0 ? origin.y / -dir.y : float.PositiveInfinity;
			var info = new RayTraceInfo
			{
				target = new Vector3(origin.x + dir.x * distance, 0, origin.z + dir.z * distance),
				normal = new Vector3(0, 1, 0),
				material = ground,
			};
			// The info is passed on a miss too; with false the wheel drops its whole contact, as
			// ContactTests checks.
			CX_WheelSetRayTraceRes(wheel, distance <= maxDistance, ref info);
		}
	}
}
