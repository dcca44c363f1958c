/*
 * Labels for graspable objects with explicit codes; None is zero and the labels run 1 to 8.
 */
using UnityEngine;

public enum ClampObjectLable
{
	None        = 0x00,
	
	FrozenGem   = 0x01,
	Box         = 0x02,
	Balloon     = 0x03,
	Hammer      = 0x04,
	SnowHead    = 0x05,
	
	OreStone1   = 0x06,
	OreStone2   = 0x07,
	OreStone3   = 0x08
}
