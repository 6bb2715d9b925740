/* Stand-in for NativePelvaLix, the maker's native vehicle engine, which can't be had here. It exports
 * the entry points that src/NativeAPI.cs declares and does their work with a plain model, written from
 * those declarations and their comments alone.
 *
 * Conventions: bools are 4-byte ints; Vector3, Quaternion, Matrix4x4 and Plane are 3, 4, 16 and 4
 * floats, the matrix column after column as Unity keeps it. Unity's axes: x right, y up, z forward.
 * Angles are in degrees, angular velocities in rad/s, speeds in m/s, power in metric horsepower
 * (torque x rpm / 7023.5). Wheel slots start disabled. Gear n > 0 uses ratio index n, reverse (-1)
 * uses ratio index 0 and drives backwards, neutral (0) none. The steering assistant turns at most
 * STEER_RATE degrees a second. Out of gear the rpm moves toward its target by RPM_RATE of the gap a
 * second; in gear with the clutch engaged at all, it follows the wheels.
 *
 * Left out: there is no tyre model, so slip angles and ratios, skid, smoke, lateral tyre forces,
 * aligning moments and the tyre deformation vectors read zero or false. The car moves along its
 * forward axis and turns about its up axis only, whether or not its wheels touch the ground; ground
 * contact gives only the wheels' spring lengths and vertical forces. Settings that the model has no
 * use for (camber, caster, tyre pressure, damping, stabilisers, the differential, downforce, ABS, TC,
 * the disp map, the align plane, extended and drift modes, joint iterations, threads and the int
 * parameters) are kept and read back but change nothing. */
#include <math.h>
#include <stdlib.h>

#define MAX_WHEELS 8
#define MAX_GEARS 10
#define MAX_TORQUE_SAMPLES 32
#define MAX_CLUTCH_SAMPLES 16
#define NUM_PARAMS 16
#define STEER_RATE 90.0f
#define RPM_RATE 5.0f
#define SCAN 1000
#define DEG 0.017453293f

typedef int BOOL;
typedef struct { float x, y, z; } V3;
typedef struct { float x, y, z, w; } Q;
typedef struct { float m[16]; } M4; /* m[column * 4 + row] */
typedef struct { V3 n; float d; } Plane;
typedef struct { V3 tensor; Q rot; } Inertia;
typedef struct { float mass; Inertia inertia; V3 com, pos; Q rot; V3 vel, angvel; } RigidBodyDesc;
typedef struct { void *trailer; V3 carPoint, trailerPoint; } TrailerJoint;
#pragma pack(push, 4)
typedef struct {
	V3 target, normal; void *material, *dummy; int userdata; BOOL tessellate;
	V3 v0, v1, v2, n0, n1, n2; float u, v; M4 world;
} RayTraceInfo;
#pragma pack(pop)

#define FIELD(T, t, n) t n;
#define ACCESS(T, t, n) void CX_##T##Set##n(T *p, t v) { p->n = v; } t CX_##T##Get##n(T *p) { return p->n; }
#define READ(T, t, n, e) t CX_##T##Get##n(T *p) { return e; }

