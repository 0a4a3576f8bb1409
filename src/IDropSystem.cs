/*
 * Spawns drops at a position, either tried from an enemy template with success reported, or by
 * drop id.
 */
using UnityEngine;

public interface IDropSystem
{
    bool TrySpawnDrop(EnemyTemplate template, Vector3 position);
    void SpawnDrop(int dropID, Vector3 position);
}
