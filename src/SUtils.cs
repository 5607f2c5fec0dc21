/*
 * Holds static stickman data for 14 limbs and helpers that copy poses between a physics rig and an
 * animation rig. limbsNames fixes the index order. The arrays limbsAngleOffsets and
 * leftLimbsAnglesLimits follow that order, while the dictionaries are keyed by limb name. The
 * Align methods walk indices 0 to 13 and assume both controllers' limb arrays use the same order,
 * with one SPtoAConvert entry per limb giving a local offset and a rotation.
 */
using System.Collections.Generic;
using UnityEngine;


public static class SUtils
{
	/// <summary>
	/// Must equal the length of limbsNames and of every per-limb array; the Align loops use it
	/// directly as their bound.
	/// </summary>
	public const int limbsCount = 14;

	//Процент от полного значения в диапазоне 0 - 1
	public static float GetProgress (float rawProgress = -Mathf.PI / 2)
	{
		// Worked values: the default -π/2 gives sin = -1 and returns 0; 0 returns 0.5; π/2 returns
		// 1. Feeding a steadily rising value makes the result swing smoothly between 0 and 1.
		return 0.5f + Mathf.Sin (rawProgress) * 0.5f;
	}

	//Имя лимба в индекс лимба
	public static int GetLimb (string name)
	{
		// Linear search: "head" returns 3. An unknown name returns -1, which throws if it is used
		// as an array index.
		for (int i = 0; i < limbsNames.Length; i++) {
			if (limbsNames[i] == name)
				return i;
		}

		return -1;
	}

	
	public static float minRunSpeed = 4.0f;
	public static float maxRunSpeed = 7.0f;

	public static string[] weaponIKLimbs = { "rarm1", "rarm2", "larm1", "larm2" };
	public static string[] weaponIKUnits = { "rarmIK", "larmIK" };

	public static string[] limbsIK = { "rarmIK", "larmIK", "rlegIK", "llegIK" };
	public static string[] limbsNames = { "spine0", "spine1", "spine2", "head", "rarm1", "rarm2", "larm1", "larm2", "rleg1", "rleg2", "rleg3", "lleg1", "lleg2", "lleg3"};
	/// <summary>
	/// One offset per limb, in limbsNames order: spine0 is 0, and head is 90.
	/// </summary>
	public static float[] limbsAngleOffsets = { 0.0f, 90.0f, 90.0f, 90.0f, 90.0f, -90.0f, 90.0f, -90.0f, 90.0f, -90.0f, -90.0f, 90.0f, -90.0f, -90.0f };

	//Ограничения углов лимбов на левой стороне тела
	public static LimbAngleLimits[] leftLimbsAnglesLimits = {


		//spine0
		new LimbAngleLimits()
		{
			// The 14 entries follow limbsNames order. For spine0, min and max are both zero, so
			// its range allows only 0.
			min = 0.0f,
			max = 0.0f
		},


		//spine1
		new LimbAngleLimits()
		{
			min = -30.0f,
			max = 15.0f
		},

		//spine2
		new LimbAngleLimits()
		{
			min = -30.0f,
			max = 15.0f
		},

		//head
		new LimbAngleLimits()
		{
			min = -50.0f,
			max = 20.0f
		},

		//rarm1
		new LimbAngleLimits()
		{
			min = -179.0f,
			max = 145.0f
		},

		//rarm2
		new LimbAngleLimits()
		{
			min = 0.0f,
			max = 145.0f
		},

		//larm1
		new LimbAngleLimits()
		{
			min = -179.0f,
			max = 145.0f
		},

		//larm2
		new LimbAngleLimits()
		{
			min = 0.0f,
			max = 145.0f
		},

		//rleg1
		new LimbAngleLimits()
		{
			min = -20.0f,
			max = 140.0f
		},

		//rleg2
		new LimbAngleLimits()
		{
			min = -150.0f,
			max = 5.0f
		},

		//rleg3
		new LimbAngleLimits()
		{
			min = -110.0f,
			max = -70.0f
		},

		//lleg1
		new LimbAngleLimits()
		{
			min = -20.0f,
			max = 140.0f
		},

		//lleg2
		new LimbAngleLimits()
		{
			min = -150.0f,
			max = 5.0f
		},

		//lleg3
		new LimbAngleLimits()
		{
			min = -110.0f,
			max = -70.0f
		}

	};


