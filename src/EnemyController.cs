/*
 * Drives one ghost over a grid of Intersect nodes. Each frame it advances its mode schedule, moves
 * toward its target node, checks for release from the house, tests overlap with the player and
 * notices when an eaten ghost has reached home. Movement runs node to node: on arrival,
 * ChooseNextDirection picks the neighbour closest to a target point that depends on the mode (a
 * per-type chase target, the scatter corner runningHome, a random cell when afraid, the house when
 * eaten). Every mode switch goes through ChangeMode, which keeps previousMode and swaps speeds.
 * The ghost reads the shared grid GameplayController.instance.grid and reports deaths and
 * eaten ghosts to GameplayController.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public enum Mode
    {
        Chase,
        Running,
        Afraid,
        Eaten
    }
    public enum GhostType
    {
        Red,
        Yellow,
        Purple,
        Green
    }
    /// <summary>
    /// Seconds since Start or Restart, compared against the per-type release thresholds in
    /// ReleaseEnemy.
    /// </summary>
    [HideInInspector]
    public float releaseTimer = 0;

    public bool isInHouse;
    public bool canMove;
    public Intersect startingPosition;
    public Intersect runningHome;
    public Intersect house;
    public Sprite eyesUp;
    public Sprite eyesLeft;
    public Sprite eyesDown;
    public Sprite eyesRight;
    public RuntimeAnimatorController moveUp;
    public RuntimeAnimatorController moveDown;
    public RuntimeAnimatorController moveLeft;
    public RuntimeAnimatorController moveRight;
    public RuntimeAnimatorController pale;
    public RuntimeAnimatorController afraid;

    public GhostType ghostType = GhostType.Red;
    /// <summary>
    /// Ghosts begin in Running, which steers toward the runningHome corner.
    /// </summary>
    private Mode currentMode = Mode.Running;
    private Mode previousMode;
    [HideInInspector]
    public float moveSpeed=5.9f;
    [HideInInspector]
    public float normalSpeed=5.9f;
    [HideInInspector]
    public float afraidSpeed=2.9f;
    [HideInInspector]
    public float eatenSpeed=15f;
    /// <summary>
    /// Seconds after which the yellow, purple and green ghosts leave the house.
    /// </summary>
    [HideInInspector]
    public int yellowRelease = 5;
    [HideInInspector]
    public int purpleRelease = 15;
    [HideInInspector]
    public int greenRelease = 20;
    [HideInInspector]
    public int afraidDuration = 10;
    [HideInInspector]
    public int blinkingStartTime = 7;
    /// <summary>
    /// Running and chase durations for stages 1 to 4 of the schedule; stage 4 reads only its
    /// running timer, so the chase that follows has no end.
    /// </summary>
    [HideInInspector]
    public int runningModeTimer1 = 7;
    [HideInInspector]
    public int chaseModeTimer1 = 20;
    [HideInInspector]
    public int runningModeTimer2 = 7;
    [HideInInspector]
    public int chaseModeTimer2 = 20;
    [HideInInspector]
    public int runningModeTimer3 = 5;
    [HideInInspector]
    public int chaseModeTimer3 = 20;
    [HideInInspector]
    public int runningModeTimer4 = 5;
    [HideInInspector]
    public int chaseModeTimer4 = 20;

    /// <summary>
    /// Current stage of the running/chase schedule, from 1 to 4.
    /// </summary>
    private int changeModeCounter = 1;
    private float modeTimer;
    private float afraidTimer;
    private float blinkingTimer;
    /// <summary>
    /// Tracks which controller the blinking last applied, so each toggle alternates afraid and
    /// pale.
    /// </summary>
    private bool afraidModeToPale;
    private GameObject player;
    /// <summary>
    /// Null while the ghost travels between nodes; it is set to the reached node only during
    /// arrival handling in Move.
    /// </summary>
    private Intersect currentPosition;
    private Intersect targetPosition;
    private Intersect previousPosition;
    private Vector2 direction;
    private Vector2 nextDirection;
    /// <summary>
    /// Speed to restore when Afraid ends.
    /// </summary>
    private float previousSpeed = 0.0f;

    void Start()
    {        
        player = GameObject.FindGameObjectWithTag("Player");
        // The spawn point must sit on an Intersect cell so that currentPosition has a node to read
        // neighbours from.
        Intersect c = GetIntersectPosition(transform.localPosition);
        if (c != null)
        {
            currentPosition = c;
        }
        // A housed ghost faces up toward its first neighbour and waits for release; others start
        // leftward and choose by mode.
        if (isInHouse)
        {
            direction = Vector2.up;
            targetPosition = currentPosition.nearestIntersect[0];
        }
        else
        {
            direction = Vector2.left;
            targetPosition = ChooseNextDirection();
        }
        previousPosition = currentPosition;
        UpdateAnimatorController();
    }
    public void Restart()
    {
        canMove = true;
        transform.GetComponent<SpriteRenderer>().enabled = true;
        // Position and currentPosition are both reset to startingPosition so that the node and the
        // transform agree.
        transform.position = startingPosition.transform.position;
        currentMode = Mode.Running;
        releaseTimer = 0.0f;
        changeModeCounter = 1;
        modeTimer = 0;
        moveSpeed = normalSpeed;
        previousSpeed = 0.0f;
        // Every ghost except the object named "Red Enemy" goes back into the house on restart.
        if (transform.name != "Red Enemy")
        {
            isInHouse = true;
        }
        currentPosition = startingPosition;
        if (isInHouse)
        {
            direction = Vector2.up;
            targetPosition = currentPosition.nearestIntersect[0];
        }
        else
        {
            direction = Vector2.left;
            targetPosition = ChooseNextDirection();
        }
        previousPosition = currentPosition;
        UpdateAnimatorController();

    }
    private void Update()
    {
        // When canMove is false, all timers and movement freeze, not only motion.
        if (canMove)
        {
            ModeUpdate();
            Move();
            ReleaseEnemy();
            CheckCollission();
            CheckIsInHouse();
        }
    }

    private void CheckIsInHouse()
    {
        // Only eaten ghosts are checked; reaching a cell whose Intersect has isHouse ends the
        // eaten trip.
        if (currentMode == Mode.Eaten)
        {
            GameObject currentTile = GetPathPosition(transform.position);

            if (currentTile != null && currentTile.transform.GetComponent<Intersect>() != null && currentTile.transform.GetComponent<Intersect>().isHouse)
            {
                moveSpeed = normalSpeed;
                Intersect c = GetIntersectPosition(transform.position);
                if (c != null)
                {
                    currentPosition = c;
                    // The ghost leaves upward just as at spawn, returns to Chase at normal speed,
                    // and, because isInHouse stays false, Move drives it out at once.
                    direction = Vector2.up;
                    targetPosition = currentPosition.nearestIntersect[0];
                    previousPosition = currentPosition;
                    currentMode = Mode.Chase;
                    UpdateAnimatorController();
                }
            }
        }
    }

    private void CheckCollission()
    {

        // Boxes start at each transform's position and are a quarter of the sprite's size; with
        // 1x1 sprites, a hit needs the positions within 0.25 on both axes.
        Rect enemyBox = new Rect(transform.position, transform.GetComponent<SpriteRenderer>().sprite.bounds.size / 4);
        Rect playerBox = new Rect(player.transform.position, player.transform.GetComponent<SpriteRenderer>().sprite.bounds.size / 4);
        if (enemyBox.Overlaps(playerBox))
        {
            // An afraid ghost is eaten; a ghost already in Eaten ignores the player.
            if (currentMode == Mode.Afraid)
            {
                Eaten();
            }
            else if (currentMode == Mode.Running || currentMode == Mode.Chase)
            {
                GameplayController.instance.PlayerDied();
            }
        }
    }

    private void Eaten()
    {
        // counter is the number of ghosts eaten in the current fright, and ScoreCounter turns it
        // into points; StartAfraidMode resets it to 0.
        GameplayController.instance.counter++;
        GameController.instance.currentScore += GameplayController.instance.ScoreCounter(GameplayController.instance.counter);
        GameplayController.instance.StartConsumed(this);
        currentMode = Mode.Eaten;
        // moveSpeed is raised to eatenSpeed for the trip home; CheckIsInHouse later sets
        // normalSpeed rather than previousSpeed.
        previousSpeed = moveSpeed;
        moveSpeed = eatenSpeed;
        UpdateAnimatorController();

    }

    private void UpdateAnimatorController()
    {
        if (currentMode != Mode.Afraid && currentMode != Mode.Eaten)
        {
            if (direction == Vector2.up)
            {
                transform.GetComponent<Animator>().runtimeAnimatorController = moveUp;
            }
            else if (direction == Vector2.down)
            {
                transform.GetComponent<Animator>().runtimeAnimatorController = moveDown;
            }
            else if (direction == Vector2.left)
            {
                transform.GetComponent<Animator>().runtimeAnimatorController = moveLeft;
            }
            else if (direction == Vector2.right)
            {
                transform.GetComponent<Animator>().runtimeAnimatorController = moveRight;
            }
            else
            {
                // A zero or non-axis direction falls back to the left-facing animation.
                transform.GetComponent<Animator>().runtimeAnimatorController = moveLeft;
            }
        }
        else if (currentMode == Mode.Afraid)
        {
            transform.GetComponent<Animator>().runtimeAnimatorController = afraid;
        }
        else if (currentMode == Mode.Eaten)
        {
            // Clearing the animator keeps it from overwriting the static eye sprite chosen below.
            transform.GetComponent<Animator>().runtimeAnimatorController = null;
            if (direction == Vector2.up)
            {
                transform.GetComponent<SpriteRenderer>().sprite = eyesUp;
            }
            else if (direction == Vector2.down)
            {
                transform.GetComponent<SpriteRenderer>().sprite = eyesDown;
            }
            else if (direction == Vector2.left)
            {
                transform.GetComponent<SpriteRenderer>().sprite = eyesLeft;
            }
            else if (direction == Vector2.right)
            {
                transform.GetComponent<SpriteRenderer>().sprite = eyesRight;
            }
        }
    }

    private void Move()
    {
        // Motion happens only with a target node, one different from currentPosition, and once the
        // ghost is out of the house.
        if (targetPosition != currentPosition && targetPosition != null && !isInHouse)
        {
            // On overshooting the target, the ghost snaps onto the node and picks the next one, so
            // no position error builds up between nodes.
            if (CheckDetection())
            {
                currentPosition = targetPosition;
                transform.localPosition = currentPosition.transform.position;
                // A teleporter node moves the ghost to its gateWay, and the next choice is made
                // from there.
                GameObject otherPortal = GetTeleporter(currentPosition.transform.position);
                if (otherPortal != null)
                {
                    transform.localPosition = otherPortal.transform.position;
                    currentPosition = otherPortal.GetComponent<Intersect>();
                }
                targetPosition = ChooseNextDirection();
                previousPosition = currentPosition;
                currentPosition = null;
                UpdateAnimatorController();
            }
            else
            {
                // Otherwise the ghost slides along direction at moveSpeed units per second.
                transform.localPosition += ((Vector3)(direction * moveSpeed) * Time.deltaTime);
            }
        }
    }

    private void ModeUpdate()
    {
        // modeTimer does not run while Afraid, so a fright pauses the running/chase schedule
        // instead of using it up.
        if (currentMode != Mode.Afraid)
        {
            modeTimer += Time.deltaTime;
            if (changeModeCounter == 1)
            {
                // Stage 1 example: Running for 7 s, then Chase for 20 s, then stage 2 begins in
                // Running; stage 4 switches to Chase after 5 s and stays there.
                if (currentMode == Mode.Running && modeTimer > runningModeTimer1)
                {
                    ChangeMode(Mode.Chase);
                    modeTimer = 0;
                }
                if (currentMode == Mode.Chase && modeTimer > chaseModeTimer1)
                {
                    changeModeCounter = 2;
                    ChangeMode(Mode.Running);
                    modeTimer = 0;
                }
            }
            else if (changeModeCounter == 2)
            {
                if (currentMode == Mode.Running && modeTimer > runningModeTimer2)
                {
                    ChangeMode(Mode.Chase);
                    modeTimer = 0;
                }
                if (currentMode == Mode.Chase && modeTimer > chaseModeTimer2)
                {
                    changeModeCounter = 3;
                    ChangeMode(Mode.Running);
                    modeTimer = 0;
                }
            }
            else if (changeModeCounter == 3)
            {
                if (currentMode == Mode.Running && modeTimer > runningModeTimer3)
                {
                    ChangeMode(Mode.Chase);
                    modeTimer = 0;
                }
                if (currentMode == Mode.Chase && modeTimer > chaseModeTimer3)
                {
                    changeModeCounter = 4;
                    ChangeMode(Mode.Running);
                    modeTimer = 0;
                }
            }
            else if (changeModeCounter == 4)
            {
                if (currentMode == Mode.Running && modeTimer > runningModeTimer4)
                {
                    ChangeMode(Mode.Chase);
                    modeTimer = 0;
                }
            }
        }
        else if (currentMode == Mode.Afraid)
        {
            afraidTimer += Time.deltaTime;
            // After afraidDuration seconds the ghost returns to the mode it had before the fright,
            // and the normal music resumes.
            if (afraidTimer >= afraidDuration)
            {
                afraidTimer = 0;
                ChangeMode(previousMode);
                
                if(MusicController.instance != null && GameController.instance != null && GameController.instance.isMusicOn)
                {
                    MusicController.instance.PlayGameplaySound();
                }
            }

            // From blinkingStartTime until the fright ends, the controller flips every 0.1 s; with
            // 7 and 10 that gives about 30 flips over the last 3 s.
            if (afraidTimer >= blinkingStartTime)
            {
                blinkingTimer += Time.deltaTime;
                if (blinkingTimer >= 0.1f)
                {
                    blinkingTimer = 0;
                    if (afraidModeToPale)
                    {
                        transform.GetComponent<Animator>().runtimeAnimatorController = afraid;
                        afraidModeToPale = false;
                    }
                    else
                    {
                        transform.GetComponent<Animator>().runtimeAnimatorController = pale;
                        afraidModeToPale = true;
                    }
                }
            }
        }

    }

    private void ChangeMode(Mode m)
    {
        // Leaving Afraid restores the speed saved on entry, and entering Afraid saves the current
        // speed first; Afraid to Afraid restores and then saves the same value, so the speed stays
        // right.
        if (currentMode == Mode.Afraid)
        {
            moveSpeed = previousSpeed;
        }
        if (m == Mode.Afraid)
        {
            previousSpeed = moveSpeed;
            moveSpeed = afraidSpeed;
        }
        // previousMode changes only on a real change, so a second fright keeps the mode that came
        // before the first one.
        if (currentMode != m)
        {
            previousMode = currentMode;
            currentMode = m;
        }
        UpdateAnimatorController();
    }
    public void StartAfraidMode()
    {
        // Eaten ghosts ignore a new fright; for the others, the fright timer and the shared
        // eat-chain counter restart.
        if (currentMode != Mode.Eaten)
        {
            afraidTimer = 0;
            GameplayController.instance.counter=0;
            ChangeMode(Mode.Afraid);
        }

        if(GameController.instance != null && MusicController.instance != null && GameController.instance.isMusicOn)
        {
            MusicController.instance.PlayCoinRush();
        }
    }

    private Vector2 GetRedTargetPos()
    {
        // Red aims at the player's rounded cell.
        Vector2 p = player.transform.localPosition;
        return new Vector2(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y));
    }
    private Vector2 GetYellowTargetPos()
    {
        Vector2 p = player.transform.localPosition;
        // PlayerController.position serves as the player's movement direction; for example, a
        // player at (10.4, 7.6) moving (1, 0) gives a target of (14, 8).
        Vector2 playerMoveDir = player.GetComponent<PlayerController>().position;
        int posX = Mathf.RoundToInt(p.x);
        int posY = Mathf.RoundToInt(p.y);
        Vector2 pivotPos = new Vector2(posX, posY);
        return pivotPos + 4 * playerMoveDir;
    }
    private Vector2 GetPurpleTargetPos()
    {
        Vector2 p = player.transform.localPosition;
        Vector2 playerMoveDir = player.GetComponent<PlayerController>().position;
        int posX = Mathf.RoundToInt(p.x);
        int posY = Mathf.RoundToInt(p.y);
        Vector2 playerPos = new Vector2(posX, posY);
        // The pivot is two cells ahead of the player.
        Vector2 pivotPos = playerPos + 2 * playerMoveDir;

        // Needs a scene object named exactly "Red Enemy".
        Vector2 g = GameObject.Find("Red Enemy").transform.localPosition;
        int _gposX = Mathf.RoundToInt(g.x);
        int _gposY = Mathf.RoundToInt(g.y);
        g = new Vector2(_gposX, _gposY);
        // The red-to-pivot distance is doubled and added to both axes of red's cell; for example,
        // red at (5, 5) and pivot at (8, 9) give distance 5, so the target is (15, 15).
        float distance = GetDistance(g, pivotPos);
        distance *= 2;
        pivotPos = new Vector2(g.x + distance, g.y + distance);

        return pivotPos;
    }
    private Vector2 GetGreenTargetPos()
    {
        Vector2 p = player.transform.localPosition;
        // At a distance of 8 or more, Green targets the player's cell; closer than that, it heads
        // for its scatter corner, and exactly 8 takes the first branch.
        float distance = GetDistance(transform.localPosition, p);
        Vector2 pos = Vector2.zero;
        if (distance >= 8)
        {
            int posX = Mathf.RoundToInt(p.x);
            int posY = Mathf.RoundToInt(p.y);
            pos = new Vector2(posX, posY);
        }
        else if (distance <= 8)
        {
            pos = runningHome.transform.position;
        }

        return pos;
    }

    private Vector2 GetTargetPath()
    {
        Vector2 targetPos = Vector2.zero;

        if (ghostType == GhostType.Red)
        {
            targetPos = GetRedTargetPos();
        }
        else if (ghostType == GhostType.Yellow)
        {
            targetPos = GetYellowTargetPos();
        }
        else if (ghostType == GhostType.Purple)
        {
            targetPos = GetPurpleTargetPos();
        }
        else if (ghostType == GhostType.Green)
        {
            targetPos = GetGreenTargetPos();
        }
        return targetPos;
    }

    private Vector2 GetRandomPath()
    {
        // The upper bounds are exclusive, giving x in 0 to 27 and y in 0 to 35.
        int x = UnityEngine.Random.Range(0, GameplayController.width);
        int y = UnityEngine.Random.Range(0, GameplayController.height);
        return new Vector2(x, y);
    }

    private void ReleaseYellow()
    {
        // Each release method acts only on its own type, so one shared timer can release each
        // ghost at its own threshold.
        if (ghostType == GhostType.Yellow)
        {
            if (isInHouse)
            {
                isInHouse = false;
            }
        }
    }

    private void ReleasePurple()
    {
        if (ghostType == GhostType.Purple)
        {
            if (isInHouse)
            {
                isInHouse = false;
            }
        }
    }

    private void ReleaseGreen()
    {
        if (ghostType == GhostType.Green)
        {
            if (isInHouse)
            {
                isInHouse = false;
            }
        }
    }

    private void ReleaseEnemy()
    {
        // With the defaults, yellow leaves after 5 s, purple after 15 s and green after 20 s.
        releaseTimer += Time.deltaTime;
        if (releaseTimer > yellowRelease)
        {
            ReleaseYellow();
        }
        if (releaseTimer > purpleRelease)
        {
            ReleasePurple();
        }
        if (releaseTimer > greenRelease)
        {
            ReleaseGreen();
        }
    }

    private Intersect ChooseNextDirection()
    {
        // The target depends on the mode; in Eaten it is the house, so the eyes route back home.
        Vector2 targetPos = Vector2.zero;
        if (currentMode == Mode.Chase)
        {
            targetPos = GetTargetPath();
        }
        else if (currentMode == Mode.Running)
        {
            targetPos = runningHome.transform.position;
        }
        else if (currentMode == Mode.Afraid)
        {
            targetPos = GetRandomPath();
        }
        else if (currentMode == Mode.Eaten)
        {
            targetPos = house.transform.position;
        }
        Intersect moveToIntersect = null;
        Intersect[] foundIntersect = new Intersect[4];
        Vector2[] foundDirection = new Vector2[4];
        int nodeCounter = 0;
        // The reverse of the current direction is excluded, so a ghost does not turn back at a
        // node.
        for (int i = 0; i < currentPosition.nearestIntersect.Length; i++)
        {
            if (currentPosition.possibleDirection[i] != direction * -1)
            {
                if (currentMode != Mode.Eaten)
                {
                    GameObject currentTile = GetPathPosition(currentPosition.transform.position);
                    // At the house entrance, ghosts that are not eaten cannot choose down, so only
                    // eaten eyes re-enter.
                    if (currentTile.transform.GetComponent<Intersect>().isHouseEntrance)
                    {
                        if (currentPosition.possibleDirection[i] != Vector2.down)
                        {
                            foundIntersect[nodeCounter] = currentPosition.nearestIntersect[i];
                            foundDirection[nodeCounter] = currentPosition.possibleDirection[i];
                            nodeCounter++;
                        }
                    }
                    else
                    {
                        foundIntersect[nodeCounter] = currentPosition.nearestIntersect[i];
                        foundDirection[nodeCounter] = currentPosition.possibleDirection[i];
                        nodeCounter++;
                    }
                }
                else
                {
                    foundIntersect[nodeCounter] = currentPosition.nearestIntersect[i];
                    foundDirection[nodeCounter] = currentPosition.possibleDirection[i];
                    nodeCounter++;
                }
            }
        }
        if (foundIntersect.Length == 1)
        {
            moveToIntersect = foundIntersect[0];
            direction = foundDirection[0];
        }
        if (foundIntersect.Length > 1)
        {
            // The starting value is larger than any distance on the grid, so the first candidate
            // always wins the first comparison.
            float least = 100000;


            // Unfilled slots keep a zero direction and are skipped; on a tie the earlier neighbour
            // wins; with no candidate, null is returned and Move stops.
            for (int i = 0; i < foundIntersect.Length; i++)
            {
                if (foundDirection[i] != Vector2.zero)
                {
                    float dist = GetDistance(foundIntersect[i].transform.position, targetPos);
                    if (dist < least)
                    {
                        least = dist;
                        moveToIntersect = foundIntersect[i];
                        direction = foundDirection[i];
                    }
                }
            }
        }
        return moveToIntersect;
    }

    private Intersect GetIntersectPosition(Vector2 position)
    {
        // The cast truncates toward zero, while GetPathPosition rounds, so 3.6 maps to 3 here and
        // to 4 there.
        GameObject tileObject = GameplayController.instance.grid[(int)position.x, (int)position.y];
        if (tileObject != null)
        {
            if (tileObject.GetComponent<Intersect>() != null)
            {
                return tileObject.GetComponent<Intersect>();
            }
        }
        return null;
    }
    private GameObject GetPathPosition(Vector2 position)
    {
        int posX = Mathf.RoundToInt(position.x);
        int posY = Mathf.RoundToInt(position.y);
        GameObject tileObject = GameplayController.instance.grid[posX, posY];
        if (tileObject != null)
        {
            return tileObject;
        }
        return null;
    }

    private GameObject GetTeleporter(Vector2 pos)
    {

        GameObject tile = GameplayController.instance.grid[(int)pos.x, (int)pos.y];
        if (tile != null)
        {
            if (tile.GetComponent<Intersect>().isTeleporter)
            {
                // Returns the paired gateWay object of a teleporter node, or null for other nodes.
                return tile.GetComponent<Intersect>().gateWay;
            }
        }
        return null;
    }

    private float LengthFromIntersect(Vector2 targetPosition)
    {

        // The squared distance is measured from the node the ghost last left; it is used only for
        // comparison, so no square root is needed.
        return (targetPosition - (Vector2)previousPosition.transform.position).sqrMagnitude;

    }

    private bool CheckDetection()
    {
        // For example, previous node at (1, 1) and target at (4, 1) give 9; at (4.1, 1) the
        // ghost's value is 9.61, which is greater, so it has arrived.
        float targetGlobalLength = LengthFromIntersect(targetPosition.transform.position);
        float currentGlobalLength = LengthFromIntersect(transform.localPosition);
        return currentGlobalLength > targetGlobalLength;
    }
    private float GetDistance(Vector2 pos1, Vector2 pos2)
    {
        float distX = pos1.x - pos2.x;
        float distY = pos1.y - pos2.y;
        // The Euclidean distance is used to rank neighbour nodes against the target point.
        return Mathf.Sqrt((distX * distX) + (distY * distY));
    }

}
