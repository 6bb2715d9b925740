/*
 * These tests check that engine-wide settings and per-object setup reach the native side and read
 * back. They also cover lifetimes: cars, their wheel slots and materials are created and
 * destroyed, and a step only touches cars added with CX_AddCar. The clutch-map test checks
 * interpolation between samples, clamping beyond them, and that only Finalize publishes samples.
 * Unset fields are expected to read 0 or false.
 */
using System;
using PelvaLix.Internal;
using UnityEngine;
using Xunit;
using static PelvaLix.Internal.NativeAPI;

// The native engine keeps one simulation for the process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelvaLix.Tests
{
	public class SetupTests
	{
		[Fact]
		public void EngineWideSettingsReadBack()
		{
			// These checks set the least that the other tests rely on, such as four wheels.
			Assert.True(CX_GetMaxNumberOfWheels() >= 4);
			Assert.True(CX_GetMaxNumberOfGears() > 1);
			Assert.True(CX_GetMaxNumberOfTorqueCurveSamples() > 1);
			Assert.True(CX_GetMaxNumberOfClutchCurveSamples() > 1);
			int val = 0;
			// A return of 0 means the id was accepted, and the get passes the stored value back
			// through the ref.
			Assert.Equal(0, CX_SetParamInt(3, 42));
			Assert.Equal(0, CX_GetParamInt(3, ref val));
			Assert.Equal(42, val);
			var gravity = new Vector3(0, -9.81f, 0);
			CX_SetGravity(ref gravity);
			CX_SetExtendedMode(true);
			Assert.True(CX_GetExtendedMode());
			CX_SetJointIterationCount(7);
			Assert.Equal(7, CX_GetJointIterationCount());
			CX_SetDriftMode(true);
			Assert.True(CX_IsDriftMode());
			CX_SetDriftMode(false);
			Assert.False(CX_IsDriftMode());
			CX_SetThreadsNum(2);
			Assert.Equal(2, CX_GetThreadsNum());
		}

		[Fact]
		public void ParamChannelRefusesUnknownIdAndLeavesValue()
		{
			int val = 5;
			// Unknown ids return non-zero, and the failed get leaves val at 5.
			Assert.NotEqual(0, CX_SetParamInt(100000, 1));
			Assert.NotEqual(0, CX_GetParamInt(-1, ref val));
			Assert.Equal(5, val);
		}

		[Fact]
		public void CarsAndMaterialsLiveAndTheStepWalksOnlyAddedCars()
		{
			IntPtr car = CX_CreateCar();
			int max = CX_GetMaxNumberOfWheels();
			Assert.NotEqual(IntPtr.Zero, CX_CarGetWheel(car, 0));
			// Each slot has its own handle; index max and index −1 fall outside and give
			// IntPtr.Zero.
			Assert.NotEqual(CX_CarGetWheel(car, 0), CX_CarGetWheel(car, max - 1));
			Assert.Equal(IntPtr.Zero, CX_CarGetWheel(car, max));
			Assert.Equal(IntPtr.Zero, CX_CarGetWheel(car, -1));
			// A step stops the rpm of a car with its ignition off, but only of a car in the simulation.
			CX_AddCar(car);
			CX_CarSetRPM(car, 1000);
			CX_Update(0.02f);
			// The step zeroes rpm because this added car's ignition is off.
			Assert.Equal(0, CX_CarGetRPM(car));
			CX_RemoveCar(car);
			CX_CarSetRPM(car, 1000);
			CX_Update(0.02f);
			// Once removed, the car is untouched by the step and keeps 1000.
			Assert.Equal(1000, CX_CarGetRPM(car));
			CX_DestroyCar(car);
			IntPtr material = CX_CreateMaterial();
			Assert.NotEqual(IntPtr.Zero, material);
			CX_DestroyMaterial(material);
		}

		[Fact]
		public void WheelSetupReadsBackAndWidthComesFromItsAxle()
		{
			IntPtr car = CX_CreateCar();
			IntPtr wheel = CX_CarGetWheel(car, 3);
			CX_WheelSetEnable(wheel, true);
			Assert.True(CX_WheelIsEnabled(wheel));
			CX_WheelSetRadius(wheel, 0.33f);
			Assert.Equal(0.33f, CX_WheelGetRadius(wheel));
			CX_WheelSetLeftHanded(wheel, true);
			Assert.True(CX_WheelGetLeftHanded(wheel));
			var top = new Vector3(0.8f, 0.1f, -1.2f);
			CX_WheelSetTopPos(wheel, ref top);
			CX_WheelGetTopPos(wheel, out Vector3 back);
			Assert.Equal((0.8f, 0.1f, -1.2f), (back.x, back.y, back.z));
			CX_CarSetRear(car, 2, 3);
			CX_CarSetRearTyreType(car, 1, 0.245f, 0.4f);
			CX_CarSetFrontTyreType(car, 1, 0.205f, 0.55f);
			// Width comes from the axle's tyre type. Wheel 3 is on the rear axle, so it reads
			// 0.245. Wheel 0 is on no axle, so it reads 0.
			Assert.Equal(0.245f, CX_WheelGetWidth(wheel));
			Assert.Equal(0, CX_WheelGetWidth(CX_CarGetWheel(car, 0)));
			CX_DestroyCar(car);
		}

		[Fact]
		public void AxlesTyresAndChassisReadBack()
		{
			IntPtr car = CX_CreateCar();
			CX_CarSetFront(car, 0, 1);
			CX_CarSetRear2(car, 6, 7);
			CX_CarGetFront(car, out int left, out int right);
			Assert.Equal((0, 1), (left, right));
			CX_CarGetRear2(car, out left, out right);
			Assert.Equal((6, 7), (left, right));
			CX_CarSetRear1TyreType(car, 2, 0.3f, 0.45f);
			Assert.Equal((2, 0.3f, 0.45f), (CX_CarGetRear1TyreType(car), CX_CarGetRear1TyreWidth(car), CX_CarGetRear1TyreProfile(car)));
			// Rear2 never got a tyre type, so its width reads 0, as do the front stabiliser and TC
			// left unset.
			Assert.Equal(0, CX_CarGetRear2TyreWidth(car));
			CX_CarSetRearStabSpringCoef(car, 9000);
			CX_CarSetFrontSuspensionType(car, 2);
			CX_CarSetABS(car, true);
			CX_CarSetAeroRearDownforce(car, 1.1f);
			Assert.Equal(9000, CX_CarGetRearStabSpringCoef(car));
			Assert.Equal(0, CX_CarGetFrontStabSpringCoef(car));
			Assert.Equal(2, CX_CarGetFrontSuspensionType(car));
			Assert.True(CX_CarGetABS(car));
			Assert.False(CX_CarGetTC(car));
			Assert.Equal(1.1f, CX_CarGetAeroRearDownforce(car));
			CX_DestroyCar(car);
		}

		[Fact]
		public void GearboxSetupAndClutchCurve()
		{
			IntPtr car = CX_CreateCar();
			CX_CarSetNumGears(car, 5);
			CX_CarSetGearRatio(car, 2, 2.1f);
			CX_CarSetFinaldrive(car, 3.9f);
			CX_CarSetGearShifting(car, 1);
			Assert.Equal(5, CX_CarGetNumGears(car));
			Assert.Equal(2.1f, CX_CarGetGearRatio(car, 2));
			// Gear 3's ratio was never set, so it reads 0.
			Assert.Equal(0, CX_CarGetGearRatio(car, 3));
			Assert.Equal(3.9f, CX_CarGetFinaldrive(car));
			Assert.Equal(1, CX_CarGetGearShifting(car));
			CX_CarSetClutchMapCurveNumSamples(car, 3);
			CX_CarSetClutchMapCurveSample(car, 0, 0, 0);
			CX_CarSetClutchMapCurveSample(car, 1, 0.5f, 0.2f);
			CX_CarSetClutchMapCurveSample(car, 2, 1, 1);
			CX_CarSetClutchMapCurveFinalize(car);
			// Between samples the map is linear. 0.25 is halfway from 0 to 0.2, which gives 0.1.
			// 0.75 is halfway from 0.2 to 1, which gives 0.6.
			Assert.Equal(0.1f, CX_CarGetClutchMap(car, 0.25f), 5);
			Assert.Equal(0.6f, CX_CarGetClutchMap(car, 0.75f), 5);
			// Beyond its samples the curve holds its end values; a sample after Finalize waits for the next.
			Assert.Equal(1, CX_CarGetClutchMap(car, 3));
			Assert.Equal(0, CX_CarGetClutchMap(car, -1));
			CX_CarSetClutchMapCurveSample(car, 1, 0.5f, 0.8f);
			Assert.Equal(0.2f, CX_CarGetClutchMap(car, 0.5f), 5);
			CX_CarSetGear(car, 3);
			CX_CarResetTransmission(car);
			// Reset drops the set gear back to neutral 0.
			Assert.Equal(0, CX_CarGetGear(car));
			CX_DestroyCar(car);
		}

		[Fact]
		public void MaterialSetupReadsBack()
		{
			IntPtr material = CX_CreateMaterial();
			CX_MaterialSetType(material, 4);
			CX_MaterialSetWheelRollFric(material, 0.015f);
			CX_MaterialSetBumpMax(material, 0.02f);
			Assert.Equal(4, CX_MaterialGetType(material));
			Assert.Equal(0.015f, CX_MaterialGetWheelRollFric(material));
			Assert.Equal(0.02f, CX_MaterialGetBumpMax(material));
			// Bump min was never set, so it reads 0.
			Assert.Equal(0, CX_MaterialGetBumpMin(material));
			CX_DestroyMaterial(material);
		}
	}
}