	//Модификаторы урона, полученного в результате столкновений объектов и лимбов
	public static Dictionary<string, float> collisionDamageModificators = new Dictionary<string, float>()
	{

		{"head", 2.5f},

		{"spine0", 1.0f},
		{"spine1", 1.0f},
		{"spine2", 1.0f},

		{"rarm1", 0.8f},
		{"rarm2", 0.6f},

		{"larm1", 0.8f},
		{"larm2", 0.6f},

		{"rleg1", 1.0f},
		{"rleg2", 0.7f},
		{"rleg3", 0.35f},

		{"lleg1", 1.0f},
		{"lleg2", 0.7f},
		{"lleg3", 0.35f},

	};

	//Модификаторы урона от выстреливания
	public static Dictionary<string, float> shotDamageModificators = new Dictionary<string, float>()
	{

		{"head", 2.5f},

		{"spine0", 1.0f},
		{"spine1", 1.0f},
		{"spine2", 1.0f},

		{"rarm1", 0.8f},
		{"rarm2", 0.6f},

		{"larm1", 0.8f},
		{"larm2", 0.6f},

		{"rleg1", 1.0f},
		{"rleg2", 0.7f},
		{"rleg3", 0.35f},

		{"lleg1", 1.0f},
		{"lleg2", 0.7f},
		{"lleg3", 0.35f},

	};

	//Приоритет лимбов для временной IK привязки к оружию
	public static Dictionary<string, int> limbsWeaponIKPriority = new Dictionary<string, int>()
	{

		{"head", 50},

		{"spine0", 90},
		{"spine1", 100},
		{"spine2", 90},

		{"rarm1", 60},
		{"rarm2", 20},

		{"larm1", 60},
		{"larm2", 20},

		{"rleg1", 70},
		{"rleg2", 50},
		{"rleg3", 10},

		{"lleg1", 70},
		{"lleg2", 50},
		{"lleg3", 10},

	};

	//Параметры всех лимбов
	public static Dictionary<string, StickmanPhysicsLimbInfo> physicsLimbsInfo = new Dictionary<string, StickmanPhysicsLimbInfo>()
	{

		{"head", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 2.5f, defaultLimbMass = 0.694f} },

