using UnityEngine;

/// <summary>
/// Flags use only bits 24 to 26, so they can be OR-ed onto values below 1&lt;&lt;24.
/// </summary>
[System.FlagsAttribute]
public enum tk2dTileFlags : int
{
	None = 0,
	FlipX = 16777216,  // you can create a mask for this flag with the name FlipXFlag = 1<<24  
	FlipY = 33554432,  // you can create a mask for this flag with the name FlipYFlag = 1<<25
	Rot90 = 67108864,  // you can create a mask for this flag with the name Rot90Flag = 1<<26
}
