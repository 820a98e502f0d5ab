/*
 * Spawns enemies and tracks the live ones so that NoEnemies reports whether any spawned enemy
 * remains. SpawnEnemy picks a random prefab from the pool for the requested type, parents the
 * instance under this object and initializes it from EnemyData. Enemy.Kill calls KillEnemy to drop
 * the enemy from the list. The three button methods spawn each type with random data from the
 * inspector.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class EnemyController : Singleton<EnemyController>
{
    [SerializeField] private Enemy[] _simple;
    [SerializeField] private Enemy[] _armored;
    [SerializeField] private Enemy[] _giant;

    /// <summary>
    /// Created in Awake, so NoEnemies and SpawnEnemy depend on Awake having run.
    /// </summary>
    private List<Enemy> _spawnedEnemies;

    public bool NoEnemies => _spawnedEnemies.Count == 0;

    protected override void Awake()
    {
        base.Awake();
        _spawnedEnemies = new List<Enemy>();
    }

    public void SpawnEnemy(EnemyType type, EnemyData data)
    {
        // The int overload of Random.Range excludes the maximum, so every prefab can be picked;
        // for three prefabs the index is 0, 1 or 2.
        Enemy prefab = type switch
        {
            EnemyType.Simple => _simple[Random.Range(0, _simple.Length)],
            EnemyType.Armored => _armored[Random.Range(0, _armored.Length)],
            EnemyType.Giant => _giant[Random.Range(0, _giant.Length)],
            _ => null
        };

        var enemy = Instantiate(prefab);
        enemy.transform.parent = transform;
        enemy.Initialize(data);
        _spawnedEnemies.Add(enemy);
    }

    public void KillEnemy(Enemy enemy)
    {
        _spawnedEnemies.Remove(enemy);
    }

    [Button]
    public void SpawnRandomSimple()
    {
        SpawnEnemy(EnemyType.Simple, RandomEnemyData());
    }
    
    [Button]
    public void SpawnRandomArmored()
    {
        SpawnEnemy(EnemyType.Armored, RandomEnemyData());
    }
    
    [Button]
    public void SpawnRandomGiant()
    {
        SpawnEnemy(EnemyType.Giant, RandomEnemyData());
    }

    /// <summary>
    /// Produces a random side, one of the first two Direction values (the int range 0..2 excludes
    /// 2) and a start Position anywhere in 0..360, where the float overload includes both ends.
    /// </summary>
    private EnemyData RandomEnemyData()
    {
        return new EnemyData
        {
            Inside = Random.Range(0, 2) == 1,
            MoveDirection = (Direction)Random.Range(0, 2),
            StartPosition = Random.Range(0f, 360)
        };
    }
}
