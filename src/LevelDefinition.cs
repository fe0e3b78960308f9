/*
 * Asset holding a level's settings: its tile set, chest and enemy prefabs with maximum counts and
 * odds, and the walk parameters that shape floor carving. The floor counter type chooses whether a
 * fill fraction or a floor count ends the walk.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu]
public class LevelDefinition : ScriptableObject
{
    public TileSetDefinition tileSetDefinition;

    public ChestPrefabs chestPrefabs;
    public MaxChestsToSpawn maxChests;
    public ChestChances chestChances;

    public EnemyPrefabs enemyPrefabs;
    public EnemiesToSpawn enemies;
    public EnemyChances enemyChances;

    [Header("Boss")]            //Lets put boss stuff in here since I have no way to know what's a boss level.
    public GameObject bossPrefab;

    //Level Generation
    public enum FloorPlacementCounterType { BY_PERCENT, BY_FLOORCOUNT }
    /// <summary>
    /// BY_PERCENT compares against percentToFill, and BY_FLOORCOUNT compares against
    /// numFloorsToPlace.
    /// </summary>
    public FloorPlacementCounterType floorPlacementCounterType;

    [Tooltip("Percentage of the level to fill with details.")]
    [Range(0f, 1f)]
    public float detailTilePercentToFill;

    [Header("Level Generation")]
    [Tooltip("Max amount of walkers that can be spawned")]
    [Range(1, 10)]
    public int maxWalkers = 10;
    /// <summary>
    /// Each walker rolls against this on every step.
    /// </summary>
    [Range(0.1f, 1f)]
    public float chanceWalkerChangeDir = 0.33f;
    [Range(0f, 1f)]
    public float chanceWalkerSpawn = 0.025f;
    [Range(0f, 1f)]
    public float chanceWalkerDestroy = 0.05f;
    [Tooltip("Percentage of the level to fill. ex. 0.2 == 20%. FloorPlacementCounterType must be set to BY_PERCENT")]
    [Range(0.1f, 1f)]
    public float percentToFill = 0.8f;
    [Tooltip("The number of floors to place. FloorPlacementCounterType must be set to BY_FLOORCOUNT")]
    public int numFloorsToPlace = 100;
    /// <summary>
    /// Each walker rolls against this on every step; on success it stamps a room, otherwise it
    /// places a single floor.
    /// </summary>
    [Range(0f, 1f)]
    public float chanceToSpawnRoom = 0.5f;
    /// <summary>
    /// The side length of the room square, anchored at the walker and extending toward +x and +y.
    /// </summary>
    [Range(2,5)]
    public int roomDimension = 2;

    [System.Serializable]
    public struct ChestPrefabs
    {
        public GameObject ammoChest;
        public GameObject healthChest;
        public GameObject weaponChest;
        public GameObject largeWeaponChest;
    }

    [System.Serializable]
    public struct MaxChestsToSpawn
    {
        public uint maxAmmoChestsToSpawn;
        public uint maxHealthChestsToSpawn;
        public uint maxWeaponChestsToSpawn;
        public uint maxLargeWeaponChestsToSpawn;
    }

    [System.Serializable]
    public struct ChestChances
    {
        /// <summary>
        /// Odds from 0 to 1 of each possible chest of this type being spawned.
        /// </summary>
        public float ammoChestChance;
        public float healthChestChance;
        public float weaponChestChance;
        public float largeWeaponChestChance;
    }

    [System.Serializable]
    public struct EnemyPrefabs
    {
        public GameObject smallEnemy;
        public GameObject mediumEnemy;
        public GameObject largeEnemy;
    }

    [System.Serializable]
    public struct EnemiesToSpawn
    {
        /// <summary>
        /// Minimum distance in tiles between an enemy's tile and the start point.
        /// </summary>
        public float enemySpawnDistanceFromPlayer;
        public uint maxSmallEnemiesToSpawn;
        public uint maxMediumEnemiesToSpawn;
        public uint maxLargeEnemiesToSpawn;
    }

    [System.Serializable]
    public struct EnemyChances
    {
        public float sEnemyChance;
        public float mEnemyChance;
        public float lEnemyChance;
    }
}
