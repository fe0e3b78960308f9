// Plays Unity's part in loading the scene: builds its objects from the stand-ins in stubs/, fills the
// scripts' serialized fields as Unity's scene loading does, and calls Awake on every script, then Start.
using System.Collections.Generic;
using System.Reflection;
using Pathfinding;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Scene
{
    /// <summary>
    /// This list is static so that it outlives each Scene, which lets the next Scene built destroy
    /// the objects the last one made. The tests build many scenes in one process.
    /// </summary>
    private static readonly List<GameObject> loaded = new List<GameObject>();
    /// <summary>
    /// This list holds only scripts added through Add. Call walks them in the order added, so the
    /// player's messages run before the level generator's.
    /// </summary>
    private readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();

    public MapGenerationTileInfo mapTilesAndTileMaps = new MapGenerationTileInfo();
    /// <summary>
    /// The scene starts as a 60 by 40 cell grid with a border of 6. MapGenerationTests' SmallScene
    /// changes these values after construction.
    /// </summary>
    public MiscMapInformation miscMapInformation = new MiscMapInformation { levelWidth = 60, levelHeight = 40, mapBorderSize = 6 };
    public DrunkardsWalk drunkardsWalk = new DrunkardsWalk();
    public List<LevelDefinition> levelSet = new List<LevelDefinition>();
    public LevelGenerator levelGenerator;
    public MovePlayerOnAwake player;

    public Scene()
    {
        // Loading a scene unloads the one before it.
        foreach (GameObject gameObject in loaded)
        {
            // The stub's Destroy unlinks each object from the engine's scene list and from its
            // parent's children at once.
            Object.Destroy(gameObject);
        }
        loaded.Clear();

        // Each tilemap is a component on its own GameObject, whose transform can serve as a
        // parent; the wall tilemap's transform holds the wall objects.
        mapTilesAndTileMaps.groundTileMap = Create("Ground").AddComponent<Tilemap>();
        mapTilesAndTileMaps.wallTileMap = Create("Walls").AddComponent<Tilemap>();
        mapTilesAndTileMaps.detailTileMap = Create("Details").AddComponent<Tilemap>();
        // Prefabs are made inactive because the stub's FindObjectOfType skips inactive objects,
        // and Instantiate gives each clone its original's active flag.
        mapTilesAndTileMaps.basicWallPrefab = Create("Wall", false);

        miscMapInformation.levelStart = Create("Level Start");
        miscMapInformation.levelExit = Create("Level Exit");
        miscMapInformation.enemyParent = Create("Enemies");
        miscMapInformation.chestParent = Create("Chests");
        miscMapInformation.aStarPath = Add<AstarPath>("A*");

        GameObject enemy = Create("Enemy", false);
        GameObject chest = Create("Chest", false);
        // Index 0 counts by percent and index 1 by floor count, and the tests depend on that
        // order.
        levelSet.Add(Level("Level 1", LevelDefinition.FloorPlacementCounterType.BY_PERCENT, enemy, chest));
        levelSet.Add(Level("Level 2", LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, enemy, chest));

        player = Add<MovePlayerOnAwake>("Player");
        // Serialize sets a private field by reflection, the way Unity fills [SerializeField]
        // fields when it loads a scene.
        Serialize(player, "levelStart", miscMapInformation.levelStart);

        levelGenerator = Add<LevelGenerator>("Level Generator");
        Serialize(levelGenerator, "levelSet", levelSet);
        Serialize(levelGenerator, "mapTilesAndTileMaps", mapTilesAndTileMaps);
        Serialize(levelGenerator, "miscMapInformation", miscMapInformation);
        Serialize(levelGenerator, "drunkardsWalk", drunkardsWalk);
    }

    public void Play()
    {
        // Every script's Awake runs before any Start, as for objects loaded with a scene.
        Call("Awake");
        Call("Start");
    }

    private void Call(string message)
    {
        foreach (MonoBehaviour script in scripts)
        {
            // Both public and non-public instance methods are searched, so a private Awake is
            // found. A script lacking the method gives null and is skipped.
            script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
        }
    }

    private static GameObject Create(string name, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(active);
        loaded.Add(gameObject);
        return gameObject;
    }

    private T Add<T>(string name) where T : MonoBehaviour, new()
    {
        // Only objects made through Add get Awake and Start. The tilemaps, added with AddComponent
        // directly, get nothing from Play.
        T script = Create(name).AddComponent<T>();
        scripts.Add(script);
        return script;
    }

    private static void Serialize(object script, string field, object value)
    {
        // The field must be a non-public instance field of the script's type. Any other name makes
        // GetField return null, and SetValue then throws NullReferenceException while the Scene is
        // built.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
    }

    private static LevelDefinition Level(string name, LevelDefinition.FloorPlacementCounterType counterType, GameObject enemy, GameObject chest)
    {
        // Both counters are filled, so each level has a target whatever its counter type. With
        // every chance at 1, these maximums give 9 enemies and 6 chests.
        return new LevelDefinition
        {
            name = name,
            floorPlacementCounterType = counterType,
            percentToFill = 0.35f,
            numFloorsToPlace = 700,
            detailTilePercentToFill = 0.1f,
            tileSetDefinition = TileSet(name),
            chestPrefabs = new LevelDefinition.ChestPrefabs { ammoChest = chest, healthChest = chest, weaponChest = chest, largeWeaponChest = chest },
            maxChests = new LevelDefinition.MaxChestsToSpawn { maxAmmoChestsToSpawn = 2, maxHealthChestsToSpawn = 2, maxWeaponChestsToSpawn = 1, maxLargeWeaponChestsToSpawn = 1 },
            chestChances = new LevelDefinition.ChestChances { ammoChestChance = 0.5f, healthChestChance = 0.5f, weaponChestChance = 0.5f, largeWeaponChestChance = 0.5f },
            enemyPrefabs = new LevelDefinition.EnemyPrefabs { smallEnemy = enemy, mediumEnemy = enemy, largeEnemy = enemy },
            enemies = new LevelDefinition.EnemiesToSpawn { enemySpawnDistanceFromPlayer = 8, maxSmallEnemiesToSpawn = 5, maxMediumEnemiesToSpawn = 3, maxLargeEnemiesToSpawn = 1 },
            enemyChances = new LevelDefinition.EnemyChances { sEnemyChance = 0.8f, mEnemyChance = 0.5f, lEnemyChance = 0.5f },
        };
    }

    // Blank placeholder tiles, named after their level.
    private static TileSetDefinition TileSet(string level)
    {
        // Each call makes new Tile objects, so the two levels never share a tile and tests can
        // tell by reference which level painted the map.
        return new TileSetDefinition
        {
            name = level + " Tiles",
            tileMapper = new TileSetDefinition.TileMapping
            {
                floors = new[] { new Tile { name = level + " Floor A" }, new Tile { name = level + " Floor B" } },
                wallShadows = new[] { new Tile { name = level + " Wall Shadow" } },
                details = new[] { new Tile { name = level + " Detail" } },
                basicWall = new Tile { name = level + " Wall" },
                basicRandomWall = new RandomTile { name = level + " Random Wall" },
            },
        };
    }
}
