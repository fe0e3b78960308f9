/*
 * Generates a random level on a grid using a drunkard's walk. Walkers start near the map center
 * and carve floor tiles and small square rooms as they wander, and they turn back at a border
 * margin; this stops once a floor target or a step limit is reached. Every cell left uncarved
 * becomes wall, lone walls are opened up, and the grid is drawn into the ground, wall and detail
 * tilemaps, with wall prefabs on edge walls. Enemy and chest counts are then rolled per type and
 * placed on random floor tiles. The steps share the grid, the walker list and the start point, so
 * they must run in the order set by GenerateMapDrunkinly.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Collections.Generic;
using System;

[Serializable]
public class DrunkardsWalk
{
    /// <summary>
    /// Cell states of the grid. The enum's default value is empty, so a freshly allocated grid is
    /// all empty; playerStart marks the reserved start block and is drawn like floor.
    /// </summary>
    private enum LevelTile { empty, floor, wall, bottomWall, playerStart }

    /// <summary>
    /// Counts iterations of the walk loop, not tiles placed; CreateFloors ends after this many
    /// steps even when the floor target was not reached.
    /// </summary>
    [Tooltip("Max steps that can be taken. Essentially a failsafe if something goes wrong during floor gneeration.")]
    public int iterationSteps = 100000;


    /// <summary>
    /// One walker, holding a position with whole-number values and a unit step direction. Being a
    /// struct, it is copied out of the list, changed and written back at each index.
    /// </summary>
    private struct RandomWalker
    {
        public Vector2 dir;
        public Vector2 pos;
    }

    /// <summary>
    /// Indexed [x, y] with size levelWidth by levelHeight. The carving and wall passes write it,
    /// and SpawnLevel and the spawn placement read it.
    /// </summary>
    private LevelTile[,] grid;

    /// <summary>
    /// Number of enemies of each type still to be placed. DetermineEnemySpawns fills it and
    /// SpawnEnemy decrements it as it places each one.
    /// </summary>
    private Dictionary<string, float> enemyDictionary;
    /// <summary>
    /// Number of chests of each type still to be placed. DetermineChestSpawns fills it and
    /// SpawnChests decrements it.
    /// </summary>
    private Dictionary<string, float> chestDictionary;

    /// <summary>
    /// Active walkers. It always holds at least one, because removal is refused while the count is
    /// 1.
    /// </summary>
    private List<RandomWalker> walkers;

    private MapGenerationTileInfo tilesAndTileMaps;
    private MiscMapInformation mapInfo;
    private LevelDefinition levelDef;
    /// <summary>
    /// A tile with even coordinates near the center. The 2x2 start block lies below and to the left
    /// of it, and enemy spacing is measured from it.
    /// </summary>
    private Vector3 playerStartPoint;

    /// <summary>
    /// Both dictionaries are recreated on every call because the Determine methods Add fixed keys,
    /// and Dictionary.Add throws on a key that is already present.
    /// </summary>
    public void StartMapGeneration(MapGenerationTileInfo mapTilesAndTileMaps, MiscMapInformation miscMapInformation, LevelDefinition levelDefinition)
    {
        enemyDictionary = new Dictionary<string, float>();
        chestDictionary = new Dictionary<string, float>();

        tilesAndTileMaps = mapTilesAndTileMaps;
        mapInfo = miscMapInformation;
        levelDef = levelDefinition;


        GenerateMapDrunkinly();
    }

    /// <summary>
    /// Floors must be carved before CreateWalls, which turns every other cell into wall. Enemies
    /// and chests come last because they look for finished floor tiles.
    /// </summary>
    void GenerateMapDrunkinly()
    {
        Setup();
        CreateFloors();
        CreateWalls();
        RemoveSingleWalls();
        SpawnLevel();
        SpawnPlayerStart();

        SpawnEnemy(levelDef);
        SpawnChests(levelDef);
    }

    void Setup()
    {
        // A new enum array already defaults every cell to empty, so the loop below only restates
        // that.
        grid = new LevelTile[mapInfo.levelWidth, mapInfo.levelHeight];

        for (int x = 0; x < mapInfo.levelWidth - 1; x++)
        {
            for (int y = 0; y < mapInfo.levelHeight - 1; y++)
            {
                grid[x, y] = LevelTile.empty;
            }
        }

        // For example, a 128 by 128 map gives 64 plus a whole number from -5 to 4, so coordinates
        // from 59 to 68.
        Vector2 spawnCenter = GetRandomCenterPosition();

        // Subtracting the remainder rounds down to an even value: 59 becomes 58, while 64 stays
        // 64.
        spawnCenter.x -= spawnCenter.x % 2;
        spawnCenter.y -= spawnCenter.y % 2;

        playerStartPoint = spawnCenter;

        walkers = new List<RandomWalker>();
        RandomWalker newWalker = new RandomWalker();
        newWalker.dir = RandomDirection();
        newWalker.pos = spawnCenter;
        // The first walker starts one tile above the start point, just outside the 2x2 start
        // block.
        newWalker.pos.y += 1;
        walkers.Add(newWalker);
    }

    void CreateFloors()
    {
        int iterations = 0;
        int floorTileCount = 0;
        bool foundFloorCount = false;

        // The start block is reserved before walking, and its four tiles count toward the floor
        // target.
        PlacePlayerStart(ref floorTileCount);

        do
        {

            // Each walker either stamps a room or places a single floor under itself. The list is
            // only read here, so foreach is allowed; removals and additions happen in the separate
            // loops below.
            foreach (RandomWalker walker in walkers)
            {
                if (UnityEngine.Random.value < levelDef.chanceToSpawnRoom)
                {
                    SpawnRoom((int)walker.pos.x, (int)walker.pos.y, ref floorTileCount);
                }
                else
                {
                    PlaceFloor((int)walker.pos.x, (int)walker.pos.y, ref floorTileCount);
                }
            }


            for (int i = 0; i < walkers.Count; i++)
            {

                // The break limits removal to one walker per step, and the count check keeps the
                // last walker alive.
                if (UnityEngine.Random.value < levelDef.chanceWalkerDestroy && walkers.Count > 1)
                {
                    walkers.RemoveAt(i);
                    break;
                }
            }


            for (int i = 0; i < walkers.Count; i++)
            {
                // A random turn chosen here can still be overridden by WalkerAvoidGridBorder later
                // in the same step.
                if (UnityEngine.Random.value < levelDef.chanceWalkerChangeDir)
                {
                    RandomWalker thisWalker = walkers[i];
                    thisWalker.dir = RandomDirection();
                    walkers[i] = thisWalker;
                }
            }

            //spawn new walker?
            for (int i = 0; i < walkers.Count; i++)
            {
                // walkers.Count grows while this loop runs, so newly added walkers can spawn more
                // walkers in the same step until maxWalkers is reached. A child starts on its
                // parent's tile but gets its own direction.
                if (UnityEngine.Random.value < levelDef.chanceWalkerSpawn && walkers.Count < levelDef.maxWalkers)
                {
                    RandomWalker newWalker = new RandomWalker();
                    newWalker.dir = RandomDirection();
                    newWalker.pos = walkers[i].pos;
                    walkers.Add(newWalker);
                }
            }
            // Runs after every direction change and before the move, so each move obeys the border
            // rule.
            WalkerAvoidGridBorder();


            //Move walkers
            for (int i = 0; i < walkers.Count; i++)
            {
                RandomWalker thisWalker = walkers[i];
                thisWalker.pos += thisWalker.dir;
                walkers[i] = thisWalker;
            }

            //exit when reach required number of floors
            switch (levelDef.floorPlacementCounterType)
            {
                case LevelDefinition.FloorPlacementCounterType.BY_PERCENT:
                    // grid.Length is width times height. For 128 by 128 that is 16384 cells, so a
                    // percentToFill of 0.2 needs more than 3276 floor tiles.
                    float percentFilled = (float)floorTileCount / grid.Length;
                    if (percentFilled > levelDef.percentToFill)
                        foundFloorCount = true;
                    break;
                case LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT:
                    // The check is strictly greater, so numFloorsToPlace = 100 ends the walk only
                    // at 101 or more counted floors.
                    if (floorTileCount > levelDef.numFloorsToPlace)
                        foundFloorCount = true;
                    break;
            }


            //avoid infinte loop
            iterations++;
            // The step limit ends the walk through the same flag as the floor target.
            if (iterations > iterationSteps)
                foundFloorCount = true;

        } while (foundFloorCount == false);
    }

    /// <summary>
    /// Stamps a square of roomDimension cells anchored at the walker, extending toward +x and +y. A
    /// size of 3 at (10,10) covers x and y from 10 to 12, and cells off the grid are skipped.
    /// </summary>
    void SpawnRoom(int walkerX, int walkerY, ref int floorTileCount)
    {
        for (int roomX = 0; roomX < levelDef.roomDimension; roomX++)
        {
            for (int roomY = 0; roomY < levelDef.roomDimension; roomY++)
            {
                //If room tile is inside level bounds
                if (PointWithinLevelBounds(walkerX + roomX, walkerY + roomY))
                {
                    PlaceFloor(walkerX + roomX, walkerY + roomY, ref floorTileCount);
                }
            }
        }
    }

    /// <summary>
    /// Only cells that are not already floor are counted, so walkers crossing old floor do not move
    /// the target. There is no bounds check here; the walk relies on the border rule to keep
    /// walkers inside.
    /// </summary>
    void PlaceFloor(int walkerX, int walkerY, ref int floorTileCount)
    {
        //If not already a floor, update to floor and add to floor count.
        if (grid[walkerX, walkerY] != LevelTile.floor)
        {
            grid[walkerX, walkerY] = LevelTile.floor;
            floorTileCount++;
        }
    }

    /// <summary>
    /// Offsets -1 and 0 give a 2x2 block. With a start point of (64,62), the block covers x 63 to
    /// 64 and y 61 to 62, and the count rises by 4.
    /// </summary>
    void PlacePlayerStart(ref int floorTileCount)
    {
        for (int x = -1; x < 1; x++)
        {
            for (int y = -1; y < 1; y++)
            {
                grid[(int)playerStartPoint.x + x, (int)playerStartPoint.y + y] = LevelTile.playerStart;
                floorTileCount++;
            }
        }
    }

    /// <summary>
    /// Forces a direction when the next step would enter the margin. With a margin of 20 and a
    /// height of 128, y = 20 turns up and y = 107 turns down, which keeps walkers roughly between
    /// 20 and 107.
    /// </summary>
    void WalkerAvoidGridBorder()
    {
        for (int i = 0; i < walkers.Count; i++)
        {
            RandomWalker thisWalker = walkers[i];



            if ((thisWalker.pos.y - 1) < mapInfo.mapBorderSize)
            {
                thisWalker.dir = Vector2.up;
            }
            else if ((thisWalker.pos.y + 1) > (mapInfo.levelHeight - mapInfo.mapBorderSize - 1))
            {
                thisWalker.dir = Vector2.down;
            }

            // The x checks run after the y checks, so at a corner the horizontal direction wins.
            if ((thisWalker.pos.x - 1) < mapInfo.mapBorderSize)
            {
                thisWalker.dir = Vector2.right;
            }
            else if ((thisWalker.pos.x + 1) > (mapInfo.levelWidth - mapInfo.mapBorderSize - 1))
            {
                thisWalker.dir = Vector2.left;
            }

            walkers[i] = thisWalker;
        }
    }

    /// <summary>
    /// Looks two tiles ahead in the current direction and reverses the walker if that cell is part
    /// of the start block.
    /// </summary>
    void WalkerAvoidPlayerStartPoint()
    {
        for (int i = 0; i < walkers.Count; i++)
        {
            RandomWalker thisWalker = walkers[i];

            Vector2 nextStep = thisWalker.pos + (thisWalker.dir * 2);

            if (grid[(int)nextStep.x, (int)nextStep.y] == LevelTile.playerStart)
            {
                TurnWalkerAround(ref thisWalker);
            }

            walkers[i] = thisWalker;
        }
    }

    /// <summary>
    /// Every cell that was not carved becomes wall, including the whole border margin.
    /// </summary>
    void CreateWalls()
    {
        //loop though every grid space
        for (int x = 0; x < mapInfo.levelWidth; x++)
        {
            for (int y = 0; y < mapInfo.levelHeight; y++)
            {
                //if there's an empty spot, place a wall.
                if (grid[x, y] != LevelTile.floor && grid[x, y] != LevelTile.playerStart)
                {
                    grid[x, y] = LevelTile.wall;
                }
            }
        }
    }

    /// <summary>
    /// Turns a wall into floor when each of its four orthogonal neighbours that lie on the grid is
    /// floor or start. The grid is changed in place while scanning, so a wall opened earlier counts
    /// as floor for walls checked after it.
    /// </summary>
    void RemoveSingleWalls()
    {
        for (int x = 0; x < mapInfo.levelWidth - 1; x++)
        {
            for (int y = 0; y < mapInfo.levelHeight - 1; y++)
            {
                //If a wall    
                if (grid[x, y] == LevelTile.wall)
                {
                    //Assume single wall by default
                    bool singleWall = true;

                    // Scans the 3x3 block but counts only the four side neighbours. Diagonals and
                    // the cell itself are filtered out below, and neighbours off the grid are
                    // ignored.
                    for (int adjacentX = -1; adjacentX <= 1; adjacentX++)
                    {
                        for (int adjacentY = -1; adjacentY <= 1; adjacentY++)
                        {
                            //If in bounds
                            if ((x + adjacentX >= 0 && x + adjacentX <= (mapInfo.levelWidth - 1))
                                && (y + adjacentY >= 0 && y + adjacentY <= (mapInfo.levelHeight - 1)))
                            {
                                //do not count diagnol tiles
                                if (adjacentX == 0 || adjacentY == 0)
                                {
                                    //count if not self (self will of course always be a wall)   
                                    if (adjacentX != 0 || adjacentY != 0)
                                    {
                                        //If not a floor, it's not a single wall
                                        if (grid[x + adjacentX, y + adjacentY] != LevelTile.floor && 
                                            grid[x + adjacentX, y + adjacentY] != LevelTile.playerStart)
                                        {
                                            singleWall = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //If single wall was found, remove.
                    if (singleWall)
                    {
                        grid[x, y] = LevelTile.floor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws each cell. Floor and start cells get a random floor tile and maybe a detail. Walls are
    /// split by whether any neighbour is not a wall.
    /// </summary>
    void SpawnLevel()
    {
        for (int x = 0; x < mapInfo.levelWidth; x++)
        {
            for (int y = 0; y < mapInfo.levelHeight; y++)
            {
                Vector3Int pos = new Vector3Int(x, y, 0);

                switch (grid[x, y])
                {

                    case LevelTile.floor:
                    case LevelTile.playerStart:
                        
                        // Random.Range with int arguments excludes the maximum, so any index of
                        // the floors array can be chosen.
                        tilesAndTileMaps.groundTileMap.SetTile(
                            pos, levelDef.tileSetDefinition.tileMapper.floors[UnityEngine.Random.Range(0, levelDef.tileSetDefinition.tileMapper.floors.Length)]
                        );

                        // Each floor cell gets a detail with probability detailTilePercentToFill,
                        // and only when a detail tilemap is assigned.
                        if(tilesAndTileMaps.detailTileMap != null)
                            if(UnityEngine.Random.value <= levelDef.detailTilePercentToFill)
                                tilesAndTileMaps.detailTileMap.SetTile(
                                    pos, 
                                    levelDef.tileSetDefinition.tileMapper.details[UnityEngine.Random.Range(0, levelDef.tileSetDefinition.tileMapper.details.Length)]
                                );

                        break;
                    case LevelTile.wall:
                        // ValidPlacement with radius 1 is true only when all of the 3x3 cells on
                        // the grid are walls. Interior walls get the plain tile, while walls
                        // touching any non-wall get a prefab and the random wall tile.
                        if (!ValidPlacement(pos, 1, LevelTile.wall))
                        {
                            // When a wall gets placed by a non wall tile
                            Vector3 spawnPoint = new Vector3(x + 0.5f, y + 0.5f, 0);
                            PlaceWall(tilesAndTileMaps.basicWallPrefab, spawnPoint);
                            tilesAndTileMaps.wallTileMap.SetTile(pos, levelDef.tileSetDefinition.tileMapper.basicRandomWall);

                            //Render shadow if empty tile below wall.
                            if (y > 0 && grid[x, y - 1] != LevelTile.wall && tilesAndTileMaps.detailTileMap != null)
                            {
                                tilesAndTileMaps.detailTileMap.SetTile(new Vector3Int(x, y - 1, 0),
                                    levelDef.tileSetDefinition.tileMapper.wallShadows[0]);
                            }

                        }
                        else
                        {
                            // when a wall gets placed by tiles
                            tilesAndTileMaps.wallTileMap.SetTile(pos, levelDef.tileSetDefinition.tileMapper.basicWall);
                        }

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Wall objects are parented to the wall tilemap so that ClearTileMaps removes them along with
    /// that tilemap's children.
    /// </summary>
    void PlaceWall(GameObject wallPrefab, Vector3 position)
    {
        GameObject wall = GameObject.Instantiate(wallPrefab, tilesAndTileMaps.wallTileMap.transform);
        wall.name = "Wall " + position;
        wall.transform.position = position;
    }

    Vector2 RandomDirection()
    {
        // Random.value can reach 1.0, and 1.0 times 3.99 floors to 3, so the choice always falls
        // in 0 to 3 with near-equal odds.
        int choice = Mathf.FloorToInt(UnityEngine.Random.value * 3.99f);

        switch (choice)
        {
            case 0:
                return Vector2.down;
            case 1:
                return Vector2.left;
            case 2:
                return Vector2.up;
            default:
                return Vector2.right;
        }
    }

    void TurnWalkerAround(ref RandomWalker walker)
    {
        // Negating the direction reverses it, for example right (1,0) becomes left (-1,0).
        walker.dir *= -1;
    }

    void SpawnPlayerStart()
    {
        // The marker is put at the center of tile (x, y), which is the upper-right tile of the 2x2
        // start block.
        mapInfo.levelStart.transform.position = new Vector3(playerStartPoint.x + 0.5f, playerStartPoint.y + 0.5f, 0);
    }

    private void Spawn(float x, float y, GameObject toSpawn)
    {
        GameObject.Instantiate(toSpawn, new Vector3(x, y, 0f), Quaternion.identity);
    }

    /// <summary>
    /// Returns true when every cell on the grid in the square of side 2 × checkRadius + 1 around
    /// the point equals tileType. Radius 0 checks only the point itself, and cells off the grid are
    /// skipped rather than failing the check.
    /// </summary>
    private bool ValidPlacement(Vector3 placementToCheck, int checkRadius, LevelTile tileType)
    {
        int xThingToCheck = (int)placementToCheck.x;
        int yThingToCheck = (int)placementToCheck.y;

        for (int x = xThingToCheck - checkRadius; x <= xThingToCheck + checkRadius; x++)
        {
            for(int y = yThingToCheck - checkRadius; y <= yThingToCheck + checkRadius; y++)
            {
                //NOTE: This checking happens as a result of the walker ending on a random direction.
                // Prevents number out of range
                if (PointWithinLevelBounds(x, y))
                {
                    if (grid[x, y] != tileType)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    private bool ValidEnemyPlacementFromPlayer(Vector3 placementToCheck, float checkRadius)
    {
        // Straight-line distance in tile units from the start point; a distance exactly equal to
        // checkRadius is accepted.
        if ((playerStartPoint - placementToCheck).magnitude >= checkRadius)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks to see whether provided point is within level bounds.
    /// </summary>
    /// <param name="x"> Point's x </param>
    /// <param name="y"> Point's y </param>
    /// <returns> True if within bounds. </returns>
    private bool PointWithinLevelBounds(float x, float y)
    {
        // The upper bounds are exclusive to match array indices, so a width of 128 accepts x from
        // 0 to 127.
        if (x >= 0f && x < mapInfo.levelWidth &&
                y >= 0f && y < mapInfo.levelHeight)
        {
            return true;
        }

        return false;
    }

    private Vector2 GetRandomCenterPosition()
    {
        Vector2 position;

        // The int overload of Random.Range gives -5 to 4, so the offset leans one tile toward the
        // low side.
        position.x = mapInfo.levelWidth / 2f + UnityEngine.Random.Range(-5, 5);
        position.y = mapInfo.levelHeight / 2f + UnityEngine.Random.Range(-5, 5);

        return position;
    }

    /// <summary>
    /// Places each rolled chest on a random floor tile in the interior that no other chest has
    /// used. Types are taken from the counts in chestDictionary.
    /// </summary>
    public void SpawnChests(LevelDefinition level)
    {
        List<Vector2> chestsSpawnLocations = new List<Vector2>();
        uint chestsToSpawn = DetermineChestSpawns(level);

        for (int numChests = 0; numChests < chestsToSpawn; numChests++)
        {
            bool validPositionFound = false;
            Vector2 chestPos = new Vector2();

            int i = 0;
            do
            {
                // Both arguments are ints, so the upper bound is excluded: with a margin of 20 and
                // a width of 128, x ranges from 20 to 106.
                chestPos = new Vector3(Mathf.RoundToInt(UnityEngine.Random.Range(mapInfo.mapBorderSize, mapInfo.levelWidth - mapInfo.mapBorderSize - 1)), 
                    Mathf.RoundToInt(UnityEngine.Random.Range(mapInfo.mapBorderSize, mapInfo.levelHeight - mapInfo.mapBorderSize - 1)), 0);
                // Matching floor exactly rules out walls and start-block tiles, and the list check
                // keeps two chests off the same tile.
                if (ValidPlacement(chestPos, 0, LevelTile.floor) && !chestsSpawnLocations.Contains(chestPos))
                {
                    validPositionFound = true;
                    chestsSpawnLocations.Add(chestPos);
                }

                ++i;
            } while (!validPositionFound && i < 500);

            // Adding 0.5 moves the chest from the tile corner to the tile center.
            Vector3 chestPlacementPos = new Vector3(chestPos.x + 0.5f, chestPos.y + 0.5f, 0);

            // Types are used up in a fixed order: ammo, then health, weapon and large weapon. The
            // counts sum to chestsToSpawn, so each pass picks one type.
            if (chestDictionary["Ammo Chest"] > 0)
            {
                GameObject ammoChest = level.chestPrefabs.ammoChest;
                SpawnAChest(chestPlacementPos, ammoChest);
                chestDictionary["Ammo Chest"]--;
            }
            else if (chestDictionary["Health Chest"] > 0)
            {
                GameObject healthChest = level.chestPrefabs.healthChest;
                SpawnAChest(chestPlacementPos, healthChest);
                chestDictionary["Health Chest"]--;
            }
            else if (chestDictionary["Weapon Chest"] > 0)
            {
                GameObject weaponChest = level.chestPrefabs.weaponChest;
                SpawnAChest(chestPlacementPos, weaponChest);
                chestDictionary["Weapon Chest"]--;
            }
            else if (chestDictionary["Large Weapon Chest"] > 0)
            {
                GameObject largeWeaponChest = level.chestPrefabs.largeWeaponChest;
                SpawnAChest(chestPlacementPos, largeWeaponChest);
                chestDictionary["Large Weapon Chest"]--;
            }
        }
    }

    private void SpawnAChest(Vector3 chestPosition, GameObject chest)
    {
        // The copy is parented under chestParent so ClearTileMaps can remove it. It is activated
        // whatever the prefab's own active state is.
        GameObject newChest = GameObject.Instantiate(chest, mapInfo.chestParent.transform);
        newChest.SetActive(true);
        newChest.transform.position = chestPosition;
    }

    private uint DetermineChestSpawns(LevelDefinition l)
    {
        float ammoChestChance = l.chestChances.ammoChestChance;
        float healthChestChance = l.chestChances.healthChestChance;
        float weaponChestChance = l.chestChances.weaponChestChance;
        float largeWeaponChestChance = l.chestChances.largeWeaponChestChance;


        uint maxAmmoChestsToSpawn = l.maxChests.maxAmmoChestsToSpawn;
        uint maxHealthChestsToSpawn = l.maxChests.maxHealthChestsToSpawn;
        uint maxWeaponChestsToSpawn = l.maxChests.maxWeaponChestsToSpawn;
        uint maxLargeWeaponChestsToSpawn = l.maxChests.maxLargeWeaponChestsToSpawn;

        // Requires a fresh dictionary, because Add throws if these keys are already present.
        chestDictionary.Add("Ammo Chest", 0f);
        chestDictionary.Add("Health Chest", 0f);
        chestDictionary.Add("Weapon Chest", 0f);
        chestDictionary.Add("Large Weapon Chest", 0f);

        uint numChestsToSpawn = 0;
        // The total is a sum of uint fields and is used only to drive the outer loop.
        uint maxChestsToSpawn = maxAmmoChestsToSpawn + maxHealthChestsToSpawn + maxWeaponChestsToSpawn + maxLargeWeaponChestsToSpawn;

        for (; maxChestsToSpawn > 0; --maxChestsToSpawn)
        {
            // Each possible chest up to the type's maximum gets one roll. For example, a maximum
            // of 4 ammo chests with a chance of 0.25 yields 1 on average.
            for (; maxAmmoChestsToSpawn > 0; --maxAmmoChestsToSpawn)
            {
                if (UnityEngine.Random.Range(0f, 1f) < ammoChestChance)
                {
                    chestDictionary["Ammo Chest"] += 1;
                    ++numChestsToSpawn;
                }
            }

            for (; maxHealthChestsToSpawn > 0; --maxHealthChestsToSpawn)
            {
                if (UnityEngine.Random.Range(0f, 1f) < healthChestChance)
                {
                    chestDictionary["Health Chest"] += 1;
                    ++numChestsToSpawn;
                }
            }

            for (; maxWeaponChestsToSpawn > 0; --maxWeaponChestsToSpawn)
            {
                if (UnityEngine.Random.Range(0f, 1f) < weaponChestChance)
                {
                    chestDictionary["Weapon Chest"] += 1;
                    ++numChestsToSpawn;
                }
            }

            for (; maxLargeWeaponChestsToSpawn > 0; --maxLargeWeaponChestsToSpawn)
            {
                if (UnityEngine.Random.Range(0f, 1f) < largeWeaponChestChance)
                {
                    chestDictionary["Large Weapon Chest"] += 1;
                    ++numChestsToSpawn;
                }
            }
        }

        // The sum of all rolled chests; this equals the sum of the dictionary counts.
        return numChestsToSpawn;
    }

    /// <summary>
    /// Works like SpawnChests but adds a minimum distance from the start point and uses the three
    /// enemy types.
    /// </summary>
    public void SpawnEnemy(LevelDefinition level)
    {
        List<Vector2> enemySpawnLocations = new List<Vector2>();
        uint enemiesToSpawn = DetermineEnemySpawns(level);

        for (int numEnemies = 0; numEnemies < enemiesToSpawn; numEnemies++)
        {
            bool validPositionFound = false;
            Vector2 enemyPos = new Vector2();

            int i = 0;

            do
            {
                enemyPos = new Vector3(Mathf.RoundToInt(UnityEngine.Random.Range(mapInfo.mapBorderSize, mapInfo.levelWidth - mapInfo.mapBorderSize - 1)),
                    Mathf.RoundToInt(UnityEngine.Random.Range(mapInfo.mapBorderSize, mapInfo.levelHeight - mapInfo.mapBorderSize - 1)), 0);
                // A tile must be floor, at least enemySpawnDistanceFromPlayer from the start
                // point, and not yet used by another enemy.
                if (ValidPlacement(enemyPos, 0, LevelTile.floor) && ValidEnemyPlacementFromPlayer(enemyPos, level.enemies.enemySpawnDistanceFromPlayer)
                    && !enemySpawnLocations.Contains(enemyPos))
                {
                    validPositionFound = true;
                    enemySpawnLocations.Add(enemyPos);
                }

                ++i;
            } while (!validPositionFound && i < 500);

            Vector3 enemyPlacementPos = new Vector3(enemyPos.x + 0.5f, enemyPos.y + 0.5f, 0);

            // Small enemies are placed first, then medium, then large, until each type's count
            // runs out.
            if (enemyDictionary["Small Enemy"] > 0)
            {
                GameObject smallEnemy = level.enemyPrefabs.smallEnemy;
                SpawnAnEnemy(enemyPlacementPos, smallEnemy);
                enemyDictionary["Small Enemy"]--;
            }
            else if (enemyDictionary["Medium Enemy"] > 0)
            {
                GameObject mediumEnemy = level.enemyPrefabs.mediumEnemy;
                SpawnAnEnemy(enemyPlacementPos, mediumEnemy);
                enemyDictionary["Medium Enemy"]--;
            }
            else if (enemyDictionary["Large Enemy"] > 0)
            {
                GameObject largeEnemy = level.enemyPrefabs.largeEnemy;
                SpawnAnEnemy(enemyPlacementPos, largeEnemy);
                enemyDictionary["Large Enemy"]--;
            }
        }
    }

    private void SpawnAnEnemy(Vector3 enemyPosition, GameObject enemy)
    {
        // The copy is parented under enemyParent so ClearTileMaps can remove it, and it is
        // activated after being created.
        GameObject newEnemy = GameObject.Instantiate(enemy, mapInfo.enemyParent.transform);
        newEnemy.SetActive(true);
        newEnemy.transform.position = enemyPosition;
    }

    /// <summary>
    /// Determines number of enemies to spawn in. Randomly picks from the amounts provided for small, medium and large enemies and totals them.
    /// </summary>
    private uint DetermineEnemySpawns(LevelDefinition l)
    {
        float smallEnemyChance = l.enemyChances.sEnemyChance;
        float mediumEnemyChance = l.enemyChances.mEnemyChance;
        float largeEnemyChance = l.enemyChances.lEnemyChance;

        uint maxSmallEnemiesToSpawn = l.enemies.maxSmallEnemiesToSpawn;
        uint maxMediumEnemiesToSpawn = l.enemies.maxMediumEnemiesToSpawn;
        uint maxLargeEnemiesToSpawn = l.enemies.maxLargeEnemiesToSpawn;

        // These keys must not exist yet, which StartMapGeneration ensures by creating a new
        // dictionary.
        enemyDictionary.Add("Small Enemy", 0f);
        enemyDictionary.Add("Medium Enemy", 0f);
        enemyDictionary.Add("Large Enemy", 0f);

        uint numEnemiesToSpawn = 0;
        uint maxEnemiesToSpawn = maxSmallEnemiesToSpawn + maxMediumEnemiesToSpawn + maxLargeEnemiesToSpawn;

        for (; maxEnemiesToSpawn > 0; --maxEnemiesToSpawn)
        {
            // Each possible enemy up to the type's maximum gets one roll against its chance. For
            // example, a maximum of 6 small enemies with a chance of 0.5 gives 3 on average.
            for (; maxSmallEnemiesToSpawn > 0; --maxSmallEnemiesToSpawn)
            {
                if (UnityEngine.Random.Range(0f, 1f) < smallEnemyChance)
                {
                    enemyDictionary["Small Enemy"] += 1;
                    ++numEnemiesToSpawn;
                }
            }

            for (; maxMediumEnemiesToSpawn > 0; --maxMediumEnemiesToSpawn)
            {
                if (UnityEngine.Random.Range(0f, 1f) < mediumEnemyChance)
                {
                    enemyDictionary["Medium Enemy"] += 1;
                    ++numEnemiesToSpawn;
                }
            }

            for (; maxLargeEnemiesToSpawn > 0; --maxLargeEnemiesToSpawn)
            {
                if (UnityEngine.Random.Range(0f, 1f) < largeEnemyChance)
                {
                    enemyDictionary["Large Enemy"] += 1;
                    ++numEnemiesToSpawn;
                }
            }
        }

        return numEnemiesToSpawn;
    }
}