static V3 v3(float x, float y, float z) { V3 r = { x, y, z }; return r; }
static V3 add(V3 a, V3 b) { return v3(a.x + b.x, a.y + b.y, a.z + b.z); }
static V3 scale(V3 a, float s) { return v3(a.x * s, a.y * s, a.z * s); }
static V3 sub(V3 a, V3 b) { return add(a, scale(b, -1)); }
static float dot(V3 a, V3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
static V3 cross(V3 a, V3 b) { return v3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
static V3 normalize(V3 a) { float l = sqrtf(dot(a, a)); return l > 0 ? scale(a, 1 / l) : a; }
static Q qaxis(V3 axis, float deg) { float s = sinf(deg * DEG / 2); Q q = { axis.x * s, axis.y * s, axis.z * s, cosf(deg * DEG / 2) }; return q; }
static Q qmul(Q a, Q b)
{
	Q q = { a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z };
	return q;
}
static V3 qrot(Q q, V3 v)
{
	V3 u = v3(q.x, q.y, q.z), t = scale(cross(u, v), 2);
	return add(add(v, scale(t, q.w)), cross(u, t));
}
static M4 trs(V3 p, Q q)
{
	V3 x = qrot(q, v3(1, 0, 0)), y = qrot(q, v3(0, 1, 0)), z = qrot(q, v3(0, 0, 1));
	M4 m = { { x.x, x.y, x.z, 0, y.x, y.y, y.z, 0, z.x, z.y, z.z, 0, p.x, p.y, p.z, 1 } };
	return m;
}
static M4 mmul(const M4 *a, const M4 *b)
{
	M4 r; int i, j, k;
	for (i = 0; i < 4; i++) for (j = 0; j < 4; j++)
		for (r.m[j * 4 + i] = 0, k = 0; k < 4; k++) r.m[j * 4 + i] += a->m[k * 4 + i] * b->m[j * 4 + k];
	return r;
}
static V3 mdir(const M4 *m, V3 v)
{
	return v3(m->m[0] * v.x + m->m[4] * v.y + m->m[8] * v.z, m->m[1] * v.x + m->m[5] * v.y + m->m[9] * v.z,
		m->m[2] * v.x + m->m[6] * v.y + m->m[10] * v.z);
}
static float clampf(float v, float lo, float hi) { return v < lo ? lo : v > hi ? hi : v; }

/* A curve keeps the samples being written apart from the finalized ones that it is read from. */
typedef struct { int n, fn; float x[MAX_TORQUE_SAMPLES], y[MAX_TORQUE_SAMPLES], fx[MAX_TORQUE_SAMPLES], fy[MAX_TORQUE_SAMPLES]; } Curve;
static void curve_count(Curve *k, int n, int max) { k->n = n < 0 ? 0 : n > max ? max : n; }
static void curve_sample(Curve *k, int i, float x, float y) { if (i >= 0 && i < k->n) k->x[i] = x, k->y[i] = y; }
static void curve_finalize(Curve *k) { int i; for (k->fn = k->n, i = 0; i < k->n; i++) k->fx[i] = k->x[i], k->fy[i] = k->y[i]; }
/* Linear between the finalized samples, clamped at the ends; x itself while none is finalized. */
static float curve_at(const Curve *k, float x)
{
	int i = 0;
	if (!k->fn) return x;
	if (x <= k->fx[0]) return k->fy[0];
	while (i < k->fn - 1 && x > k->fx[i + 1]) i++;
	if (i == k->fn - 1) return k->fy[i];
	return k->fy[i] + (k->fy[i + 1] - k->fy[i]) * (x - k->fx[i]) / (k->fx[i + 1] - k->fx[i]);
}

//---------------------------------------------------------------------------
// Engine-wide state
static V3 gravity = { 0, -9.81f, 0 };
static BOOL extendedMode, driftMode;
static int jointIterations, threadsNum = 1, params[NUM_PARAMS];

int CX_GetMaxNumberOfWheels(void) { return MAX_WHEELS; }
int CX_GetMaxNumberOfGears(void) { return MAX_GEARS; }
int CX_GetMaxNumberOfTorqueCurveSamples(void) { return MAX_TORQUE_SAMPLES; }
int CX_GetMaxNumberOfClutchCurveSamples(void) { return MAX_CLUTCH_SAMPLES; }
int CX_SetParamInt(int par, int val) { if (par < 0 || par >= NUM_PARAMS) return -1; params[par] = val; return 0; }
int CX_GetParamInt(int par, int *val) { if (par < 0 || par >= NUM_PARAMS) return -1; *val = params[par]; return 0; }
void CX_SetGravity(V3 *g) { gravity = *g; }
void CX_SetExtendedMode(BOOL ext) { extendedMode = ext; }
BOOL CX_GetExtendedMode(void) { return extendedMode; }
void CX_SetJointIterationCount(int n) { jointIterations = n; }
int CX_GetJointIterationCount(void) { return jointIterations; }
void CX_SetDriftMode(BOOL mode) { driftMode = mode; }
BOOL CX_IsDriftMode(void) { return driftMode; }
void CX_SetThreadsNum(int n) { threadsNum = n; }
int CX_GetThreadsNum(void) { return threadsNum; }

//---------------------------------------------------------------------------
// Materials
#define MATERIAL_FIELDS(X) X(Material, int, Type) X(Material, float, FrictionMultiplier) X(Material, float, WheelRollFric) \
	X(Material, float, BumpMin) X(Material, float, BumpMax) X(Material, float, BumpScale)
typedef struct { MATERIAL_FIELDS(FIELD) } Material;
MATERIAL_FIELDS(ACCESS)
Material *CX_CreateMaterial(void) { Material *m = calloc(1, sizeof(Material)); m->FrictionMultiplier = 1; return m; }
void CX_DestroyMaterial(Material *m) { free(m); }

//---------------------------------------------------------------------------
// Wheels and cars
#define WHEEL_FIELDS(X) X(Wheel, float, FrictionMultiplier) X(Wheel, float, AddRollFriction) X(Wheel, float, ToeIn) \
	X(Wheel, float, Camber) X(Wheel, float, Caster) X(Wheel, float, AddSteerAngle) X(Wheel, float, DeformOffset) \
	X(Wheel, float, DeformAngle) X(Wheel, float, Radius) X(Wheel, float, Mass) X(Wheel, float, TyrePressure) \
	X(Wheel, float, RollAngle) X(Wheel, float, MaxSpringLen) X(Wheel, float, SpringCoef) X(Wheel, float, AbsorbCoef) \
	X(Wheel, float, SlowBump) X(Wheel, float, FastBump) X(Wheel, float, SlowRebound) X(Wheel, float, FastRebound) \
	X(Wheel, BOOL, LeftHanded)
#define CAR_FIELDS(X) X(Car, float, Ackerman) X(Car, BOOL, ABS) X(Car, BOOL, TC) X(Car, float, BrakeTorque) \
	X(Car, float, BrakeFrontBalance) X(Car, float, AeroCx) X(Car, float, AeroSx) X(Car, float, AeroFrontDownforce) \
	X(Car, float, AeroRearDownforce) X(Car, float, Finaldrive) X(Car, int, NumGears) X(Car, float, GearBoxUpLimitRPM) \
	X(Car, float, GearBoxDownLimitRPM) X(Car, float, StandingStartRPMDown) X(Car, float, StandingStartRPMUp) \
	X(Car, int, GearShifting) X(Car, float, GearShiftingDelay) X(Car, float, ViscoDiffCoef) X(Car, float, DiffLoss) \
	X(Car, float, TransmissionLoss) X(Car, int, GearType) X(Car, float, ClutchMaxTorque) \
	X(Car, BOOL, PositionIntegration) X(Car, BOOL, UseDispMap) X(Car, int, IntegrationSteps) X(Car, BOOL, Active) \
	X(Car, BOOL, SimModeSimple) X(Car, BOOL, SimModeTraffic) X(Car, float, Starter) X(Car, BOOL, Ignition) \
	X(Car, float, EngineCutRPM) X(Car, float, StarterMaxRPM) X(Car, float, RPM) X(Car, float, EngineIdleRPM) \
	X(Car, float, EngineRevLimiter) X(Car, float, EngineBrakeTorqueRatio) X(Car, float, EngineInertiaRatio) \
	X(Car, float, SteerAngle) X(Car, float, Accel) X(Car, float, Clutch) X(Car, float, Brake) X(Car, float, HandBrake) \
	X(Car, BOOL, AutoClutch)

struct Car;
typedef struct Wheel {
	WHEEL_FIELDS(FIELD)
	struct Car *car; int idx; BOOL enabled, hit;
	V3 topPos, cnt, nrm, left, right, lpos; Q lrot; M4 local, world;
	float dist, w; void *material; int userdata; V3 longForce, vertForce;
} Wheel;
/* Front, Rear, Rear1 and Rear2: the wheel ids, tyre, stabiliser and suspension of each. */
typedef struct { int l, r, tyre, suspension; float width, profile, stab; } Axle;
typedef struct Car {
	CAR_FIELDS(FIELD)
	Wheel wheels[MAX_WHEELS]; Axle axles[4]; float ratios[MAX_GEARS], maxTq, maxTqRpm;
	Curve clutch, torque; RigidBodyDesc rb; Plane alignPlane; BOOL usePlane; TrailerJoint trailer;
	int gear, pending; BOOL shifting; float shiftLeft;
	float v, yaw, load, curTq, turbo, turboCur, blowoff, longAcc, sideAcc, angAcc; V3 Fdt, MFdt;
	struct Car *next;
} Car;
WHEEL_FIELDS(ACCESS)
CAR_FIELDS(ACCESS)

static Car *cars; /* the cars in the simulation */

Car *CX_CreateCar(void)
{
	Car *c = calloc(1, sizeof(Car)); int i;
	for (i = 0; i < MAX_WHEELS; i++) c->wheels[i].car = c, c->wheels[i].idx = i, c->wheels[i].FrictionMultiplier = 1;
	for (i = 0; i < 4; i++) c->axles[i].l = c->axles[i].r = -1;
	c->rb.rot.w = c->rb.inertia.rot.w = 1;
	c->Active = 1, c->IntegrationSteps = 1;
	return c;
}
void CX_DestroyCar(Car *c) { free(c); }
void CX_RemoveCar(Car *c) { Car **p = &cars; while (*p && *p != c) p = &(*p)->next; if (*p) *p = c->next; }
void CX_AddCar(Car *c) { CX_RemoveCar(c); c->next = cars; cars = c; }
Wheel *CX_CarGetWheel(Car *c, int i) { return i >= 0 && i < MAX_WHEELS ? &c->wheels[i] : NULL; }

#define AXLE(n, i) \
	void CX_CarSet##n(Car *c, int l, int r) { c->axles[i].l = l, c->axles[i].r = r; } \
	void CX_CarGet##n(Car *c, int *l, int *r) { *l = c->axles[i].l, *r = c->axles[i].r; } \
	void CX_CarSet##n##TyreType(Car *c, int t, float w, float p) { c->axles[i].tyre = t, c->axles[i].width = w, c->axles[i].profile = p; } \
	READ(Car, int, n##TyreType, p->axles[i].tyre) READ(Car, float, n##TyreWidth, p->axles[i].width) \
	READ(Car, float, n##TyreProfile, p->axles[i].profile) \
	void CX_CarSet##n##StabSpringCoef(Car *c, float k) { c->axles[i].stab = k; } READ(Car, float, n##StabSpringCoef, p->axles[i].stab) \
	void CX_CarSet##n##SuspensionType(Car *c, int t) { c->axles[i].suspension = t; } READ(Car, int, n##SuspensionType, p->axles[i].suspension)
AXLE(Front, 0) AXLE(Rear, 1) AXLE(Rear1, 2) AXLE(Rear2, 3)

static Axle *axle_of(Wheel *w)
{
	int i;
	for (i = 0; i < 4; i++) if (w->car->axles[i].l == w->idx || w->car->axles[i].r == w->idx) return &w->car->axles[i];
	return NULL;
}
/* The mean of an axle's two top positions; 0 where the axle holds no wheels. */
static int axle_centre(Car *c, int i, V3 *out)
{
	Axle *a = &c->axles[i];
	if (a->l < 0 || a->l >= MAX_WHEELS || a->r < 0 || a->r >= MAX_WHEELS) return 0;
	*out = scale(add(c->wheels[a->l].topPos, c->wheels[a->r].topPos), 0.5f);
	return 1;
}

void CX_WheelSetEnable(Wheel *w, BOOL e) { w->enabled = e; }
BOOL CX_WheelIsEnabled(Wheel *w) { return w->enabled; }
void CX_WheelSetTopPos(Wheel *w, V3 *pos) { w->topPos = *pos; }
void CX_WheelGetTopPos(Wheel *w, V3 *pos) { *pos = w->topPos; }
float CX_WheelGetWidth(Wheel *w) { Axle *a = axle_of(w); return a ? a->width : 0; }

float CX_CarGetGearRatio(Car *c, int num) { return num >= 0 && num < MAX_GEARS ? c->ratios[num] : 0; }
void CX_CarSetGearRatio(Car *c, int num, float val) { if (num >= 0 && num < MAX_GEARS) c->ratios[num] = val; }
void CX_CarSetClutchMapCurveNumSamples(Car *c, int n) { curve_count(&c->clutch, n, MAX_CLUTCH_SAMPLES); }
void CX_CarSetClutchMapCurveSample(Car *c, int i, float x, float y) { curve_sample(&c->clutch, i, x, y); }
void CX_CarSetClutchMapCurveFinalize(Car *c) { curve_finalize(&c->clutch); }
float CX_CarGetClutchMap(Car *c, float value) { return curve_at(&c->clutch, value); }

//---------------------------------------------------------------------------
// Body setup
void CX_CarCalcInertia(Car *c, float m, float w, float h, float l, Inertia *out)
{
	Inertia i = { { m * (h * h + l * l) / 12, m * (w * w + l * l) / 12, m * (w * w + h * h) / 12 }, { 0, 0, 0, 1 } };
	*out = i;
}
void CX_CarCalcCenterMassLocalSpace(Car *c, float right, BOOL rightFromWheels, float front, BOOL frontFromWheels,
	float top, V3 *min, V3 *max, V3 *cm)
{
	V3 f, r, side = v3(0, 0, 0); int i, n = 0;
	*cm = add(*min, v3((max->x - min->x) * right / 100, (max->y - min->y) * top / 100, (max->z - min->z) * front / 100));
	for (i = 0; rightFromWheels && i < 4; i++) if (axle_centre(c, i, &f)) side = add(side, f), n++;
	if (n) cm->x = side.x / n;
	if (frontFromWheels && axle_centre(c, 0, &f) && axle_centre(c, 1, &r)) cm->z = r.z + (f.z - r.z) * front / 100;
}
void CX_CarSetRigidBody(Car *c, RigidBodyDesc *d)
{
	c->rb = *d;
	c->v = dot(d->vel, qrot(d->rot, v3(0, 0, 1))), c->yaw = dot(d->angvel, qrot(d->rot, v3(0, 1, 0)));
}
void CX_CarGetRigidBody(Car *c, RigidBodyDesc *d) { *d = c->rb; }
void CX_CarSetAlignPlane(Car *c, Plane *pl, BOOL use) { c->alignPlane = *pl, c->usePlane = use; }

//---------------------------------------------------------------------------
// Ray casting, ground contact and wheel pose
static void wheel_ray(Wheel *w, V3 *origin, V3 *dir)
{
	*origin = add(w->car->rb.pos, qrot(w->car->rb.rot, w->topPos));
	*dir = qrot(w->car->rb.rot, v3(0, -1, 0));
}
BOOL CX_WheelGetRayTraceInfo(Wheel *w, V3 *origin, V3 *dir, float *maxDistance)
{
	if (!w->enabled) return 0;
	wheel_ray(w, origin, dir);
	*maxDistance = w->MaxSpringLen + w->Radius;
	return 1;
}
static float wheel_steer(Wheel *w)
{
	return (axle_of(w) == &w->car->axles[0] ? w->car->SteerAngle : 0) + w->AddSteerAngle + w->ToeIn;
}
void CX_WheelSetRayTraceRes(Wheel *w, BOOL res, RayTraceInfo *i)
{
	V3 o, d, axle;
	if (!(w->hit = res)) return;
	w->nrm = !i->tessellate ? i->normal : normalize(mdir(&i->world,
		add(add(scale(i->n0, 1 - i->u - i->v), scale(i->n1, i->u)), scale(i->n2, i->v))));
	wheel_ray(w, &o, &d);
	w->cnt = i->target, w->dist = dot(sub(i->target, o), d);
	axle = qrot(qmul(w->car->rb.rot, qaxis(v3(0, 1, 0), wheel_steer(w))), v3(CX_WheelGetWidth(w) / 2, 0, 0));
	w->left = sub(w->cnt, axle), w->right = add(w->cnt, axle);
	w->material = i->material, w->userdata = i->userdata;
}
static float spring_len(Wheel *w) { return w->hit ? clampf(w->dist - w->Radius, 0, w->MaxSpringLen) : w->MaxSpringLen; }
BOOL CX_WheelHasPatch(Wheel *w) { return w->hit; }
BOOL CX_WheelGetPatch(Wheel *w, V3 *l, V3 *r, V3 *c, V3 *n)
{
	if (w->hit) *l = w->left, *r = w->right, *c = w->cnt, *n = w->nrm;
	return w->hit;
}
BOOL CX_WheelGetMarkPatch(Wheel *w, V3 *l, V3 *r, V3 *c, V3 *n) { return CX_WheelGetPatch(w, l, r, c, n); }
void *CX_WheelGetPatchMaterial(Wheel *w) { return w->hit ? w->material : NULL; }
int CX_WheelGetSurfaceType(Wheel *w) { return w->hit && w->material ? ((Material *)w->material)->Type : 0; }
BOOL CX_WheelGetUserData(Wheel *w, int *u) { if (w->hit) *u = w->userdata; return w->hit; }
BOOL CX_WheelGetDeform(Wheel *w, V3 *c, V3 *lat, V3 *lng, Plane *pl)
{
	if (!w->hit) return 0;
	*c = w->cnt, *lat = *lng = v3(0, 0, 0), pl->n = w->nrm, pl->d = -dot(w->nrm, w->cnt);
	return 1;
}
void CX_CarUpdateWheels(Car *c, M4 *carMatrix)
{
	int i;
	for (i = 0; i < MAX_WHEELS; i++) {
		Wheel *w = &c->wheels[i];
		w->lpos = sub(w->topPos, v3(0, spring_len(w), 0));
		w->lrot = qmul(qaxis(v3(0, 1, 0), wheel_steer(w)), qaxis(v3(1, 0, 0), w->RollAngle));
		w->local = trs(w->lpos, w->lrot), w->world = mmul(carMatrix, &w->local);
	}
}
void CX_WheelGetMatrix(Wheel *w, M4 *m) { *m = w->world; }
void CX_WheelGetLocalMatrix(Wheel *w, M4 *m) { *m = w->local; }
void CX_WheelGetLocalPositionAndRotation(Wheel *w, V3 *pos, Q *rot) { *pos = w->lpos, *rot = w->lrot; }

//---------------------------------------------------------------------------
// Engine
void CX_CarSetEngineTorqueCurveNumSamples(Car *c, int n) { curve_count(&c->torque, n, MAX_TORQUE_SAMPLES); }
void CX_CarSetEngineTorqueCurveSample(Car *c, int i, float rpm, float tq) { curve_sample(&c->torque, i, rpm, tq); }
void CX_CarSetEngineTorqueCurveFinalize(Car *c) { curve_finalize(&c->torque); }
void CX_CarSetEngineMaxTorque(Car *c, float tq, float rpm) { c->maxTq = tq, c->maxTqRpm = rpm, c->torque.fn = 0; }
/* The peak of the finalized torque curve, else the one that CX_CarSetEngineMaxTorque set. */
static float torque_peak(Car *c, float *rpm)
{
	int i, best = 0;
	if (!c->torque.fn) return *rpm = c->maxTqRpm, c->maxTq;
	for (i = 1; i < c->torque.fn; i++) if (c->torque.fy[i] > c->torque.fy[best]) best = i;
	return *rpm = c->torque.fx[best], c->torque.fy[best];
}
READ(Car, float, EngineMaxTorque, torque_peak(p, &(float){ 0 }))
float CX_CarGetEngineRPMAtMaxTorque(Car *c) { float rpm; torque_peak(c, &rpm); return rpm; }
static float torque_at(Car *c, float rpm)
{
	if (rpm >= c->EngineRevLimiter) return 0;
	return c->torque.fn ? curve_at(&c->torque, rpm) : c->maxTq;
}
static float power(float tq, float rpm) { return tq * rpm / 7023.5f; }
BOOL CX_CarIsEngineWorks(Car *c) { return c->Ignition && c->RPM >= c->EngineCutRPM; }
void CX_CarShutdownEngine(Car *c) { c->RPM = 0; }
READ(Car, float, Load, p->load) READ(Car, float, EngineCurTorque, p->curTq)
READ(Car, float, EngineCurPower, power(p->curTq, p->RPM))
READ(Car, float, EngineCurWHP, power(p->curTq, p->RPM) * (1 - p->TransmissionLoss))
void CX_CarSetEngineTurboParams(Car *c, float max) { c->turbo = max; }
void CX_CarGetEngineTurboParams(Car *c, float *max, float *cur, float *blowoff) { *max = c->turbo, *cur = c->turboCur, *blowoff = c->blowoff; }

//---------------------------------------------------------------------------
// Driver controls
void CX_CarSteerAbsolute(Car *c, float steer, float lock) { c->SteerAngle = steer * lock; }
void CX_CarSteerAssistent(Car *c, float steer, float lock, float dt)
{
	c->SteerAngle += clampf(steer * lock - c->SteerAngle, -STEER_RATE * dt, STEER_RATE * dt);
}
static int gear_in_range(Car *c, int n) { return n < -1 ? -1 : n > c->NumGears ? c->NumGears : n; }
void CX_CarSetGear(Car *c, int n) { c->gear = gear_in_range(c, n), c->shifting = 0; }
int CX_CarGetGear(Car *c) { return c->gear; }
BOOL CX_CarIsShifting(Car *c) { return c->shifting; }
static void shift(Car *c, int by)
{
	int n = gear_in_range(c, (c->shifting ? c->pending : c->gear) + by);
	if (c->GearShiftingDelay > 0 && n != c->gear) c->pending = n, c->shifting = 1, c->shiftLeft = c->GearShiftingDelay;
	else CX_CarSetGear(c, n);
}
void CX_CarGearUp(Car *c) { shift(c, 1); }
void CX_CarGearDown(Car *c) { shift(c, -1); }
void CX_CarResetTransmission(Car *c) { CX_CarSetGear(c, 0); }

//---------------------------------------------------------------------------
// Simulation step
static float wheel_radius(Car *c) /* the mean radius of the enabled wheels */
{
	float r = 0; int i, n = 0;
	for (i = 0; i < MAX_WHEELS; i++) if (c->wheels[i].enabled) r += c->wheels[i].Radius, n++;
	return n ? r / n : 0;
}
static float gear_ratio(Car *c, int g) { return (g > 0 ? c->ratios[g < MAX_GEARS ? g : MAX_GEARS - 1] : g < 0 ? -c->ratios[0] : 0) * c->Finaldrive; }
/* Drive force at the wheels from engine torque tq through a fully engaged clutch in gear g. */
static float drive_force(Car *c, float tq, int g)
{
	float r = wheel_radius(c);
	return r > 0 ? fminf(tq, c->ClutchMaxTorque) * gear_ratio(c, g) * (1 - c->TransmissionLoss) / r : 0;
}
static float wheels_rpm(Car *c, float v, int g) { float r = wheel_radius(c); return r > 0 ? fabsf(v * gear_ratio(c, g) / r) * 30 / (float)M_PI : 0; }
static float drag(Car *c, float v) { return 0.5f * 1.225f * c->AeroCx * c->AeroSx * v * v; }

static void roll_wheel(Wheel *w, float dt) { w->RollAngle = fmodf(w->RollAngle + w->w * dt / DEG, 360); }
static void car_step(Car *c, float h)
{
	RigidBodyDesc *b = &c->rb;
	V3 fwd = qrot(b->rot, v3(0, 0, 1)), up = qrot(b->rot, v3(0, 1, 0)), front, rear;
	float m = b->mass, r = wheel_radius(c), v = c->v, v1 = v, v2 = v, yaw = c->yaw, fd, fb, flong;
	float e = c->AutoClutch ? 1 : curve_at(&c->clutch, 1 - c->Clutch);
	int i, n = 0, g;
	if (c->shifting && (c->shiftLeft -= h) <= 0) CX_CarSetGear(c, c->pending);
	g = c->shifting ? 0 : c->gear;
	if (c->Ignition && c->Starter > 0 && c->RPM < c->StarterMaxRPM) c->RPM = c->StarterMaxRPM;
	if (!CX_CarIsEngineWorks(c)) c->RPM = 0;
	else if (c->RPM < c->EngineIdleRPM) c->RPM = c->EngineIdleRPM;
	c->load = CX_CarIsEngineWorks(c) ? c->Accel : 0, c->curTq = c->load * torque_at(c, c->RPM);
	fd = drive_force(c, c->curTq * e, g);
	if (m > 0 && r > 0) {
		v1 = v + (fd - copysignf(drag(c, v), v)) * h / m;
		fb = (c->Brake + c->HandBrake) * c->BrakeTorque / r * h / m;
		v2 = fabsf(v1) <= fb ? 0 : v1 - copysignf(fb, v1);
	}
	if (CX_CarIsEngineWorks(c)) {
		if (g && e > 0) c->RPM = fmaxf(c->EngineIdleRPM, wheels_rpm(c, v2, g));
		else c->RPM += (c->EngineIdleRPM + c->Accel * (c->EngineRevLimiter - c->EngineIdleRPM) - c->RPM) * fminf(1, RPM_RATE * h);
	}
	if (axle_centre(c, 0, &front) && axle_centre(c, 1, &rear) && front.z != rear.z)
		c->yaw = v2 * tanf(c->SteerAngle * DEG) / fabsf(front.z - rear.z);
	c->v = v2, c->longAcc = (v2 - v) / h, c->sideAcc = v2 * c->yaw, c->angAcc = (c->yaw - yaw) / h;
	c->Fdt = add(c->Fdt, scale(fwd, m * (v2 - v))), c->MFdt = add(c->MFdt, scale(up, b->inertia.tensor.y * (c->yaw - yaw)));
	b->vel = scale(fwd, v2), b->angvel = scale(up, c->yaw);
	if (c->PositionIntegration)
		b->pos = add(b->pos, scale(b->vel, h)), b->rot = qmul(b->rot, qaxis(v3(0, 1, 0), c->yaw * h / DEG));
	for (i = 0; i < MAX_WHEELS; i++) n += c->wheels[i].enabled;
	flong = m > 0 && n ? (fd - (v1 - v2) * m / h) / n : 0;
	for (i = 0; i < MAX_WHEELS; i++) {
		Wheel *w = &c->wheels[i];
		if (!w->enabled) continue;
		w->w = w->Radius > 0 ? v2 / w->Radius : 0;
		roll_wheel(w, h);
		w->longForce = scale(fwd, flong);
		w->vertForce = w->hit ? scale(w->nrm, w->SpringCoef * (w->MaxSpringLen - spring_len(w))) : v3(0, 0, 0);
	}
	if (c->trailer.trailer) {
		Car *t = c->trailer.trailer;
		t->rb.pos = sub(add(b->pos, qrot(b->rot, c->trailer.carPoint)), qrot(t->rb.rot, c->trailer.trailerPoint));
		t->rb.vel = b->vel;
	}
}
void CX_Update(float dt)
{
	Car *c;
	for (c = cars; c; c = c->next) {
		int i, n = c->IntegrationSteps > 0 ? c->IntegrationSteps : 1;
		float before = c->turboCur;
		if (!c->Active || dt <= 0) continue;
		c->Fdt = c->MFdt = v3(0, 0, 0);
		for (i = 0; i < n; i++) car_step(c, dt / n);
		c->turboCur = c->turbo * c->load, c->blowoff = fmaxf(0, before - c->turboCur);
	}
}
void CX_CarSetTrailerJoint(Car *c, TrailerJoint *j) { c->trailer = *j; }
void CX_CarGetTotals(Car *c, V3 *fdt, V3 *mfdt) { *fdt = c->Fdt, *mfdt = c->MFdt; }
void CX_CarGetVelocity(Car *c, V3 *v) { *v = c->rb.vel; }
void CX_CarGetAngularVelocity(Car *c, V3 *w) { *w = c->rb.angvel; }
READ(Car, float, SpeedMPS, fabsf(p->v)) READ(Car, float, SpeedKMH, fabsf(p->v) * 3.6f)
READ(Car, float, SpeedMPH, fabsf(p->v) * 2.2369363f) READ(Car, float, LongAccel, p->longAcc)
READ(Car, float, SideAccel, p->sideAcc) READ(Car, float, VertAccel, 0) READ(Car, float, AngAccel, p->angAcc)
READ(Car, float, SteerAlignMom, 0)

//---------------------------------------------------------------------------
// Wheel state
void CX_UpdateWheels(float dt)
{
	Car *c; int i;
	for (c = cars; c; c = c->next)
		for (i = 0; i < MAX_WHEELS; i++) roll_wheel(&c->wheels[i], dt);
}
READ(Wheel, float, W, p->w) READ(Wheel, float, W0, p->w)
void CX_WheelGetLongForce(Wheel *w, V3 *f) { *f = w->longForce; }
void CX_WheelGetVertForce(Wheel *w, V3 *f) { *f = w->vertForce; }
void CX_WheelGetLatForce(Wheel *w, V3 *f) { *f = v3(0, 0, 0); }
void CX_WheelGetSmokeVel(Wheel *w, V3 *v) { *v = v3(0, 0, 0); }
READ(Wheel, BOOL, Smoke, 0) READ(Wheel, float, AlignMom, 0) READ(Wheel, float, SkidVolume, 0)
READ(Wheel, float, SAVol, 0) READ(Wheel, float, SRVol, 0) READ(Wheel, float, BestSlipAngle, 0)
READ(Wheel, float, BestSlipRatio, 0) READ(Wheel, float, SA, 0) READ(Wheel, float, SR, 0)
int CX_WheelIsStaticMode(Wheel *w) { return w->hit && w->car->v == 0; }

//---------------------------------------------------------------------------
// Performance calculations
static float scan_rpm(Car *c, int i) { return c->EngineIdleRPM + (c->EngineRevLimiter - c->EngineIdleRPM) * i / SCAN; }
/* The highest speed in gear g at which full-throttle drive still meets drag, within the rev limiter. */
static float gear_vmax(Car *c, int g)
{
	float best = 0, r = wheel_radius(c), k = fabsf(gear_ratio(c, g)); int i;
	for (i = 0; k > 0 && i < SCAN; i++) {
		float v = scan_rpm(c, i) * (float)M_PI / 30 * r / k;
		if (drive_force(c, torque_at(c, scan_rpm(c, i)), g) >= drag(c, v)) best = fmaxf(best, v);
	}
	return best;
}
/* Full-throttle drive force in gear g at speed v, the engine kept at idle or above. */
static float full_drive(Car *c, float v, int g) { return drive_force(c, torque_at(c, fmaxf(c->EngineIdleRPM, wheels_rpm(c, v, g))), g); }

void CX_CarGetDynoGraphAtRPM(Car *c, float rpm, float *tq, float *wtq, float *hp, float *whp)
{
	*tq = torque_at(c, rpm), *wtq = *tq * (1 - c->TransmissionLoss), *hp = power(*tq, rpm), *whp = power(*wtq, rpm);
}
void CX_CarCalcMaxPowerMaxTorque(Car *c, float *hp, float *hpRpm, float *tq, float *tqRpm)
{
	int i;
	*hp = *hpRpm = *tq = *tqRpm = 0;
	for (i = 0; i < SCAN; i++) {
		float rpm = scan_rpm(c, i), t = torque_at(c, rpm);
		if (t > *tq) *tq = t, *tqRpm = rpm;
		if (power(t, rpm) > *hp) *hp = power(t, rpm), *hpRpm = rpm;
	}
}
float CX_CarCalcTopSpeed(Car *c)
{
	float best = 0; int g;
	for (g = 1; g <= c->NumGears; g++) best = fmaxf(best, gear_vmax(c, g));
	return best;
}
float CX_CarCalcAccelTime(Car *c, float sp1, float sp2)
{
	float v = sp1, t = 0, h = 0.01f; int g;
	while (v < sp2) {
		float f = 0;
		for (g = 1; g <= c->NumGears; g++) f = fmaxf(f, full_drive(c, v, g));
		f -= drag(c, v);
		if (c->rb.mass <= 0 || f <= 0 || t > 1000) return -1;
		v += f / c->rb.mass * h, t += h;
	}
	return t;
}
void CX_CarCalcMaxAccel(Car *c, int g, float vel, V3 *cfront, V3 *cright, V3 *raccel, float *driveEng, float *driveTyre,
	float *brakeBr, float *brakeTyre, float *side, float *sideMax, float *extFront, float *vmax)
{
	float fric = 0, m = c->rb.mass; int i, n = 0;
	for (i = 0; i < MAX_WHEELS; i++) if (c->wheels[i].enabled) fric += c->wheels[i].FrictionMultiplier, n++;
	*driveTyre = *brakeTyre = *sideMax = n ? sqrtf(dot(gravity, gravity)) * fric / n : 0;
	*driveEng = full_drive(c, vel, g) / m, *brakeBr = c->BrakeTorque / wheel_radius(c) / m;
	*side = dot(*raccel, *cright), *extFront = dot(*raccel, *cfront), *vmax = gear_vmax(c, g);
}
int CX_CarGetOptimalGear(Car *c, float vel, float mwDiff, int g)
{
	float rpm = wheels_rpm(c, vel, g);
	if (g > 0 && g < c->NumGears && rpm > c->GearBoxUpLimitRPM) return g + 1;
	if (g > 1 && rpm < c->GearBoxDownLimitRPM) return g - 1;
	return g;
}
