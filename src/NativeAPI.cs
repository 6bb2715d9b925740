/*
 * Declares the managed side of a native vehicle physics library as a flat set of static P/Invoke
 * entry points, all bound to the single library name held in pluginName. Cars, wheels and
 * materials never become managed objects. The native side hands back IntPtr handles, and the car,
 * wheel and material calls take such a handle as their first argument p. Calls with no handle read
 * or set engine-wide parameters and run the per-step update with a dt. Values cross the boundary
 * by default marshaling: numbers by value, Unity vector, quaternion, plane and matrix structs by
 * pointer through ref and out, and bool as a 4-byte integer.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace PelvaLix.Internal
{
	/// <summary>
	/// Carries no instance state, only extern declarations, one constant and one nested struct.
	/// With no access modifier a top-level class is internal, so these raw handle calls are
	/// reachable only from inside this assembly.
	/// </summary>
	class NativeAPI
	{
		/// <summary>
		/// This is a const because DllImport attribute arguments must be compile-time constants.
		/// The runtime loader adds the platform's prefix and extension when it searches, for
		/// example libNativePelvaLix.so on Linux or NativePelvaLix.dll on Windows, so the name
		/// carries neither.
		/// </summary>
		public const string pluginName = "NativePelvaLix";

		//---------------------------------------------------------------------------
		// Общие методы движка
		/// <summary>
		/// The CX_GetMaxNumber* queries report the native fixed capacities. Wheel indices, gear
		/// numbers and curve sample counts passed in later calls are expected to stay within these
		/// limits.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_GetMaxNumberOfWheels();
		[DllImport(pluginName)]
		public static extern int CX_GetMaxNumberOfGears();
		[DllImport(pluginName)]
		public static extern int CX_GetMaxNumberOfTorqueCurveSamples();
		[DllImport(pluginName)]
		public static extern int CX_GetMaxNumberOfClutchCurveSamples();

		/// <summary>
		/// The returned IntPtr has no SafeHandle or finalizer around it, so the garbage collector
		/// never releases it. Whoever calls this owns the value and must pass it on to
		/// CX_DestroyCar. After that call the same IntPtr is still a nonzero number, so managed
		/// code cannot tell a stale handle from a live one.
		/// </summary>
		[DllImport(pluginName)]
		public static extern System.IntPtr CX_CreateCar();
		[DllImport(pluginName)]
		public static extern void CX_DestroyCar(System.IntPtr p);
		/// <summary>
		/// Adding and removing are separate entry points from creating and destroying, although all
		/// four take the same IntPtr. A lifetime change needs to keep the Create/Add and
		/// Remove/Destroy pairs in step for each handle.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_AddCar(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_RemoveCar(System.IntPtr p);
		/// <summary>
		/// Material handles are plain IntPtr values, the same type as car and wheel handles. The
		/// compiler cannot catch a car handle passed where a material is expected, so the variable
		/// names are the only guard.
		/// </summary>
		[DllImport(pluginName)]
		public static extern System.IntPtr CX_CreateMaterial();
		[DllImport(pluginName)]
		public static extern void CX_DestroyMaterial(System.IntPtr p);

		/// <summary>
		/// par is an untyped int key with no enum on this side, so any integer reaches native code
		/// unchanged. The int result is separate from the value itself.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_SetParamInt(int par, int val);
		/// <summary>
		/// val is passed by ref, so the native side receives the caller's current value and may
		/// overwrite it. The parameter comes back through val, not through the int return. C#
		/// requires val to be assigned before the call.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_GetParamInt(int par, ref int val);

		// Запуск обновления физической модели
		[DllImport(pluginName)]
		public static extern void CX_Update(float dt);
		/// <summary>
		/// Like CX_Update just above, this takes only a float dt and no car handle, so it cannot be
		/// aimed at a single car. The per-car wheel update declared further down takes a handle and
		/// a car matrix instead.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_UpdateWheels(float dt);

		/// <summary>
		/// The vector goes by ref as a pointer to the caller's three floats. Because ref needs an
		/// assignable variable, a property such as Physics.gravity must first be copied into a
		/// local before it can be passed.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_SetGravity(ref Vector3 grav);

		/// <summary>
		/// Without MarshalAs, a bool parameter is marshaled as a 4-byte Win32 BOOL (0 or 1). The
		/// native function must declare a 32-bit integer here, not a 1-byte bool.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_SetExtendedMode(bool ext);
		/// <summary>
		/// The return value is read as a 4-byte integer and any nonzero value becomes true. A
		/// native function that sets only the low byte would leave the rest undefined, so it must
		/// return a full 32-bit value.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_GetExtendedMode();

		/// <summary>
		/// The count is passed through as is. Zero or negative values get no managed check or clamp
		/// before they reach native code.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_SetJointIterationCount(int iterationCount);
		[DllImport(pluginName)]
		public static extern int CX_GetJointIterationCount();
		
		// Установка режима дрифта
		[DllImport(pluginName)]
		public static extern void CX_SetDriftMode(bool driftMode);
		[DllImport(pluginName)]
		public static extern bool CX_IsDriftMode();

		/// <summary>
		/// Same pattern as the other int setters here: nothing on this side bounds threadsNum, so
		/// any validation or clamping happens natively or not at all.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_SetThreadsNum(int threadsNum);
		[DllImport(pluginName)]
		public static extern int CX_GetThreadsNum();

		//---------------------------------------------------------------------------
		// Методы колеса
		[DllImport(pluginName)]
		public static extern void CX_WheelSetEnable(System.IntPtr p, bool enable);
		/// <summary>
		/// Every CX_Wheel* call takes the IntPtr that CX_CarGetWheel returns for an index, not the
		/// car handle itself. Both are IntPtr, so passing a car handle here by mistake compiles.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_WheelIsEnabled(System.IntPtr p);
		
		/// <summary>
		/// Friction and roll friction are per-wheel floats passed by value. The material calls
		/// further down have matching multiplier and roll-friction setters; how native code
		/// combines the two is not visible here.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelSetFrictionMultiplier(System.IntPtr p, float mult);		
		[DllImport(pluginName)]
		public static extern float CX_WheelGetFrictionMultiplier(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_WheelSetAddRollFriction(System.IntPtr p, float fric);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetAddRollFriction(System.IntPtr p);

		/// <summary>
		/// Toe-in, camber and caster are plain floats whose units the native side defines. Nothing
		/// here converts to or from Unity's degree-based angles, so callers must pass values in the
		/// native unit.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelSetToeIn(System.IntPtr p, float toeIn);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetToeIn(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_WheelSetCamber(System.IntPtr p, float camber);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetCamber(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_WheelSetCaster(System.IntPtr p, float caster);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetCaster(System.IntPtr p);
		
		/// <summary>
		/// This extra steer angle is a per-wheel float. It sits apart from the car-level steering
		/// calls, which take the car handle rather than a wheel.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelSetAddSteerAngle(System.IntPtr p, float ang);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetAddSteerAngle(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_WheelSetDeformOffset(System.IntPtr p, float deformOffset);	
		[DllImport(pluginName)]
		public static extern float CX_WheelGetDeformOffset(System.IntPtr p);	

		[DllImport(pluginName)]
		public static extern void CX_WheelSetDeformAngle(System.IntPtr p, float deformAngle);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetDeformAngle(System.IntPtr p);

		/// <summary>
		/// The setter takes ref and the getter takes out. Both pass a pointer to the caller's
		/// Vector3, so the setter also needs a local variable rather than a property.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelSetTopPos(System.IntPtr p, ref Vector3 pos);
		/// <summary>
		/// out lets the native side write straight into the caller's Vector3. C# treats the
		/// variable as assigned after the call whatever the native code actually wrote.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelGetTopPos(System.IntPtr p, out Vector3 pos);
		
		[DllImport(pluginName)]
		public static extern void CX_WheelSetRadius(System.IntPtr p, float radius);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetRadius(System.IntPtr p);
		/// <summary>
		/// Width has no setter here. It reads back the tyre width that the car's tyre type call set
		/// for the wheel's axle.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_WheelGetWidth(System.IntPtr p);
		
		/// <summary>
		/// Mass, tyre pressure, roll angle and spring length are independent float pairs. Each Set
		/// has a Get of the same name that reads the value back by handle.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelSetMass(System.IntPtr p, float mass);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetMass(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_WheelSetTyrePressure(System.IntPtr p, float pressure);		
		[DllImport(pluginName)]
		public static extern float CX_WheelGetTyrePressure(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_WheelSetRollAngle(System.IntPtr p, float ang);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetRollAngle(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_WheelSetMaxSpringLen(System.IntPtr p, float len);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetMaxSpringLen(System.IntPtr p);
		
		/// <summary>
		/// Spring and absorb coefficients are single floats. The four bump and rebound values below
		/// split damping further, and their setters and getters are declared in separate groups
		/// while still pairing by name.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelSetSpringCoef(System.IntPtr p, float coef);	
		[DllImport(pluginName)]
		public static extern float CX_WheelGetSpringCoef(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_WheelSetAbsorbCoef(System.IntPtr p, float coef);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetAbsorbCoef(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_WheelSetSlowBump(System.IntPtr p, float c);
		[DllImport(pluginName)]
		public static extern void CX_WheelSetFastBump(System.IntPtr p, float c);	
		[DllImport(pluginName)]
		public static extern void CX_WheelSetSlowRebound(System.IntPtr p, float c);
		[DllImport(pluginName)]
		public static extern void CX_WheelSetFastRebound(System.IntPtr p, float c);
		
		[DllImport(pluginName)]
		public static extern float CX_WheelGetSlowBump(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetFastBump(System.IntPtr p);		
		[DllImport(pluginName)]
		public static extern float CX_WheelGetSlowRebound(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetFastRebound(System.IntPtr p);
		
		/// <summary>
		/// Handedness crosses the boundary as a 4-byte BOOL in both directions, like the other bool
		/// members declared without MarshalAs.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelSetLeftHanded(System.IntPtr p, bool isLeft);
		[DllImport(pluginName)]
		public static extern bool CX_WheelGetLeftHanded(System.IntPtr p);
		
		/// <summary>
		/// Matrix4x4 is sixteen blittable floats in Unity's field order m00, m10, m20, m30, m01 and
		/// so on, column by column. The native side must write in that order or the caller reads a
		/// transposed matrix.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelGetMatrix(System.IntPtr p, out Matrix4x4 m);
		/// <summary>
		/// The local-space matrix and the position and rotation call below are separate boundary
		/// crossings. Reading both in one frame costs two calls and can repeat the same transform
		/// in two forms.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelGetLocalMatrix(System.IntPtr p, out Matrix4x4 m);
		/// <summary>
		/// The rotation comes back as a Quaternion of four floats in x, y, z, w order, written
		/// through the out pointer next to the position.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelGetLocalPositionAndRotation(System.IntPtr p, out Vector3 pos, out Quaternion rot);

		[DllImport(pluginName)]
		public static extern float CX_WheelGetW(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetW0(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern float CX_WheelGetSkidVolume(System.IntPtr p);	
		[DllImport(pluginName)]
		public static extern float CX_WheelGetSAVol(System.IntPtr p);	
		[DllImport(pluginName)]
		public static extern float CX_WheelGetSRVol(System.IntPtr p);	
		
		/// <summary>
		/// Reading smoke state and smoke velocity takes two calls. The velocity is written into an
		/// out Vector3 whether or not the bool call returned true.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_WheelGetSmoke(System.IntPtr p);	
		[DllImport(pluginName)]
		public static extern void CX_WheelGetSmokeVel(System.IntPtr p, out Vector3 vel);	
		
		/// <summary>
		/// Unlike the other Is and Has queries this returns a plain int, not a marshaled bool. C#
		/// will not accept it directly as a condition, so callers must compare it with a value.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_WheelIsStaticMode(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern float CX_WheelGetBestSlipAngle(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetBestSlipRatio(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern float CX_WheelGetSA(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_WheelGetSR(System.IntPtr p);
		
		/// <summary>
		/// A quick bool query for the patch. The fuller patch queries below return the same kind of
		/// bool along with four out vectors.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_WheelHasPatch(System.IntPtr p);
		
		/// <summary>
		/// Four vectors come back through out pointers next to the bool result. The declaration
		/// does not tie the outs to a true result, so read them only together with the returned
		/// bool.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_WheelGetPatch(System.IntPtr p, out Vector3 left, out Vector3 right, out Vector3 cnt, out Vector3 nrm);
		/// <summary>
		/// Same signature as the patch query above, so any code handling one set of four vectors
		/// can be reused for the other.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_WheelGetMarkPatch(System.IntPtr p, out Vector3 left, out Vector3 right, out Vector3 cnt, out Vector3 nrm);
		/// <summary>
		/// Returns the same IntPtr kind as CX_CreateMaterial, so callers can match it against their
		/// own material handles by IntPtr equality. Test it against IntPtr.Zero before passing it
		/// to CX_Material* calls.
		/// </summary>
		[DllImport(pluginName)]
		public static extern System.IntPtr CX_WheelGetPatchMaterial(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern int CX_WheelGetSurfaceType(System.IntPtr p);
		/// <summary>
		/// The bool result and the out int come back together. userData is assigned from C#'s point
		/// of view even when the call returns false.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_WheelGetUserData(System.IntPtr p, out int userData);

		[DllImport(pluginName)]
		public static extern float CX_WheelGetAlignMom(System.IntPtr p);
		/// <summary>
		/// Longitudinal, lateral and vertical forces each take their own call and their own out
		/// Vector3, so reading all three costs three boundary crossings.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelGetLongForce(System.IntPtr p, out Vector3 f);
		[DllImport(pluginName)]
		public static extern void CX_WheelGetLatForce(System.IntPtr p, out Vector3 f);
		[DllImport(pluginName)]
		public static extern void CX_WheelGetVertForce(System.IntPtr p, out Vector3 f);

		/// <summary>
		/// Plane in Unity is a normal Vector3 followed by a float distance, 16 blittable bytes, so
		/// it is written in place just like the three vectors.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_WheelGetDeform(System.IntPtr p, 
			out Vector3 cnt, out Vector3 lat_deform_vec, 
			out Vector3 long_deform_vec, out Plane vert_deform_plane);

		// Быстрый доступ к параметрам текущего патча шины (применяется в кастомных рейтрейсерах)
		[DllImport(pluginName)]
		public static extern bool CX_WheelGetRayTraceInfo(System.IntPtr p, out Vector3 origin, out Vector3 direction, out float maxDistance);

		/// <summary>
		/// Pack = 4 limits field alignment to 4 bytes. On a 64-bit process the offsets are target
		/// 0, normal 12, material 24, dummy 32, userdata 40, tessellate 44, v0 48, worldMatrix 128,
		/// for 192 bytes in all. On 32-bit the two IntPtrs take 4 bytes each, which gives 184. The
		/// native struct must match exactly.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		internal struct RayTraceInfo
		{
			public Vector3 target;
			public Vector3 normal;
			public System.IntPtr material; // CXMaterial
			/// <summary>
			/// This field is IntPtr-sized, so its width, and every offset after it, changes between
			/// 32-bit and 64-bit builds, together with material above.
			/// </summary>
			public System.IntPtr dummy;
			public int userdata;
			/// <summary>
			/// MarshalAs Bool makes this field a 4-byte integer natively. A bool field also makes
			/// the whole struct non-blittable, so the marshaler copies it rather than pinning it.
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)] public bool tessellate;
			public Vector3 v0, v1, v2;
			public Vector3 n0, n1, n2;
			public float u, v;
			/// <summary>
			/// Sixteen floats in Unity's column order. They take the last 64 bytes, at offset 128
			/// on 64-bit or 120 on 32-bit.
			/// </summary>
			public Matrix4x4 worldMatrix;
		};

		/// <summary>
		/// info is non-blittable, so ref copies it into a native buffer before the call and back
		/// into the caller's struct afterwards. Native writes that happen after the call returns
		/// never reach managed code.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_WheelSetRayTraceRes(System.IntPtr p, bool res, ref RayTraceInfo info);

		//---------------------------------------------------------------------------
		// Методы машины
		
		// Расчет тензора инерции для кузова по размерам бокса
		[DllImport(pluginName)]
		public static extern void CX_CarCalcInertia(System.IntPtr p, float mass, float width, float height, float length, out Inertia inertia);

		// Расчет центра масс в локальных координатах
		[DllImport(pluginName)]
		public static extern void CX_CarCalcCenterMassLocalSpace(System.IntPtr p, float right_percent, bool calc_right_cm_from_wheels, float front_percent, bool calc_front_cm_from_wheels, float top_percent, ref Vector3 box_min_loc, ref Vector3 box_max_loc, out Vector3 cm_local);
		
		/// <summary>
		/// i is a plain int with no managed range check. Values outside the wheel count from
		/// CX_GetMaxNumberOfWheels reach native code unchanged.
		/// </summary>
		[DllImport(pluginName)]
		public static extern System.IntPtr CX_CarGetWheel(System.IntPtr p, int i);
		
		[DllImport(pluginName)]
		public static extern void CX_CarSetRigidBody (System.IntPtr p, ref RigidBodyDesc desc);
		/// <summary>
		/// The getter uses ref, not out, so the caller must pass an initialized RigidBodyDesc and
		/// its current contents go into the call before native code fills it.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarGetRigidBody (System.IntPtr p, ref RigidBodyDesc desc);
		
		[DllImport(pluginName)]
		public static extern void CX_CarSetPositionIntegration(System.IntPtr p, bool enable_pos_integration);		
		[DllImport(pluginName)]
		public static extern bool CX_CarGetPositionIntegration(System.IntPtr p);		

		/// <summary>
		/// The bool crosses as a 4-byte BOOL. The getter below returns the value most recently
		/// stored, without caching on the managed side.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetUseDispMap(System.IntPtr p, bool useDispMap);
		[DllImport(pluginName)]
		public static extern bool CX_CarGetUseDispMap(System.IntPtr p);
		
		/// <summary>
		/// The plane goes by ref even when use_plane is false, so callers still need a Plane
		/// variable to pass.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetAlignPlane(System.IntPtr p, ref Plane right_plane, bool use_plane);
		
		/// <summary>
		/// Both vectors come back through out pointers in one call, so the two totals are read
		/// together rather than in two separate queries.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarGetTotals(System.IntPtr p, out Vector3 Fdt, out Vector3 MFdt);

		
		// Количество шагов интегрирования
		[DllImport(pluginName)]		
		public static extern void CX_CarSetIntegrationSteps(System.IntPtr p, int steps);
		/// <summary>
		/// The step count is a plain int with no managed validation.
		/// </summary>
		[DllImport(pluginName)]		
		public static extern int CX_CarGetIntegrationSteps(System.IntPtr p);
		
		// Параметры двигателя и стартера
		[DllImport(pluginName)]
		public static extern void CX_CarSetStarter(System.IntPtr p, float vol);
		[DllImport(pluginName)]
		public static extern float CX_CarGetStarter(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetIgnition(System.IntPtr p, bool ign);
		[DllImport(pluginName)]
		public static extern bool CX_CarGetIgnition(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarShutdownEngine(System.IntPtr p);
		/// <summary>
		/// The cut speed, starter maximum and idle speed further down are independent floats with
		/// their own Set and Get. Nothing here enforces an order between them.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineCutRPM(System.IntPtr p, float rpm);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineCutRPM(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetStarterMaxRPM(System.IntPtr p, float rpm);
		[DllImport(pluginName)]
		public static extern float CX_CarGetStarterMaxRPM(System.IntPtr p);
		/// <summary>
		/// The joint goes by ref, so the caller passes a TrailerJoint variable that native code
		/// reads and may also write back.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetTrailerJoint(System.IntPtr p, ref TrailerJoint joint);
		[DllImport(pluginName)]
		public static extern bool CX_CarIsEngineWorks(System.IntPtr p);
		
		// Активность машины
		[DllImport(pluginName)]
		public static extern void CX_CarSetActive(System.IntPtr p, bool active);
		[DllImport(pluginName)]
		public static extern bool CX_CarGetActive(System.IntPtr p);
		
		// Получение кинетических параметров физической модели
		[DllImport(pluginName)]
		public static extern void CX_CarGetVelocity(System.IntPtr p, out Vector3 vel);
		/// <summary>
		/// Linear and angular velocity each come back through their own out Vector3, so reading
		/// both takes two calls.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarGetAngularVelocity(System.IntPtr p, out Vector3 w);
		/// <summary>
		/// Three unit variants of one speed reading follow. Each is its own native call, so calling
		/// the one in the unit needed avoids extra crossings.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetSpeedKMH(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetSpeedMPH(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetSpeedMPS(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetLongAccel(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetSideAccel(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetVertAccel(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetAngAccel(System.IntPtr p);
		
		// Режимы симуляции
		[DllImport(pluginName)]
		public static extern void CX_CarSetSimModeSimple(System.IntPtr p, bool simple);
		/// <summary>
		/// Simple and traffic modes have separate bool setters and getters, so code that switches
		/// modes must set each flag on its own.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_CarGetSimModeSimple(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetSimModeTraffic(System.IntPtr p, bool traffic);
		[DllImport(pluginName)]
		public static extern bool CX_CarGetSimModeTraffic(System.IntPtr p);

		// Угол поворота руля
		[DllImport(pluginName)]
		public static extern void CX_CarSetSteerAngle(System.IntPtr p, float ang);
		/// <summary>
		/// Reads back the car-level steer angle. The two steering calls below take a frontLock
		/// argument as well as the steering value.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetSteerAngle(System.IntPtr p);
		// Руление с ассистентом
		/// <summary>
		/// Absolute steering bypasses the assistant. The assistant version takes dt, so it smooths
		/// the input over time and should be called once per step.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSteerAssistent(System.IntPtr p, float steer, float frontLock, float dt);
		// Руление без ассистента
		[DllImport(pluginName)]
		public static extern void CX_CarSteerAbsolute(System.IntPtr p, float steer, float frontLock);
		
		// Педаль газа
		[DllImport(pluginName)]
		public static extern void CX_CarSetAccel(System.IntPtr p, float val);
		/// <summary>
		/// Pedal values are floats passed unclamped. Any limit on range is applied by native code,
		/// if at all.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetAccel(System.IntPtr p);
		
		// Сцепление
		[DllImport(pluginName)]
		public static extern void CX_CarSetClutch (System.IntPtr p, float val);
		[DllImport(pluginName)]
		public static extern float CX_CarGetClutch (System.IntPtr p);
		
		// Педаль тормоза
		[DllImport(pluginName)]
		public static extern void CX_CarSetBrake (System.IntPtr p, float val);
		[DllImport(pluginName)]
		public static extern float CX_CarGetBrake (System.IntPtr p);
		
	    // Ручной тормоз
		[DllImport(pluginName)]
		public static extern void CX_CarSetHandBrake (System.IntPtr p, float val);
		[DllImport(pluginName)]
		public static extern float CX_CarGetHandBrake (System.IntPtr p);
		
		//Автоматическое сцепление
		[DllImport(pluginName)]
		public static extern void CX_CarSetAutoClutch (System.IntPtr p, bool val);
		[DllImport(pluginName)]
		public static extern bool CX_CarGetAutoClutch (System.IntPtr p);
		
		// Задание передачи
		[DllImport(pluginName)]
		public static extern void CX_CarSetGear(System.IntPtr p, int n);
		/// <summary>
		/// The gear is a plain int. The up and down calls below change it relative to the current
		/// gear, while the setter takes an absolute number.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_CarGetGear(System.IntPtr p);
		// Переключение вверх и вниз
		[DllImport(pluginName)]
		public static extern void CX_CarGearUp(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarGearDown(System.IntPtr p);
		/// <summary>
		/// Returns a marshaled 4-byte bool that can be polled after a gear up or down call.
		/// </summary>
		[DllImport(pluginName)]
		public static extern bool CX_CarIsShifting(System.IntPtr p);
		
		// Отдельные передаточные числа
		[DllImport(pluginName)]
		public static extern void CX_CarSetGearRatio(System.IntPtr p, int num, float val);
		/// <summary>
		/// num indexes the ratio table as a plain int. It is not checked here against
		/// CX_GetMaxNumberOfGears or the count set with CX_CarSetNumGears.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetGearRatio(System.IntPtr p, int num);
		
		// Главная передача
		[DllImport(pluginName)]
		public static extern void CX_CarSetFinaldrive(System.IntPtr p, float val);
		[DllImport(pluginName)]
		public static extern float CX_CarGetFinaldrive(System.IntPtr p);
		
		// Количество передач
		[DllImport(pluginName)]
		public static extern void CX_CarSetNumGears(System.IntPtr p, int val);
		/// <summary>
		/// The gear count is a plain int. Ratio indices passed elsewhere are not checked against it
		/// on this side.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_CarGetNumGears(System.IntPtr p);
		
		// Параметры переключения КПП
		[DllImport(pluginName)]
		public static extern void CX_CarSetGearBoxUpLimitRPM(System.IntPtr p, float rpm);
		/// <summary>
		/// The upshift and downshift limits are separate floats. Nothing here checks that the down
		/// limit stays below the up limit.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetGearBoxUpLimitRPM(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetGearBoxDownLimitRPM(System.IntPtr p, float rpm);
		[DllImport(pluginName)]
		public static extern float CX_CarGetGearBoxDownLimitRPM(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_CarSetStandingStartRPMDown(System.IntPtr p, float rpm);
		[DllImport(pluginName)]
		public static extern float CX_CarGetStandingStartRPMDown(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetStandingStartRPMUp(System.IntPtr p, float rpm);
		[DllImport(pluginName)]
		public static extern float CX_CarGetStandingStartRPMUp(System.IntPtr p);

		// Тип переключения
		[DllImport(pluginName)]
		public static extern void CX_CarSetGearShifting(System.IntPtr p, int type);
		/// <summary>
		/// The shifting type is an int code with no enum on this side, and it passes through
		/// unchecked.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_CarGetGearShifting(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_CarSetGearShiftingDelay(System.IntPtr p, float delay);
		[DllImport(pluginName)]
		public static extern float CX_CarGetGearShiftingDelay(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetViscoDiffCoef(System.IntPtr p, float coef);
		[DllImport(pluginName)]
		public static extern float CX_CarGetViscoDiffCoef(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern float CX_CarGetDiffLoss(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetDiffLoss(System.IntPtr p, float coef);
		
		[DllImport(pluginName)]
		public static extern float CX_CarGetTransmissionLoss(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetTransmissionLoss(System.IntPtr p, float coef);

		[DllImport(pluginName)]
		public static extern void CX_CarSetGearType(System.IntPtr p, int type); // Тип КПП
		[DllImport(pluginName)]
		public static extern int CX_CarGetGearType(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_CarSetClutchMaxTorque(System.IntPtr p, float torq);
		[DllImport(pluginName)]
		public static extern float CX_CarGetClutchMaxTorque(System.IntPtr p);
		/// <summary>
		/// Unlike the neighbouring getters, this takes an input float and returns a float, so it
		/// returns a value for the point passed in rather than a stored setting.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetClutchMap(System.IntPtr p, float value);
		
		// Кривая сцепления
		[DllImport(pluginName)]
		public static extern void CX_CarSetClutchMapCurveNumSamples(System.IntPtr p, int nsamples);
		/// <summary>
		/// The clutch curve is built in three steps: set the sample count, set samples by index i,
		/// then finalize. Nothing on this side bounds i or nsamples against
		/// CX_GetMaxNumberOfClutchCurveSamples.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetClutchMapCurveSample(System.IntPtr p, int i, float x, float y);
		[DllImport(pluginName)]
		public static extern void CX_CarSetClutchMapCurveFinalize(System.IntPtr p);
		
		// Параметры двигателя
		[DllImport(pluginName)]
		public static extern void CX_CarSetRPM(System.IntPtr p, float rpm);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRPM(System.IntPtr p);
		/// <summary>
		/// Load is a read-only float with no setter, unlike the engine speed pair above it.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetLoad(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineIdleRPM(System.IntPtr p, float rpm);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineIdleRPM(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineRevLimiter(System.IntPtr p, float rev);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineRevLimiter(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineTurboParams(System.IntPtr p, float max_turbo_pressure);
		/// <summary>
		/// The setter takes one float but the getter returns three through out parameters, so two
		/// of the values can only be read, not set.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarGetEngineTurboParams(System.IntPtr p, out float max_turbo_pressure, out float cur_turbo_pressure, out float blowoff);

		/// <summary>
		/// One call returns four out floats for a single rpm. Building a whole graph takes one call
		/// per sample point.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarGetDynoGraphAtRPM(System.IntPtr p, float rpm, out float torq, out float wtorq, out float hp, out float whp);

		/// <summary>
		/// The current gear is passed in and the chosen gear comes back as the int result. The
		/// input gear is not changed.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_CarGetOptimalGear(System.IntPtr p, float vel, float mwDiff, int cur_gear);

		[DllImport(pluginName)]
		public static extern float CX_CarCalcTopSpeed(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_CarCalcMaxPowerMaxTorque(System.IntPtr p, out float max_hp, out float max_hp_rpm, out float max_tq, out float max_tq_rpm);

		[DllImport(pluginName)]
		public static extern float CX_CarCalcAccelTime(System.IntPtr p, float sp1, float sp2);

		/// <summary>
		/// The first three vectors go by ref and need caller variables. The remaining nine results
		/// come back through out floats from one call.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarCalcMaxAccel(System.IntPtr p, int ngear, float vel, ref Vector3 cfront, ref Vector3 cright, ref Vector3 r_accel, out float drag_accel_eng, out float drag_accel_tyre, out float brake_accel_br, out float brake_accel_tyre, out float side_accel, out float side_accel_max, out float ext_accel_front, out float Vmax);

		/// <summary>
		/// This sets a single torque value at one rpm. The three curve calls below set a full
		/// sampled curve through the separate count, sample and finalize steps.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineMaxTorque(System.IntPtr p, float tor, float rpm);
		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineBrakeTorqueRatio(System.IntPtr p, float ratio);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineBrakeTorqueRatio(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineInertiaRatio(System.IntPtr p, float ratio);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineInertiaRatio(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineTorqueCurveNumSamples(System.IntPtr p, int nsamples);
		/// <summary>
		/// i indexes samples as a plain int, with no managed check against
		/// CX_GetMaxNumberOfTorqueCurveSamples or the count set just before.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineTorqueCurveSample(System.IntPtr p, int i, float rpm, float tor);
		[DllImport(pluginName)]
		public static extern void CX_CarSetEngineTorqueCurveFinalize(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineMaxTorque(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineRPMAtMaxTorque(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineCurTorque(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineCurPower(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetEngineCurWHP(System.IntPtr p);

		// Колеса передней и задней осей
		[DllImport(pluginName)]
		public static extern void CX_CarSetFront(System.IntPtr p, int id_left, int id_right);
		/// <summary>
		/// Both wheel ids come back through out ints in one call. The setter takes them as plain
		/// ints, unchecked here against the wheel count.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarGetFront(System.IntPtr p, out int id_left, out int id_right);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear(System.IntPtr p, int id_left, int id_right);
		[DllImport(pluginName)]
		public static extern void CX_CarGetRear(System.IntPtr p, out int id_left, out int id_right);

		// Тип шин и их геометрические параметры
		[DllImport(pluginName)]
		public static extern void CX_CarSetFrontTyreType(System.IntPtr p, int type, float width, float prof);
		/// <summary>
		/// The setter takes type, width and profile together, but they are read back by three
		/// separate getters, for the front axle here and for each other axle below.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_CarGetFrontTyreType(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRearTyreType(System.IntPtr p, int type, float width, float prof);
		[DllImport(pluginName)]
		public static extern int CX_CarGetRearTyreType (System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetFrontTyreProfile(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRearTyreProfile(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetFrontTyreWidth(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRearTyreWidth(System.IntPtr p);
		
		
		/// <summary>
		/// Rear1 and Rear2 mirror the front and rear axle calls one for one: wheel ids, tyre type,
		/// profile, width, stabiliser and suspension each have their own entry points.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear1(System.IntPtr p, int id_left, int id_right);
		[DllImport(pluginName)]
		public static extern void CX_CarGetRear1(System.IntPtr p, out int id_left, out int id_right);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear2(System.IntPtr p, int id_left, int id_right);
		[DllImport(pluginName)]
		public static extern void CX_CarGetRear2(System.IntPtr p, out int id_left, out int id_right);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear1TyreType(System.IntPtr p, int type, float width, float prof);
		[DllImport(pluginName)]
		public static extern int CX_CarGetRear1TyreType (System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear2TyreType(System.IntPtr p, int type, float width, float prof);
		[DllImport(pluginName)]
		public static extern int CX_CarGetRear2TyreType (System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRear1TyreProfile(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRear2TyreProfile(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRear1TyreWidth(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRear2TyreWidth(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern float CX_CarGetSteerAlignMom(System.IntPtr p);
		
		/// <summary>
		/// Each axle's stabiliser coefficient is a separate float pair, so a change to one axle
		/// leaves the others unchanged.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetFrontStabSpringCoef(System.IntPtr p, float coef);
		[DllImport(pluginName)]
		public static extern float CX_CarGetFrontStabSpringCoef(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRearStabSpringCoef(System.IntPtr p, float coef);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRearStabSpringCoef(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear1StabSpringCoef(System.IntPtr p, float coef);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRear1StabSpringCoef(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear2StabSpringCoef(System.IntPtr p, float coef);
		[DllImport(pluginName)]
		public static extern float CX_CarGetRear2StabSpringCoef(System.IntPtr p);

		/// <summary>
		/// Suspension types are int codes with no enum on this side, set and read per axle.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetFrontSuspensionType(System.IntPtr p, int type);
		[DllImport(pluginName)]
		public static extern int CX_CarGetFrontSuspensionType(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRearSuspensionType(System.IntPtr p, int type);
		[DllImport(pluginName)]
		public static extern int CX_CarGetRearSuspensionType(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear1SuspensionType(System.IntPtr p, int type);
		[DllImport(pluginName)]
		public static extern int CX_CarGetRear1SuspensionType(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_CarSetRear2SuspensionType(System.IntPtr p, int type);
		[DllImport(pluginName)]
		public static extern int CX_CarGetRear2SuspensionType(System.IntPtr p);
		
		// Коэффициент Аккермана
		[DllImport(pluginName)]
		public static extern void CX_CarSetAckerman(System.IntPtr p, float val);
		/// <summary>
		/// A single float with no managed range check.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetAckerman(System.IntPtr p);


		// ABS
		[DllImport(pluginName)]
		public static extern void CX_CarSetABS(System.IntPtr p, bool use);
		[DllImport(pluginName)]
		public static extern bool CX_CarGetABS(System.IntPtr p);
		
		// Параметры тормозов
		[DllImport(pluginName)]
		public static extern void CX_CarSetBrakeTorque(System.IntPtr p, float tor);
		[DllImport(pluginName)]
		public static extern float CX_CarGetBrakeTorque(System.IntPtr p);	
		/// <summary>
		/// The front balance is one float. Going by its name fr_perc, the rear share is not passed
		/// separately.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_CarSetBrakeFrontBalance(System.IntPtr p, float fr_perc);
		[DllImport(pluginName)]
		public static extern float CX_CarGetBrakeFrontBalance(System.IntPtr p);
		
		// Антипробуксовочная система
		[DllImport(pluginName)]
		public static extern void CX_CarSetTC(System.IntPtr p, bool use);
		[DllImport(pluginName)]
		public static extern bool CX_CarGetTC(System.IntPtr p);

		// Аэродинамика
		[DllImport(pluginName)]
		public static extern void CX_CarSetAeroCx(System.IntPtr p, float val);		
		/// <summary>
		/// The aero coefficient, area and the two downforce values are independent float pairs.
		/// Each Set call has a Get of the same name.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_CarGetAeroCx(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_CarSetAeroSx(System.IntPtr p, float s);
		[DllImport(pluginName)]
		public static extern float CX_CarGetAeroSx(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_CarSetAeroFrontDownforce(System.IntPtr p, float val);
		[DllImport(pluginName)]
		public static extern float CX_CarGetAeroFrontDownforce(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_CarSetAeroRearDownforce(System.IntPtr p, float val);
		[DllImport(pluginName)]
		public static extern float CX_CarGetAeroRearDownforce(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_CarResetTransmission(System.IntPtr p);		

		//---------------------------------------------------------------------------
		[DllImport(pluginName)]
		public static extern void CX_CarUpdateWheels (System.IntPtr p, ref UnityEngine.Matrix4x4 carMatrix);


		//---------------------------------------------------------------------------
		// Методы материала
		[DllImport(pluginName)]
		public static extern void CX_MaterialSetType(System.IntPtr p, int type);
		/// <summary>
		/// CX_Material* calls take the IntPtr from CX_CreateMaterial. The type is an int code that
		/// passes through unchecked.
		/// </summary>
		[DllImport(pluginName)]
		public static extern int CX_MaterialGetType(System.IntPtr p);
		
		[DllImport(pluginName)]
		public static extern void CX_MaterialSetFrictionMultiplier(System.IntPtr p, float mult);
		/// <summary>
		/// The material multiplier and the per-wheel multiplier are declared separately. How native
		/// code combines them does not appear in these signatures.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_MaterialGetFrictionMultiplier(System.IntPtr p);

		[DllImport(pluginName)]
		public static extern void CX_MaterialSetWheelRollFric(System.IntPtr p, float fric);
		[DllImport(pluginName)]
		public static extern float CX_MaterialGetWheelRollFric(System.IntPtr p);
		/// <summary>
		/// Bump minimum, maximum and scale are independent floats. Nothing on this side checks that
		/// the minimum stays at or below the maximum.
		/// </summary>
		[DllImport(pluginName)]
		public static extern void CX_MaterialSetBumpMin(System.IntPtr p, float min);
		[DllImport(pluginName)]
		public static extern float CX_MaterialGetBumpMin(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_MaterialSetBumpMax(System.IntPtr p, float max);
		[DllImport(pluginName)]
		public static extern float CX_MaterialGetBumpMax(System.IntPtr p);
		[DllImport(pluginName)]
		public static extern void CX_MaterialSetBumpScale(System.IntPtr p, float sc);
		/// <summary>
		/// Reads back the scale as stored for the material handle, with no caching on the managed
		/// side.
		/// </summary>
		[DllImport(pluginName)]
		public static extern float CX_MaterialGetBumpScale(System.IntPtr p);
	}
}
