/*
 * Declares enums for actor and gameplay settings: attack choice, avoidance, the crusher cycle,
 * spawn distribution and entry, camera follow styles, projectile motion and sub-projectiles,
 * special effects, target priority, sign-in and account type, and statistic rules. No enum here
 * holds behaviour. Each member takes an implicit integer from zero in declaration order.
 */
using UnityEngine;

public enum EAttackType
{
	RANGED_ONLY,
	MELEE_ONLY,
	DISTANCE_DETERMINES,
	DISTANCE_ONLY
}

public enum EAvoidType
{
	NONE,
	TRANSPARENT,
	UP
}

public enum ECrusherState
{
	UP,
	DECENDING,
	DOWN,
	ACENDING
}

public enum EDistributionMode
{
	INDIVIDUAL,
	GROUP,
	SCATTERED
}

public enum EEntryPointAnimationPosition
{
	ANIM_OUT,
	ANIM_INCOMING,
	ANIM_IN,
	ANIM_OUTGOING
}

public enum EEntryType
{
	SPREAD_EVENLY,
	SPREAD_RANDOMLY,
	ALL_IN_ONE_RANDOM
}

public enum EFollowStyle
{
	STATIC,
	SMOOTH_BEHIND,
	SMOOTH_BEHIND_MOTION_THROTTLED,
	CENTER_MAP_PIVOT,
	INVERTED_CENTER_MAP_PIVOT,
	ZONE_CONTROLLED,
	TAG_CONTEXTUAL_CLOSEST,
	TAG_CONTEXTUAL_AVERAGE
}

public enum ERangedAttackLocomotion
{
	LINE,
	ARC,
	RANDOM,
	HOMING,
	LAZER
}

public enum ESignedIn
{
	SIGNED_IN,
	NOT_SIGNED_IN,
	PENDING
}

public enum ESpawnBehaviour
{
	STATIC,
	RANDOMISE_DISTRIBUTION
}

public enum ESpecialType
{
	FIRE,
	ACID,
	VIRUS,
	SHORT_CIRCUIT,
	STUN,
	FREEZE,
	KNOCK_BACK,
	KNOCK_DOWN,
	SPEED_BOOST,
	POWER_BOOST,
	HEALING,
	AUTO_TARGETING,
	DANCE_FRENZY,
	INVINCIBILITY
}

 /// <summary>
 /// Unlike the other enums here, this one has a semicolon after its closing brace, which C# permits
 /// and ignores.
 /// </summary>
 public enum EStatisticsRule
 {
	 OVERRIDE_ALWAYS,
	 INCREMENT,
	 KEEP_HIGHEST,
	 KEEP_LOWEST,
	 MULTIPLY,
	 KEEP_IF_DIRTY,
	 NO_RULE
 };

public enum ESubProjectileOrder
{
	CYCLE,
	RANDOM,
	PING_PONG
}

public enum ESubProjectileType
{
	PARALLEL,
	CLUSTER,
	SPREAD,
	CHAIN,
	SPLIT_ON_COLLISION
}

public enum ETargetPriority
{
	CLOSEST,
	FARTHEST,
	RANDOM_VALID
}

public enum EUserAccountType
{
	LEGOID
}