		{"spine0", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 1.0f, defaultLimbMass = 1.1174f} },
		{"spine1", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 1.0f, defaultLimbMass = 1.6327f} },
		{"spine2", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 1.0f, defaultLimbMass = 1.5956f} },

		{"rarm1", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 0.8f, defaultLimbMass = 0.2707f} },
		{"rarm2", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 0.6f, defaultLimbMass = 0.19f} },

		{"larm1", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 0.8f, defaultLimbMass = 0.2707f} },
		{"larm2", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 0.6f, defaultLimbMass = 0.19f} },

		{"rleg1", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 1.0f, defaultLimbMass = 1.4165f} },
		{"rleg2", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 0.7f, defaultLimbMass = 0.433f} },
		{"rleg3", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 0.35f, defaultLimbMass = 0.7f} },

		{"lleg1", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 1.0f, defaultLimbMass = 1.4165f} },
		{"lleg2", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 0.7f, defaultLimbMass = 0.433f} },
		{"lleg3", new StickmanPhysicsLimbInfo() {collisionDamageModificator = 0.35f, defaultLimbMass = 0.7f} }

	};

	//Порядок отображения лимбов друг за другом
	public static Dictionary<string, int> limbsOrderLayers = new Dictionary<string, int>()
	{
		{ "head",45},

		{"spine0", 0},
		{"spine1", 15},
		{"spine2", 30},

		{"rarm1", 60},
		{"rarm2", 75},

		{"larm1", -30 },
		{"larm2", -45},

		{"rleg1", 15},
		{"rleg2", 30},
		{"rleg3", 45},

		{"lleg1", -15},
		{"lleg2", -30},
		{"lleg3", -45}
	};

	/// <summary>
	/// For each limb index, the physics limb is placed at the animation limb's local
	/// relativePosition converted to world space. Its rotation is the animation rotation followed
	/// by fromToRotation, and ResetDontGoThroughThings is called after each move.
	/// </summary>
	public static void AlignPhysicsToAnimation (SPController _physicsController, SAController _animationController, SPtoAConvert[] convertionInfo)
	{
		for (int i = 0; i < limbsCount; ++i)
		{
			SPhysicsLimb physicsLimb = _physicsController.physicsLimbs[i];
			SAnimationLimb animationLimb = _animationController.animationLimbs[i];

			physicsLimb.GetTransform().position = animationLimb.GetTransform().TransformPoint(convertionInfo[i].relativePosition);
			physicsLimb.GetTransform().rotation = animationLimb.GetTransform().rotation * convertionInfo[i].fromToRotation;

			physicsLimb.ResetDontGoThroughThings();
		}
	}

	public static void AlignAnimatoinToAnimation (SAController _animationControllerFrom, SAController _animationControllerTo)
	{

		// The root is set before the limbs because moving it afterwards would drag any child limbs
		// off the copied world poses.
		_animationControllerTo.animationObjectTransform.position = _animationControllerFrom.animationObjectTransform.position;
		_animationControllerTo.animationObjectTransform.rotation = _animationControllerFrom.animationObjectTransform.rotation;

		for (int i = 0; i < limbsCount; ++i) {
			SAnimationLimb animationLimbFrom = _animationControllerFrom.animationLimbs[i];
			SAnimationLimb animationLimbTo = _animationControllerTo.animationLimbs[i];

			animationLimbTo.GetTransform().position = animationLimbFrom.GetTransform().position;
			animationLimbTo.GetTransform().rotation = animationLimbFrom.GetTransform().rotation;
		}
	}

	/// <summary>
	/// Reverse of AlignPhysicsToAnimation: each animation limb's rotation is the physics rotation
	/// times the inverse of fromToRotation. Limbs named in limbsExceptions keep their current
	/// animation pose, and a null or empty list skips none.
	/// </summary>
	public static void AlignAnimationToPhysics (SPController _physicsController, SAController _animationController, SPtoAConvert[] convertionInfo, string[] limbsExceptions = null)
	{

		// The rig root is placed from spine0, index 0, with the same offset formula used for the
		// limbs below.
		_animationController.transform.position = _physicsController.physicsLimbs[GetLimb("spine0")].GetTransform().position + convertionInfo[GetLimb("spine0")].fromToRotation * _physicsController.physicsLimbs[GetLimb("spine0")].GetTransform().rotation * convertionInfo[GetLimb("spine0")].relativePosition;

		for (int i = 0; i < limbsCount; ++i) {

			bool exceptionBool = false;

			// Nested linear search: up to 14 × limbsExceptions.Length string compares per call.
			if (limbsExceptions != null) {
				for (int j = 0; j < limbsExceptions.Length; j++) {
					if (limbsNames [i] == limbsExceptions [j]) {
						exceptionBool = true;
						break;
					}

				}
			}

			if (exceptionBool == true)
				continue;

			SPhysicsLimb physicsLimb = _physicsController.physicsLimbs[i];
			SAnimationLimb animationLimb = _animationController.animationLimbs[i];

			animationLimb.GetTransform().position = physicsLimb.GetTransform().position + convertionInfo[i].fromToRotation * physicsLimb.GetTransform().rotation * convertionInfo[i].relativePosition;
			animationLimb.GetTransform().rotation = physicsLimb.GetTransform().rotation * Quaternion.Inverse (convertionInfo[i].fromToRotation);

		}
	}


	/// <summary>
	/// Unlike the string-only overload, this returns the limb object, not an index. It gives the
	/// first limb whose GetName matches, or null when none does.
	/// </summary>
	public static ISLimb GetLimb (ISLimbsHolder limbsHolder, string limbName)
	{

		ISLimb[] limbs = limbsHolder.GetLimbs();

		for (int i = 0; i < limbs.Length; ++i) {

			if (limbs[i].GetName() == limbName)
				return limbs[i];

		}

		return null;
	}
}
