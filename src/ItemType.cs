using UnityEngine;

/// <summary>
/// Item type.
/// </summary>
public enum ItemType
{
	/// <summary>
	/// The values are set explicitly, so reordering the members keeps their numbers.
	/// </summary>
	SpeedUp = 0,
	HayBox = 1,
	WoodBox = 2,
	HayRoll = 3,
	Dynamite = 4
}
