/*
 * These tests drive a fully set-up car through the simulation step and compare the results with
 * hand-derived numbers. The constructor builds four wheels on two axles, a 1000 kg body, a
 * three-sample torque curve, three gears and the driveline, and adds the car. xUnit makes a new
 * instance for each test, and Dispose removes and destroys the car. Start cranks the engine, Drive
 * steps for a span of time, and Torque repeats the curve so expected torque and power can be
 * computed. Gravity is engine-wide, so a test that changes it sets it back.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using PelvaLix.Internal;
using UnityEngine;
using Xunit;
using static PelvaLix.Internal.NativeAPI;

namespace PelvaLix.Tests
{
	public class DrivingTests : IDisposable
	{
		/// <summary>
		/// These are shared by the setup and the expected values, so changing one keeps both in
		/// step.
		/// </summary>
		const float radius = 0.3f, wheelbase = 2.5f, loss = 0.1f;
		readonly IntPtr car = CX_CreateCar();

		// Four wheels on two axles, a 1000 kg body, a torque curve peaking at 300 Nm at 4000 rpm
		// between idle 1000 and the rev limiter 6000, three gears and a final drive of 4.
		public DrivingTests()
		{
			for (int i = 0; i < 4; i++)
			{
				IntPtr wheel = CX_CarGetWheel(car, i);
				// Rear z is 1.3 − 2.5 = −1.2, which makes 2.5 the wheelbase used in the yaw-rate
				// check.
				var top = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0, i < 2 ? 1.3f : 1.3f - wheelbase);
				CX_WheelSetEnable(wheel, true);
				CX_WheelSetTopPos(wheel, ref top);
				CX_WheelSetRadius(wheel, radius);
				CX_WheelSetMaxSpringLen(wheel, 0.2f);
				CX_WheelSetSpringCoef(wheel, 30000);
			}
			CX_CarSetFront(car, 0, 1);
			CX_CarSetRear(car, 2, 3);
			var body = new RigidBodyDesc { mass = 1000, rotation = new Quaternion { w = 1 } };
			CX_CarSetRigidBody(car, ref body);
			CX_CarSetPositionIntegration(car, true);
			CX_CarSetEngineTorqueCurveNumSamples(car, 3);
			CX_CarSetEngineTorqueCurveSample(car, 0, 1000, 200);
			CX_CarSetEngineTorqueCurveSample(car, 1, 4000, 300);
			CX_CarSetEngineTorqueCurveSample(car, 2, 6000, 250);
			CX_CarSetEngineTorqueCurveFinalize(car);
			CX_CarSetEngineIdleRPM(car, 1000);
			CX_CarSetEngineRevLimiter(car, 6000);
			CX_CarSetEngineCutRPM(car, 500);
			CX_CarSetStarterMaxRPM(car, 1100);
			CX_CarSetNumGears(car, 3);
			// Index 0 holds 3.2, outside gears 1..3, which use 3, 2 and 1.4.
			float[] ratios = { 3.2f, 3, 2, 1.4f };
			for (int i = 0; i < ratios.Length; i++) CX_CarSetGearRatio(car, i, ratios[i]);
			CX_CarSetFinaldrive(car, 4);
			CX_CarSetClutchMaxTorque(car, 400);
			CX_CarSetAutoClutch(car, true);
			CX_CarSetBrakeTorque(car, 2000);
			CX_CarSetTransmissionLoss(car, loss);
			CX_AddCar(car);
		}

		public void Dispose()
		{
			CX_RemoveCar(car);
			CX_DestroyCar(car);
		}

		/// <summary>
		/// One step with the starter on leaves the engine running between idle 1000 and starter
		/// limit 1100.
		/// </summary>
		void Start()
		{
			CX_CarSetIgnition(car, true);
			CX_CarSetStarter(car, 1);
			CX_Update(0.02f);
			CX_CarSetStarter(car, 0);
		}

		void Drive(float seconds, float dt = 0.02f)
		{
			// Steps at a fixed dt until the summed time reaches seconds, about 50 steps for 1 s at
			// 0.02.
			for (float t = 0; t < seconds; t += dt) CX_Update(dt);
		}

		/// <summary>
		/// Follows the curve's straight segments: 1000→200, 4000→300, 6000→250; for example, 3000
		/// gives 200 + 2000/30 = 266.7.
		/// </summary>
		static float Torque(float rpm) => rpm < 4000 ? 200 + (rpm - 1000) / 30 : 300 - (rpm - 4000) / 40;

		[Fact]
		public void EngineStartsRunsAndStops()
		{
			Assert.False(CX_CarIsEngineWorks(car));
			Start();
			Assert.True(CX_CarIsEngineWorks(car));
			Assert.InRange(CX_CarGetRPM(car), 1000, 1100);
			Assert.True(CX_CarGetIgnition(car));
			Assert.Equal(500, CX_CarGetEngineCutRPM(car));
			CX_CarSetEngineTurboParams(car, 1.2f);
			CX_CarSetAccel(car, 0.5f);
			CX_CarSetRPM(car, 3000);
			CX_Update(0.02f);
			Assert.Equal(0.5f, CX_CarGetLoad(car));
			// Load follows the 0.5 throttle, so torque is 0.5 × 266.7 = 133.3 Nm.
			Assert.Equal(0.5f * Torque(3000), CX_CarGetEngineCurTorque(car), 3);
			float rpm = CX_CarGetRPM(car), power = CX_CarGetEngineCurTorque(car) * rpm / 7023.5f;
			Assert.InRange(rpm, 3000.1f, 3500);
			Assert.Equal(power, CX_CarGetEngineCurPower(car), 3);
			// Wheel power keeps 1 − 0.1 of engine power.
			Assert.Equal(power * (1 - loss), CX_CarGetEngineCurWHP(car), 3);
			CX_CarGetEngineTurboParams(car, out float max, out float cur, out float blowoff);
			// Boost is max 1.2 × load 0.5 = 0.6, with no blowoff while throttle is held.
			Assert.Equal((1.2f, 0.6f, 0f), (max, cur, blowoff));
			CX_CarSetAccel(car, 0);
			CX_Update(0.02f);
			CX_CarGetEngineTurboParams(car, out _, out cur, out blowoff);
			// Letting off drops boost to 0 and reports the held 0.6 as blowoff.
			Assert.Equal((0f, 0.6f), (cur, blowoff));
			// The peak comes from the curve samples until CX_CarSetEngineMaxTorque overrides it.
			Assert.Equal((300f, 4000f), (CX_CarGetEngineMaxTorque(car), CX_CarGetEngineRPMAtMaxTorque(car)));
			CX_CarSetEngineMaxTorque(car, 250, 3500);
			Assert.Equal((250f, 3500f), (CX_CarGetEngineMaxTorque(car), CX_CarGetEngineRPMAtMaxTorque(car)));
			CX_CarSetEngineBrakeTorqueRatio(car, 0.2f);
			CX_CarSetEngineInertiaRatio(car, 1.5f);
			Assert.Equal((0.2f, 1.5f), (CX_CarGetEngineBrakeTorqueRatio(car), CX_CarGetEngineInertiaRatio(car)));
			CX_CarShutdownEngine(car);
			Assert.False(CX_CarIsEngineWorks(car));
			// Shutdown zeroes rpm at once, with no step.
			Assert.Equal(0, CX_CarGetRPM(car));
		}

		[Fact]
		public void EngineStallsBelowCutRpmGivesNoTorqueAtTheLimiterAndStopsWithTheIgnition()
		{
			Start();
			CX_CarSetAccel(car, 1);
			CX_CarSetRPM(car, 6000);
			CX_Update(0.02f);
			// 6000 is the rev limiter, where torque is 0 even at full throttle.
			Assert.Equal(0, CX_CarGetEngineCurTorque(car));
			CX_CarSetRPM(car, 400);
			CX_Update(0.02f);
			// 400 is below cut rpm 500, so the step stalls the engine.
			Assert.False(CX_CarIsEngineWorks(car));
			Assert.Equal(0, CX_CarGetRPM(car));
			Start();
			CX_CarSetIgnition(car, false);
			CX_Update(0.02f);
			Assert.Equal(0, CX_CarGetRPM(car));
		}

		[Fact]
		public void DriverControls()
		{
			CX_CarSteerAbsolute(car, 0.5f, 30);
			// Absolute steer is input × max angle: 0.5 × 30 = 15°.
			Assert.Equal(15, CX_CarGetSteerAngle(car));
			CX_CarSteerAssistent(car, 1, 30, 0.02f);
			// The assistant moves toward 30°, but one 0.02 s step does not reach it.
			Assert.InRange(CX_CarGetSteerAngle(car), 15.1f, 29.9f);
			CX_CarSetClutch(car, 0.3f);
			CX_CarSetBrake(car, 0.4f);
			CX_CarSetHandBrake(car, 1);
			Assert.Equal((0.3f, 0.4f, 1f), (CX_CarGetClutch(car), CX_CarGetBrake(car), CX_CarGetHandBrake(car)));
			Assert.True(CX_CarGetAutoClutch(car));
			CX_CarSetGear(car, 2);
			CX_CarGearUp(car);
			Assert.Equal(3, CX_CarGetGear(car));
			CX_CarGearUp(car);
			// Gear 3 is the top with NumGears 3, so another GearUp has no effect; GearDown from 0
			// stops at −1.
			Assert.Equal(3, CX_CarGetGear(car));
			CX_CarSetGear(car, 0);
			CX_CarGearDown(car);
			CX_CarGearDown(car);
			Assert.Equal(-1, CX_CarGetGear(car));
			// With no shifting delay set, these shifts apply at once and none stays pending.
			Assert.False(CX_CarIsShifting(car));
		}

		[Fact]
		public void ShiftStaysPendingForItsDelay()
		{
			CX_CarSetGearShiftingDelay(car, 0.3f);
			CX_CarSetGear(car, 1);
			CX_CarGearUp(car);
			Assert.True(CX_CarIsShifting(car));
			CX_Update(0.2f);
			// 0.2 s is short of the 0.3 s delay, so the gear is still 1; after 0.4 s it is 2.
			Assert.True(CX_CarIsShifting(car));
			Assert.Equal(1, CX_CarGetGear(car));
			CX_Update(0.2f);
			Assert.False(CX_CarIsShifting(car));
			Assert.Equal(2, CX_CarGetGear(car));
			CX_CarGearUp(car);
			// Reset cancels the pending shift and returns to neutral 0.
			CX_CarResetTransmission(car);
			Assert.False(CX_CarIsShifting(car));
			Assert.Equal(0, CX_CarGetGear(car));
		}

		[Fact]
		public void StepDrivesTurnsAndTowsATrailer()
		{
			IntPtr trailer = CX_CreateCar();
			// Hitch points at −2.5 on the car and +1.5 on the trailer put the trailer body 4 m
			// behind along z.
			var joint = new TrailerJoint { trailer = trailer, carPoint = new Vector3(0, 0, -2.5f), trailerPoint = new Vector3(0, 0, 1.5f) };
			// The trailer is never given to CX_AddCar, yet the step moves it through the joint.
			CX_CarSetTrailerJoint(car, ref joint);
			Start();
			CX_CarSetGear(car, 1);
			CX_CarSetAccel(car, 1);
			Drive(1);
			float speed = CX_CarGetSpeedMPS(car);
			Assert.InRange(speed, 1, 20);
			Assert.Equal(speed * 3.6f, CX_CarGetSpeedKMH(car), 3);
			Assert.Equal(speed * 2.23694f, CX_CarGetSpeedMPH(car), 3);
			Assert.True(CX_CarGetLongAccel(car) > 0);
			CX_CarGetVelocity(car, out Vector3 vel);
			Assert.Equal(speed, vel.z, 4);
			CX_CarGetTotals(car, out Vector3 fdt, out _);
			// The first total is force × dt: 1000 kg × longAccel × 0.02 s.
			Assert.Equal(1000 * CX_CarGetLongAccel(car) * 0.02f, fdt.z, 1);
			var body = new RigidBodyDesc();
			CX_CarGetRigidBody(car, ref body);
			Assert.True(body.position.z > 1);
			var towed = new RigidBodyDesc();
			CX_CarGetRigidBody(trailer, ref towed);
			Assert.Equal(body.position.z - 4, towed.position.z, 4);
			Assert.Equal(vel.z, towed.velocity.z);
			CX_CarSteerAbsolute(car, 1, 10);
			CX_Update(0.02f);
			CX_CarGetAngularVelocity(car, out Vector3 w);
			speed = CX_CarGetSpeedMPS(car);
			// The yaw rate is v·tan(10°)/2.5, the single-track relation with the wheelbase.
			Assert.Equal(speed * (float)Math.Tan(10 * Math.PI / 180) / wheelbase, w.y, 4);
			Assert.Equal(speed * w.y, CX_CarGetSideAccel(car), 3);
			// Side acceleration is v·ω, and angular acceleration is ω/0.02 because yaw was zero
			// before this step.
			Assert.Equal(w.y / 0.02f, CX_CarGetAngAccel(car), 2);
			Assert.Equal(0, CX_CarGetVertAccel(car) + CX_CarGetSteerAlignMom(car));
			CX_DestroyCar(trailer);
		}

		[Fact]
		public void BrakingStopsWithoutReversing()
		{
			var body = new RigidBodyDesc { mass = 1000, rotation = new Quaternion { w = 1 }, velocity = new Vector3(0, 0, 3) };
			CX_CarSetRigidBody(car, ref body);
			CX_CarSetBrake(car, 1);
			Drive(1);
			CX_CarGetVelocity(car, out Vector3 vel);
			// Braking from 3 m/s ends at exactly 0 and does not reverse.
			Assert.Equal(0, vel.z);
			Assert.Equal(0, CX_CarGetSpeedMPS(car));
		}

		[Fact]
		public void WheelStateAfterAStep()
		{
			IntPtr wheel = CX_CarGetWheel(car, 2);
			// Wheel 2's top is (−0.8, 0, −1.2) with the body at y 0. A hit at −0.45 is 0.45 down,
			// and less radius 0.3 leaves 0.15 of the 0.2 spring, so the compression is 0.05.
			var hit = new RayTraceInfo { target = new Vector3(-0.8f, -0.45f, -1.2f), normal = new Vector3(0, 1, 0) };
			// The hit is given once, before Start, and the later steps keep this contact.
			CX_WheelSetRayTraceRes(wheel, true, ref hit);
			Start();
			Assert.NotEqual(0, CX_WheelIsStaticMode(wheel));
			CX_CarSetGear(car, 1);
			CX_CarSetAccel(car, 1);
			Drive(1);
			float speed = CX_CarGetSpeedMPS(car);
			Assert.Equal(0, CX_WheelIsStaticMode(wheel));
			// Rolling without slip gives ω = v / 0.3.
			Assert.Equal(speed / radius, CX_WheelGetW(wheel), 3);
			Assert.Equal(CX_WheelGetW(wheel), CX_WheelGetW0(wheel));
			CX_WheelGetLongForce(wheel, out Vector3 f);
			// Each of the four wheels carries a quarter of mass × longAccel.
			Assert.Equal(1000 * CX_CarGetLongAccel(car) / 4, f.z, 0);
			CX_WheelGetVertForce(wheel, out f);
			// Spring force is 30000 × 0.05 = 1500 N; wheel 0 has no contact and gets none.
			Assert.Equal(30000 * 0.05f, f.y, 1);
			CX_WheelGetVertForce(CX_CarGetWheel(car, 0), out f);
			Assert.Equal(0, f.y);
			float roll = CX_WheelGetRollAngle(wheel);
			CX_UpdateWheels(0.01f);
			// Another 0.01 s adds ω·dt, converted to degrees, to the roll, wrapped at 360.
			Assert.Equal((roll + speed / radius * 0.01f * 180 / (float)Math.PI) % 360, CX_WheelGetRollAngle(wheel), 2);
			CX_WheelGetLatForce(wheel, out f);
			CX_WheelGetSmokeVel(wheel, out Vector3 smoke);
			Assert.Equal((0f, 0f), (f.x, smoke.y));
			Assert.False(CX_WheelGetSmoke(wheel));
			Assert.Equal(0, CX_WheelGetSA(wheel) + CX_WheelGetSR(wheel) + CX_WheelGetSkidVolume(wheel) + CX_WheelGetAlignMom(wheel));
		}

		[Fact]
		public void PerformanceCalculations()
		{
			CX_CarGetDynoGraphAtRPM(car, 4000, out float tq, out float wtq, out float hp, out float whp);
			// At 4000 rpm the dyno gives the 300 Nm peak, with 0.9 of it at the wheels; power is
			// torque × rpm / 7023.5.
			Assert.Equal((300f, 300 * (1 - loss)), (tq, wtq));
			Assert.Equal(300 * 4000 / 7023.5f, hp, 3);
			Assert.Equal(hp * (1 - loss), whp, 3);
			CX_CarGetDynoGraphAtRPM(car, 6000, out tq, out _, out _, out _);
			Assert.Equal(0, tq);
			CX_CarCalcMaxPowerMaxTorque(car, out float maxHp, out float maxHpRpm, out float maxTq, out float maxTqRpm);
			Assert.Equal((300f, 4000f), (maxTq, maxTqRpm));
			// Above 4000, power ∝ (400 − rpm/40)·rpm still rises until 8000, so below the limiter
			// the maximum lies just under 6000.
			Assert.InRange(maxHpRpm, 5900, 6000);
			Assert.Equal(Torque(maxHpRpm) * maxHpRpm / 7023.5f, maxHp, 2);
			// The limiter speed in top gear: 6000 rpm = 628.3 rad/s, / (1.4 × 4) = 112.2 rad/s, ×
			// 0.3 m = 33.7 m/s.
			float atLimiter = 6000 * (float)Math.PI / 30 * radius / (1.4f * 4);
			Assert.InRange(CX_CarCalcTopSpeed(car), atLimiter - 0.1f, atLimiter);
			CX_CarSetAeroCx(car, 1);
			CX_CarSetAeroSx(car, 8);
			float top = CX_CarCalcTopSpeed(car);
			Assert.InRange(top, 10, atLimiter - 0.5f);
			float t = CX_CarCalcAccelTime(car, 0, 20);
			Assert.InRange(t, 1, 30);
			Assert.True(CX_CarCalcAccelTime(car, 0, 10) < t);
			// A target above top speed cannot be reached, and the call returns a negative time.
			Assert.True(CX_CarCalcAccelTime(car, 0, top + 1) < 0);
			var gravity = new Vector3(0, -5, 0);
			CX_SetGravity(ref gravity);
			Vector3 front = new Vector3(0, 0, 1), right = new Vector3(1, 0, 0), accel = new Vector3(3, 0, -2);
			CX_CarCalcMaxAccel(car, 1, 0, ref front, ref right, ref accel, out float driveEng, out float driveTyre,
				out float brakeBr, out float brakeTyre, out float side, out float sideMax, out float extFront, out float vmax);
			// Gravity goes back right after the call, before any assert can fail and leave −5 for
			// later tests.
			gravity.y = -9.81f;
			CX_SetGravity(ref gravity);
			// Gear 1 gives 200 Nm × 3 × 4 × 0.9 / 0.3 m / 1000 kg = 7.2 m/s².
			Assert.Equal(Torque(1000) * 3 * 4 * (1 - loss) / radius / 1000, driveEng, 3);
			// The three tyre limits equal the gravity magnitude 5.
			Assert.Equal((5f, 5f, 5f), (driveTyre, brakeTyre, sideMax));
			// Brake torque gives 2000 / 0.3 / 1000 = 6.67 m/s².
			Assert.Equal(2000 / radius / 1000, brakeBr, 4);
			// Side and front come from accel (3, 0, −2) taken along right and front.
			Assert.Equal((3f, -2f), (side, extFront));
			// Gear 1 at 6000 rpm gives 628.3 / 12 × 0.3 = 15.7 m/s; vmax lies within 10% below it.
			Assert.InRange(vmax, 0.9f * 6000 * (float)Math.PI / 30 * radius / 12, 6000 * (float)Math.PI / 30 * radius / 12);
			CX_CarSetGearBoxUpLimitRPM(car, 5000);
			CX_CarSetGearBoxDownLimitRPM(car, 2000);
			// perMps is engine rpm per m/s for ratio 1 with final drive 4, so speed = rpm /
			// (perMps × ratio).
			float perMps = 30 / (float)Math.PI / radius * 4;
			// 5500 rpm in gear 1 is over the 5000 up limit, so the answer is 2. 1500 rpm in gear 3
			// is under the 2000 down limit, so it is also 2. 3000 rpm in gear 2 is inside the
			// band, so gear 2 stays.
			Assert.Equal(2, CX_CarGetOptimalGear(car, 5500 / (perMps * 3), 0, 1));
			Assert.Equal(2, CX_CarGetOptimalGear(car, 1500 / (perMps * 1.4f), 0, 3));
			Assert.Equal(2, CX_CarGetOptimalGear(car, 3000 / (perMps * 2), 0, 2));
		}

		[Fact]
		public void EveryDeclarationResolvesInTheShippedLibrary()
		{
			// Each public static DllImport method must resolve to an export under its EntryPoint,
			// or under its method name when no EntryPoint is set.
			IntPtr lib = NativeLibrary.Load(NativeAPI.pluginName, typeof(NativeAPI).Assembly, null);
			foreach (MethodInfo m in typeof(NativeAPI).GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				var import = m.GetCustomAttribute<DllImportAttribute>();
				if (import != null) Assert.True(NativeLibrary.TryGetExport(lib, import.EntryPoint ?? m.Name, out _), m.Name);
			}
		}
	}
}
