using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    [System.Serializable]
    public class Count
    {
        public int minimum;
        public int maximum;
        public Count(int min, int max)
        {
            minimum = min;
            maximum = max;
        }
    }

    public static LevelManager instance = null;

    public int columns = 0;
    public int rows = 0;
    public Count emptyBallsCount = new Count(3, 7);
    public GameObject[] balls;
    public GameObject[] emptyBalls;
    public GameObject[] specialBalls;
    internal GameObject[] instantiatedBalls;
    internal Transform ballHolder;

    private int nrOfBalls;
    private int ballPlacementIterator;
    public float ballGap = 0;
    private float ballTargetDiameter;
    internal float targetScale;
    internal float specialTargetScale;
    internal float increment;
    private float screenWidth;
    private float screenLimitY;
    private float screenLimitX;
    int matchCount;
    Vector3 startingPoint;

    GameObject spacer;

    internal GameObject top;
    internal GameObject bottom;

    //achievementi
    bool rowAchievement;
    bool columnAchievement;
    bool halfBallsAchievement;
    bool doubleReaction;
    bool tripleReaction;
    bool quadReaction;
    bool square3by3;
    bool square4by4;
    bool square5by5;
    bool square6by6;
    bool connectAllSides;
    bool doubleEmpty;
    bool tripleEmpty;
    bool quadEmpty;
    bool oneMoveClear;

    List<float> deletedFromRows = new List<float>();
    List<float> deletedFromColumns = new List<float>(); 
    List<Vector3> deletedCoords = new List<Vector3>();
    internal List<Vector3> gridPositions = new List<Vector3>();
    List<Vector3> availableGridPositions = new List<Vector3>();
    List<float> rowPositions = new List<float>();
    List<float> columnPositions = new List<float>();

    //Instantiating singleton
    private void Awake()
    {
        Debug.Log("LM awake");
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
    
    //populates gridPositions and available gridpositions lists using columns and rows counts and ball gap, also creates a list for row and column positions for later achievement checks
    public void initialiseList()
    {
        gridPositions.Clear();
        rowPositions.Clear();
        columnPositions.Clear();
        // Outer loop on x makes gridPositions column-major: consecutive indices run up a column
        // and each new column starts rows entries later.
        for (float x = startingPoint.x; x < screenLimitX; x += increment)
        {
            for (float y = startingPoint.y; y < screenLimitY; y += increment)
            {
                gridPositions.Add(new Vector3(x, y, 0));
                // Coordinates are compared exactly, so row and column matching in the achievement
                // checks relies on balls sitting exactly on these float values.
                if (!rowPositions.Contains(y))
                {
                    rowPositions.Add(y);
                }
                if (!columnPositions.Contains(x))
                {
                    columnPositions.Add(x);
                }
            }
        }
        // nrOfBalls counts every cell; the half-balls achievement compares against it.
        nrOfBalls = gridPositions.Count();
    }

    //returns a random position and deletes it from the list so it wont be used again for something else
    Vector3 randomPosition()
    {
        // Removes the picked cell so no two placements share a position; throws if the list is
        // empty.
        int randomIndex = Random.Range(0, availableGridPositions.Count);
        Vector3 randomPosition = availableGridPositions[randomIndex];
        availableGridPositions.RemoveAt(randomIndex);
        return randomPosition;
    }

    //gets an array of gameobjects as input, instantiates them into a random gameobject spot in the grid
    IEnumerator layoutBallsAtRandom(GameObject[] ballArray, int minimum, int maximum, float spawnInterval)
    {
        // Upper bound is inclusive here, since the int overload of Random.Range excludes the
        // maximum.
        int objectCount = Random.Range(minimum, maximum + 1);
        List<Vector3> positions = new List<Vector3>();
        // All positions are reserved before the first wait, so the reservation happens when the
        // coroutine starts, not as balls spawn.
        for (int i = 0; i < objectCount; i++)
        {
            positions.Add(randomPosition());
        }

        //extra time for special balls
        if(ballArray[0].name.Contains("Special"))
        {
            yield return new WaitForSecondsRealtime(0.4f);
        }
        for (int i = 0; i < objectCount; i++)
        {
            yield return new WaitForSecondsRealtime(spawnInterval);
            GameObject ballChoice = ballArray[Random.Range(0, ballArray.Length)]; //nuber from 0 to array length
            GameObject newBall = Instantiate(ballChoice, positions[i], Quaternion.identity); //randomised position in levels space
            if (!ballArray[0].name.Contains("Special"))
            {
                newBall.transform.localScale = new Vector3(targetScale, targetScale, 0); //set scale to sceenspace
            }
            else
            {
                newBall.transform.localScale = new Vector3(specialTargetScale, specialTargetScale, 0); //set scale to sceenspace
            }
            newBall.transform.SetParent(ballHolder); //set parent for animation
        }
        // Each finished group bumps the counter; prepareFinished waits for it to reach 3.
        ballPlacementIterator++;
    }
    
    //measures both camera and 2 canvas images to calculate needed grid sparcing and ball size, also sets general class variables
    public void measureAndScale()
    {
        spacer = GameObject.Find("ArtCanvasSpacer");
        top = GameObject.Find("ArtCanvasTop");
        bottom = GameObject.Find("ArtCanvasBottom");

        ballHolder = new GameObject("Balls").transform;
        startingPoint = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 2)); //starting point, put balls to z = 0 to make scaling easier

        float orthographicSize = Camera.main.orthographicSize * 2f;
        screenWidth = orthographicSize * Screen.width / Screen.height;
        // Fraction of the screen height between the spacer and bottom canvas images; scaling the
        // full world height by it gives the world height the grid may fill.
        float proportion = (spacer.transform.position.y - bottom.transform.position.y) / Screen.height;
        float screenHeight = proportion * orthographicSize;

        // Per-axis diameter that fits after subtracting the gaps and a margin (2 world units
        // across, .3 down); the smaller of the two is taken so the grid fits both ways.
        float xDiam = (screenWidth - ballGap * (columns - 1) - 2) / columns;
        float yDiam = (screenHeight - ballGap * (rows - 1) - .3f) / rows;
        
        if(yDiam >= xDiam)
        {
            ballTargetDiameter = xDiam; //horizontally longer screen space
        }
        else
        {
            ballTargetDiameter = yDiam; //vertically longer screen space
        }

        // Normal and empty balls share this scale, measured from the first empty ball's rendered
        // width, so every normal prefab is assumed to match that width.
        targetScale = ballTargetDiameter / (emptyBalls[0].GetComponent<Renderer>().bounds.size.x); //target scale variables for both special and normal balls
        // Special balls are drawn 1.65 times a cell's diameter, which lets them overlap
        // neighbouring cells.
        specialTargetScale = (ballTargetDiameter * 1.65f) / (specialBalls[0].GetComponent<Renderer>().bounds.size.x);
        // Centres the grid horizontally in the free width and moves to the first ball's centre.
        // Example: width 10, 7 columns of 1.2 with gap .1 leaves 10-8.4-.6=1, so x moves by
        // .5+.6=1.1.
        startingPoint.x += ((screenWidth - (columns * ballTargetDiameter) - ((columns - 1) * ballGap)) / 2f) + ballTargetDiameter / 2f; //calculate starting point coordinates based on the size of grid area
        // Same centring vertically, plus .8 to raise the grid.
        startingPoint.y += ((screenHeight - (rows * ballTargetDiameter) - ((rows - 1) * ballGap)) / 2f) + ballTargetDiameter / 2f + .8f; //added upwards movement of the grid

        // Exclusive upper bounds for the grid loops; one cell's diameter past the last centre, so
        // the float steps stop after exactly columns and rows positions.
        screenLimitX = startingPoint.x + (columns * ballTargetDiameter) + ((columns - 1) * ballGap);
        screenLimitY = startingPoint.y + (rows * ballTargetDiameter) + ((rows - 1) * ballGap);
        // Distance between neighbouring ball centres; the colliders and grid loops both step by
        // it.
        increment = ballTargetDiameter + ballGap;
        // Needs startingPoint, increment and ballTargetDiameter set above, so it must run last.
        setupLevelColliders();
    }

    //clears removed balls data, fills the available positions and places empty, special and normal balls into the level
    public void placeBallsToLevel(int level)
    {
        deletedFromColumns.Clear();
        deletedFromRows.Clear();
        deletedCoords.Clear();
        // Any positions left from a previous call are not cleared first, so leftovers would be
        // added again.
        gridPositions.ForEach(item => availableGridPositions.Add(item));

        int specialCount = 0;
        // At least three special balls; from level 3 on there is one per level number.
        if (level < 3)
        {
            specialCount = 3;
        }
        else
        {
            specialCount = level;
        }

        ballPlacementIterator = 0;
        // Order matters: each coroutine reserves its positions synchronously on start, so empty
        // then special balls claim cells, and the normal-ball call below reads the remaining count
        // after them.
        StartCoroutine(layoutBallsAtRandom(emptyBalls, emptyBallsCount.minimum, emptyBallsCount.maximum, 0.01f));
        StartCoroutine(layoutBallsAtRandom(specialBalls, specialCount, specialCount, 0.2f));
        StartCoroutine(layoutBallsAtRandom(balls, availableGridPositions.Count, availableGridPositions.Count, 0.01f));
        StartCoroutine(prepareFinished());
    }

    //waits until all three ball groups are placed, then lets the game continue
    IEnumerator prepareFinished()
    {
        // Busy-waits a frame at a time; if any group fails to finish, the game is never unpaused.
        while (ballPlacementIterator != 3)
        {
            yield return null;
        }
        getAllBalls();
        GM.instance.pulsing = true;
        GM.instance.setBallMovement(false);
        GM.instance.paused = false;
    }

    //creating level boundaries from edges of the grid area
    public void setupLevelColliders()
    {
        GameObject leftBorder = new GameObject("LeftCollider");
        leftBorder.tag = "Level";
        leftBorder.GetComponent<Transform>().position = startingPoint;
        leftBorder.AddComponent<BoxCollider2D>();
        leftBorder.GetComponent<BoxCollider2D>().isTrigger = true;
        leftBorder.GetComponent<BoxCollider2D>().size = new Vector2(1, (rows + 2) * increment);
        // Offsets are relative to the first ball's centre; the integer division rows/2 puts the
        // vertical centre on a whole row, so odd row counts are off by half a cell.
        leftBorder.GetComponent<BoxCollider2D>().offset = new Vector2(-ballTargetDiameter + ballGap - .5f, ((rows / 2) * ballTargetDiameter) + ((rows / 2) * ballGap));

        GameObject rightBorder = new GameObject("RightCollider");
        rightBorder.tag = "Level";
        rightBorder.GetComponent<Transform>().position = startingPoint;
        rightBorder.AddComponent<BoxCollider2D>();
        rightBorder.GetComponent<BoxCollider2D>().isTrigger = true;
        rightBorder.GetComponent<BoxCollider2D>().size = new Vector2(1, (rows + 2) * increment);
        rightBorder.GetComponent<BoxCollider2D>().offset = new Vector2((columns * ballTargetDiameter) + ((columns - 1) * ballGap) + .5f, ((rows / 2) * ballTargetDiameter) + ((rows / 2) * ballGap));

        GameObject topBorder = new GameObject("TopCollider");
        topBorder.tag = "Level";
        topBorder.GetComponent<Transform>().position = startingPoint;
        topBorder.AddComponent<BoxCollider2D>();
        topBorder.GetComponent<BoxCollider2D>().isTrigger = true;
        topBorder.GetComponent<BoxCollider2D>().size = new Vector2((columns + 2) * increment, 1);
        topBorder.GetComponent<BoxCollider2D>().offset = new Vector2((columns / 2) *  (ballTargetDiameter + ballGap), (rows * ballTargetDiameter) + ((rows - 1) * ballGap) + .5f);

        GameObject bottomBorder = new GameObject("BottomCollider");
        bottomBorder.tag = "Level";
        bottomBorder.GetComponent<Transform>().position = startingPoint;
        bottomBorder.AddComponent<BoxCollider2D>();
        bottomBorder.GetComponent<BoxCollider2D>().isTrigger = true;
        bottomBorder.GetComponent<BoxCollider2D>().size = new Vector2((columns + 2) * increment, 1);
        // Sits one diameter plus .5 below the first row's centre.
        bottomBorder.GetComponent<BoxCollider2D>().offset = new Vector2((columns / 2) * (ballTargetDiameter + ballGap), -ballTargetDiameter -.5f);
    }

    //put all active balls into instantiatedBalls array for future use
    public void getAllBalls()
    {
        instantiatedBalls = GameObject.FindGameObjectsWithTag("Ball");
    }

    //disables every balls colliders - prevents unwanted overlaps when animating balls
    public void disableBallColliders()
    {
        getAllBalls();
        for (int i = 0; i < instantiatedBalls.Length; i++)
        {
            // Checks for a collider here, but enableBallColliders does not and will throw on a
            // ball without one.
            if(instantiatedBalls[i].GetComponent<BoxCollider2D>() != null)
            instantiatedBalls[i].GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    //enables balls colliders
    public void enableBallColliders()
    {
        getAllBalls();
        for (int i = 0; i < instantiatedBalls.Length; i++)
        {
            instantiatedBalls[i].GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    //used to check if special balls are in the level, returns a bool
    public bool getSpecialBalls()
    {
        // Matches only an object named exactly "Ball_Special"; instantiated copies get "(Clone)"
        // appended by Unity, so the name must come from elsewhere.
        if(GameObject.Find("Ball_Special"))
            return true;
        return false;
    }
    
    //drops more balls if the level is new version from "LevelUp" method
    public void dropMoreBalls()
    {
        // Refills exactly the cells recorded by destroyBall; cells cleared through
        // destroyMovingBall stay empty.
        for (int i = 0; i < deletedCoords.Count; i++)
        {
            GameObject ball = balls[Random.Range(0, balls.Length)];
            GameObject newBall = Instantiate(ball, deletedCoords[i], Quaternion.identity); //randomised position in levels space
            newBall.transform.localScale = new Vector3(targetScale, targetScale, 0); //set scale to sceenspace
            newBall.transform.SetParent(ballHolder); //set parent for animation
        }
        //get all balls and reset deleted balls data
        getAllBalls();
        // Clearing the deleted data here keeps the next level from refilling the same cells twice.
        resetRemovedBalls();
    }

    //gets a gameobject as input, destroys it, calls method for removing it from the array
    public void destroyBall(GameObject ballToDestroy)
    {
        // Record the position before Destroy, while the transform is still valid.
        addBallforAchievement(ballToDestroy);

        removeBallFromArray(ref instantiatedBalls, ballToDestroy);
        Destroy(ballToDestroy);
    }

    //destroys a ball which should only be moving balls - doesnt store removed balls coordinates for repopulating on a new level
    public void destroyMovingBall(GameObject ballToDestroy)
    {
        removeBallFromArray(ref instantiatedBalls, ballToDestroy);
        Destroy(ballToDestroy);
    }

    //removes a gameobject from the given array based on the input
    void removeBallFromArray(ref GameObject[] ballArray, GameObject target)
    {
        if (ballArray == null)
            return;
        // Rebuilds the array without the target; every matching reference is dropped, and a
        // missing target leaves it unchanged.
        ballArray = (from val in ballArray where val != target select val).ToArray();
    }

    //check for achievements
    public void checkAchievement(Ball ball)
    {
        //if coll
        if (!columnAchievement)
        {
            matchCount = 0;
            for (int i = 0; i < columnPositions.Count; i++)
            {
                // Counts cleared balls in this column; reaching columnPositions.Count treats the
                // column as cleared, which only works when columns and rows are equal.
                matchCount = deletedCoords.Where(val => val.x == columnPositions[i]).ToArray().Length;
                if (matchCount >= columnPositions.Count)
                {
                    columnAchievement = true;
                    GM.instance.achievementCount++;
                    StartCoroutine(VFXManager.instance.displayAchievement(1, 500));
                    GM.instance.addScore(500);
                    GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Column achievement", GM.instance.level);
                    GM.FBlogAchiev("Column achievement");
                    break;
                }
            }
        }

        //if row coll
        if (!rowAchievement)
        {
            matchCount = 0;
            for (int i = 0; i < rowPositions.Count; i++)
            {
                matchCount = deletedCoords.Where(val => val.y == rowPositions[i]).ToArray().Length;
                if (matchCount >= rowPositions.Count)
                {
                    rowAchievement = true;
                    GM.instance.achievementCount++;
                    StartCoroutine(VFXManager.instance.displayAchievement(2, 500));
                    GM.instance.addScore(500);
                    GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Row achievement", GM.instance.level);
                    GM.FBlogAchiev("Row achievement");
                    break;
                }
            }
        }

        //if half balls
        if (deletedCoords.Count >= nrOfBalls /2 && !halfBallsAchievement)
        {
            halfBallsAchievement = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(3, 2000));
            GM.instance.addScore(2000);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Half balls achievement", GM.instance.level);
            GM.FBlogAchiev("Half balls achievement");
        }

        //if oneclick level win
        if ((GM.instance.level < 4 && ball.clearedSpecBalls == 3) || (GM.instance.level > 3 && ball.clearedSpecBalls == GM.instance.level))
        {
            if (!oneMoveClear)
            {
                oneMoveClear = true;
                GM.instance.achievementCount++;
                StartCoroutine(VFXManager.instance.displayAchievement(4, 1000));
                GM.instance.addScore(1000);
                GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "One move levelclear", GM.instance.level);
                GM.FBlogAchiev("One move levelclear");
            }
        }

        //if instant 2
        if (ball.clearedSpecBalls == 2 && !doubleReaction)
        {
            doubleReaction = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(5, 500));
            GM.instance.addScore(500);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Double reaction", GM.instance.level);
            GM.FBlogAchiev("Double reaction");
        }
        else if (doubleReaction && ball.clearedSpecBalls == 3 && !tripleReaction)
        {
            tripleReaction = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(6, 1000));
            GM.instance.addScore(1000);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Triple reaction", GM.instance.level);
            GM.FBlogAchiev("Triple reaction");
        }
        else if (tripleReaction && ball.clearedSpecBalls == 4 && !quadReaction)
        {
            quadReaction = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(15, 1500));
            GM.instance.addScore(1500);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Quad reaction", GM.instance.level);
            GM.FBlogAchiev("Quad reaction");
        }

        //if 3byt3
        if (!square3by3 && checkSquareAchievement(3))
        {
            square3by3 = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(7, 1000));
            GM.instance.addScore(1000);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "3 by 3 square", GM.instance.level);
            GM.FBlogAchiev("3 by 3 square");
        }

        //if 4by4
        if (square3by3 && !square4by4 && checkSquareAchievement(4))
        {
            square4by4 = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(8, 1500));
            GM.instance.addScore(1500);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "4 by 4 square", GM.instance.level);
            GM.FBlogAchiev("4 by 4 square");
        }

        //if 5by5
        if (square4by4 && !square5by5 && checkSquareAchievement(5))
        {
            square5by5 = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(9, 2000));
            GM.instance.addScore(2000);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "5 by 5 square", GM.instance.level);
            GM.FBlogAchiev("5 by 5 square");
        }

        //if 6by6
        if (square5by5 && !square6by6 && checkSquareAchievement(6))
        {
            square6by6 = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(10, 2500));
            GM.instance.addScore(2500);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "6 by 6 square", GM.instance.level);
            GM.FBlogAchiev("6 by 6 square");
        }

        //connect all sides achievement
        if (!connectAllSides && deletedCoords.Any(val => val.x == columnPositions[columnPositions.Count -1]) && deletedCoords.Any(val => val.x == columnPositions[0])
            && deletedCoords.Any(val => val.y == rowPositions[rowPositions.Count - 1]) && deletedCoords.Any(val => val.y == rowPositions[0]))
        {
            connectAllSides = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(11, 1000));
            GM.instance.addScore(1000);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Connect all sides", GM.instance.level);
            GM.FBlogAchiev("Connect all sides");
        }

        //empty balls x2
        if(!doubleEmpty && ball.clearedEmptyBalls == 2)
        {
            doubleEmpty = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(12, 500));
            GM.instance.addScore(500);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Double empty", GM.instance.level);
            GM.FBlogAchiev("Double empty");
        }

        //empty balls x3
        if (doubleEmpty && !tripleEmpty && ball.clearedEmptyBalls == 3)
        {
            tripleEmpty = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(13, 1000));
            GM.instance.addScore(1000);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Triple empty", GM.instance.level);
            GM.FBlogAchiev("Triple empty");
        }

        //empty balls x4
        if (tripleEmpty && !quadEmpty && ball.clearedEmptyBalls == 4)
        {
            quadEmpty = true;
            GM.instance.achievementCount++;
            StartCoroutine(VFXManager.instance.displayAchievement(14, 1500));
            GM.instance.addScore(1500);
            GM.instance.googleAnalytics.LogEvent("Progression", "Achievement", "Quad empty", GM.instance.level);
            GM.FBlogAchiev("Quad empty");
        }
    }

    //method for checking if square achievements get met
    bool checkSquareAchievement(int size)
    {
        // Only squares containing the last cleared ball are searched; the hard-coded 7 and 48
        // assume a 7 by 7 grid in column-major order.
        var index = gridPositions.FindIndex(val => val == deletedCoords.Last());
        for (int i = -size + 1; i < 1; i++)
        {
            for (int j = -size + 1; j < 1; j++)
            {
                // Tries every top-left corner that keeps the last ball inside a size-by-size
                // square; indices outside 0..48 less the square's span, and corners whose square
                // would run past the column's last row into the next column, are skipped.
                var startingPoint = index + (i * 7) + j;
                if (startingPoint < 0 || startingPoint > (48 - ((size - 1) * 7) - (size - 1)) || startingPoint % 7 > 7 - size) {
                    continue;
                }
                var startingCoords = gridPositions[startingPoint];
                int count = 0;
                for (int k = 0; k < size; k++)
                {
                    for (int l = 0; l < size; l++)
                    {
                        var nextPoint = startingPoint + (k * 7) + l;
                        var nextCoords = gridPositions[nextPoint];
                        if (!deletedCoords.Contains(nextCoords))
                        {
                            // Setting k past size ends both loops at the first missing cell, so
                            // count only reaches size*size on a full square.
                            k = 10;
                            break;
                        }
                        count++;
                    }
                }
                if (count == size * size)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //used for list cleanup
    public void resetRemovedBalls()
    {
        deletedFromColumns.Clear();
        deletedFromRows.Clear();
        deletedCoords.Clear();
    }
    
    //destroys every ball existing in the level - level start and level end
    public void destroyBalls()
    {
        for (int i = 0; i < instantiatedBalls.Length; i++)
        {
            Destroy(instantiatedBalls[i]);
        }
        // Balls are destroyed by Unity at frame end; nulling the slots here keeps the array from
        // holding references to them.
        System.Array.Clear(instantiatedBalls, 0, instantiatedBalls.Length);
        resetRemovedBalls();
    }

    //methods for dealing with additive achievements that happen throughout a level - like destroying 5 balls in a level gives achievement 
    public void addBallforAchievement(GameObject ball)
    {
        deletedFromRows.Add(ball.transform.position.y);
        deletedFromColumns.Add(ball.transform.position.x);
        // Float positions are stored exactly as the ball sits; a ball moved off its cell will
        // never match a grid position.
        deletedCoords.Add(ball.transform.position);
    }

    //disable and enable balls for a small delay so the player cant make a move still - throughout level changes
    public void disableBalls()
    {
        for (int i = 0; i < instantiatedBalls.Length; i++)
        {
            instantiatedBalls[i].SetActive(false);
        }
    }
    public void enableBalls()
    {
        for (int i = 0; i < instantiatedBalls.Length; i++)
        {
            instantiatedBalls[i].SetActive(true);
        }
    }

    //returns all current balls
    public GameObject[] getBalls()
    {
        return instantiatedBalls;
    }

    //resetting achievements after reaching the limit 14, every 14 levels you can unlock the same achievement again
    public void resetAchievements()
    {
        columnAchievement = false;
        rowAchievement = false;
        halfBallsAchievement = false;
        doubleReaction = false;
        tripleReaction = false;
        quadReaction = false;
        square3by3 = false;
        square4by4 = false;
        square5by5 = false;
        square6by6 = false;
        connectAllSides = false;
        doubleEmpty = false;
        tripleEmpty = false;
        quadEmpty = false;
        oneMoveClear = false;
    }
}
