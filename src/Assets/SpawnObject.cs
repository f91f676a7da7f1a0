using JsonClasses;
using UnityEngine;

/// <summary>
/// Launches what an enemy throws (EnemyParam.Spawn, e.g. the rocket of a rocket launcher) from the enemy's place.
/// </summary>
public class SpawnObject : MonoBehaviour
{
    public void CreateSpawnObject(EnemyParam enemyParam, GameObject parent)
    {
        GameObject spawned = Instantiate(Resources.Load<GameObject>(enemyParam.Spawn), parent.transform);
        spawned.name = enemyParam.ID;

        Enemy enemy = spawned.GetComponent<Enemy>();
        if (enemy != null)
        {
            enemy.Initialize(enemyParam);
        }
    }
}
