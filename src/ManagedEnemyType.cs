using UnityEngine;

/// <summary>
/// An enemy kind a spawner issues: its prefab, how far past the screen edge (SideOffset) and
/// below or above the player's depth (LowerZOffset, UpperZOffset) it appears. Set in scenes.
/// </summary>
[System.Serializable]
public class ManagedEnemyType
{
	public GameObject EnemyPrefab;
	public float SideOffset;
	public float LowerZOffset;
	public float UpperZOffset;
}
