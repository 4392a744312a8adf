/*
 * Moves a character around a maze of grid junctions: each frame it reads input, slides toward a
 * target intersection, snaps to it and picks the next target on arrival, turns the sprite to face
 * its heading, and collects coins under it. Intersections are looked up by position in the
 * GameplayController grid, and each Intersect holds parallel arrays of allowed directions and
 * neighbouring intersections. Keys, buttons and swipes all feed ChangePosition, which queues
 * nextMove for Move to apply at the next junction. currentPosition, previousPosition and
 * targetPosition are shared between these methods, and currentPosition is null whenever the player
 * is between intersections.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public float speed = 6f;
    /// <summary>
    /// Holds the last non-zero heading; unlike direction it is not cleared when the player stops.
    /// </summary>
    public Vector2 position;
    public Sprite idle;
    public Sprite standby;
    public AudioClip getCoin;
    public bool canMove;

    public RuntimeAnimatorController moveAnimation;
    public RuntimeAnimatorController deathAnimation;

    public Button leftButton;
    public Button rightButton;
    public Button downButton;
    public Button upButton;

    private AudioSource audioSource;
    private bool buttonListenersAdded;


    // Movement variables
    private Vector2 direction;
    /// <summary>
    /// Queued direction from the latest input; Move applies it at the next intersection that allows
    /// it, or at once if it reverses the current heading.
    /// </summary>
    private Vector2 nextMove;
    /// <summary>
    /// Last horizontal facing, 1 for left and -1 for right, so that up and down rotations match the
    /// last left or right look.
    /// </summary>
    private float flipPosition;
    /// <summary>
    /// Null while travelling between intersections and non-null only while standing on one, which
    /// CanMove relies on.
    /// </summary>
    private Intersect currentPosition;
    private Intersect previousPosition;
    private Intersect targetPosition;
    private Intersect startingPosition;

    // TOUCH CONTROLLER
    private Vector3 fp;
    /// <summary>
    /// Start point (fp) and latest point (lp) of the first touch, compared when the touch ends.
    /// </summary>
    private Vector3 lp;
    private float dragDistance;

    void Start()
    {
        // Uses integer arithmetic, so the threshold truncates: a 1000-pixel-high screen gives 150
        // pixels.
        dragDistance = Screen.height * 15 / 100; //dragDistance is 15% height of the screen
        InitializePlayerVariables();
    }

    public void Restart()
    {
        // Initialize as moveable
        canMove = true;

        // Assign the animator back to keep the animations between levels
        transform.GetComponent<Animator>().runtimeAnimatorController = moveAnimation;
        transform.GetComponent<Animator>().enabled = true;
        transform.GetComponent<SpriteRenderer>().enabled = true;

        // startingPosition is set in InitializePlayerVariables, so Start must have run before
        // Restart.
        transform.position = startingPosition.transform.position;
        currentPosition = startingPosition;
        direction = Vector2.left;
        position = Vector2.left;
        nextMove = Vector2.left;

        // direction already equals the argument, so nextMove stays left and only the move toward
        // the left neighbour is started, if there is one.
        ChangePosition(direction);
    }

    void Update()
    {
        if (canMove)
        {
            PlayerMovement();
            // Swipes are read on every platform, including where PlayerInput uses the keyboard.
            TouchInputManager();
        }
    }

    void InitializePlayerVariables()
    {
        audioSource = GetComponent<AudioSource>();

        // A truncating cast of the local position selects the grid cell; if that cell holds no
        // Intersect, both startingPosition and currentPosition stay null and ChangePosition cannot
        // start a move.
        Intersect intersect = GetIntersectPosition(transform.localPosition);
        startingPosition = intersect;

        // Starts the player on the first intersection found
        if (intersect != null)
        {
            currentPosition = intersect;
        }

        // Starts the direction of the player. You can set its default value for it...
        direction = Vector2.left;
        position = Vector2.left;
        ChangePosition(direction);
    }

    void PlayerMovement()
    {
        // Input runs first so Move sees the new nextMove; the animation update runs after Move so
        // a stop shows the idle sprite in the same frame.
        PlayerInput();
        Move();
        UpdatePosition();
        UpdateAnimationState();
        GetCoins();
    }

    void PlayerInput()
    {
        #region User Inputs
        // Control settings.
        if (Application.platform == RuntimePlatform.Android)
        {
            // Platforms other than Android, iOS and the Windows player get neither buttons nor
            // keys here.
            TouchScreen();
        }

        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            TouchScreen();
        }

        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            KeyboardInput();
        }
        #endregion
    }

    void KeyboardInput()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            ChangePosition(Vector2.left);
        }

        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            ChangePosition(Vector2.right);
        }

        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            ChangePosition(Vector2.up);
        }

        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            ChangePosition(Vector2.down);
        }
    }

    void TouchScreen()
    {
        if (buttonListenersAdded)
        {
            return;
        }
        // The flag is set before subscribing, so the four listeners are added only once even
        // though PlayerInput calls this every frame.
        buttonListenersAdded = true;

        leftButton.onClick.AddListener(delegate { ChangePosition(Vector2.left); });
        rightButton.onClick.AddListener(delegate { ChangePosition(Vector2.right); });
        upButton.onClick.AddListener(delegate { ChangePosition(Vector2.up); });
        downButton.onClick.AddListener(delegate { ChangePosition(Vector2.down); });
    }

    void TouchInputManager()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                fp = touch.position;
                lp = touch.position;
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                lp = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                lp = touch.position;
                //check if the horizontal or vertical drag distance > screen 15%
                if (Mathf.Abs(lp.x - fp.x) > dragDistance || Mathf.Abs(lp.y - fp.y) > dragDistance)
                {
                    //If the movement was on horizontal axis
                    if (Mathf.Abs(lp.x - fp.x) > Mathf.Abs(lp.y - fp.y))
                    {
                        //if the movement was to the right
                        if (lp.x > fp.x)
                        {
                            ChangePosition(Vector2.right);
                        }
                        else
                        {
                            ChangePosition(Vector2.left);
                        }
                    }
                    else
                    { //movement was on vertical axis
                      //if the movement was to the up
                        if (lp.y > fp.y)
                        {
                            ChangePosition(Vector2.up);
                        }
                        else
                        {
                            ChangePosition(Vector2.down);
                        }
                    }
                }
                else
                {
                    // It's a tap as the drag distance is less than 15% of the screen height
                }
            }
        }
    }

    /// <summary>
    /// The parameter shadows the field, so the field is reached through this.direction.
    /// </summary>
    void ChangePosition(Vector2 direction)
    {
        // If the direction is different of the player's current one, then set the next move
        if (direction != this.direction)
        {
            // A turn is queued even when it is not yet possible, so a turn pressed early is taken
            // at the next junction that allows it.
            nextMove = direction;
        }

        // The following code makes sure the intersect point is only assigned once so it does not cause bugs
        if (currentPosition != null)
        {
            // Only while standing on an intersection: start moving at once if that exit exists,
            // and set currentPosition to null to mark the player as travelling.
            Intersect moveToIntersect = CanMove(direction);
            if (moveToIntersect != null)
            {
                this.direction = direction;
                targetPosition = moveToIntersect;
                previousPosition = currentPosition;
                currentPosition = null;
            }
        }
    }

    void Move()
    {
        // If the target is different than current position AND target is not null, move player to that direction
        if (targetPosition != currentPosition && targetPosition != null)
        {
            // Reversing mid-corridor flips direction and swaps target with previous, so the player
            // heads back to the intersection it just left.
            if (nextMove == direction * -1)
            {
                direction *= -1;
                Intersect tempTargetPosition = targetPosition;
                targetPosition = previousPosition;
                previousPosition = tempTargetPosition;
            }

            // Arrival is detected by overshoot rather than by an exact match, so the player does
            // not skip past the target at high speed or on long frames.
            if (CheckDetection())
            {
                currentPosition = targetPosition;
                // Snapping to the intersection discards the distance overshot in the last step.
                transform.localPosition = currentPosition.transform.position;

                // Teleport player to other location if he is in the teleporter
                GameObject teleporter = GetTeleporter(currentPosition.transform.position);
                if (teleporter != null)
                {
                    transform.localPosition = teleporter.transform.position;
                    currentPosition = teleporter.GetComponent<Intersect>();
                }

                // The queued turn takes priority; if it is blocked, the player keeps the current
                // heading; if both are blocked, it stops.
                Intersect moveToIntersect = CanMove(nextMove);
                if (moveToIntersect != null)
                {
                    direction = nextMove;
                }

                if (moveToIntersect == null)
                {
                    moveToIntersect = CanMove(direction);
                }

                if (moveToIntersect != null)
                {
                    targetPosition = moveToIntersect;
                    previousPosition = currentPosition;
                    currentPosition = null;
                }
                else
                {
                    // No open exit, so the player stops; UpdateAnimationState then shows the idle
                    // sprite.
                    direction = Vector2.zero;
                }
            }

            else
            {
                // speed is in units per second, scaled by the frame time.
                transform.localPosition += (Vector3)direction * speed * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Jumps straight to the neighbouring intersection in the given direction, without sliding,
    /// when such a neighbour exists.
    /// </summary>
    void MoveToIntersect(Vector2 direction)
    {
        Intersect intersect = CanMove(direction);

        // Move to the intersect
        if (intersect != null)
        {
            transform.localPosition = intersect.transform.position;
            currentPosition = intersect;
        }

    }

    void UpdatePosition()
    {
        if (direction == Vector2.left)
        {
            position = Vector2.left;
            transform.localScale = new Vector3(1f, 1f, 1f);
            // Records the horizontal facing for later up and down turns.
            flipPosition = transform.localScale.x;
            transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }

        else if (direction == Vector2.right)
        {
            position = Vector2.right;
            transform.localScale = new Vector3(-1f, 1f, 1f);
            flipPosition = transform.localScale.x;
            transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }

        else if (direction == Vector2.up)
        {
            position = Vector2.up;

            // Vertical rotation depends on the last horizontal facing: after facing right (scale
            // -1), up rotates by +90 degrees; after facing left, it rotates by -90. A zero
            // direction matches no branch and leaves the transform unchanged.
            if (flipPosition == 1f)
            {
                transform.localScale = new Vector3(1f, 1f, 1f);
                transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
            }

            else if (flipPosition == -1f)
            {
                transform.localScale = new Vector3(-1f, 1f, 1f);
                transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
            }
        }

        else if (direction == Vector2.down)
        {
            position = Vector2.down;

            if (flipPosition == 1f)
            {
                transform.localScale = new Vector3(1f, 1f, 1f);
                transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
            }
            else if (flipPosition == -1f)
            {
                transform.localScale = new Vector3(-1f, 1f, 1f);
                transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
            }
        }
    }

    void UpdateAnimationState()
    {
        // A zero direction means Move found no exit, so animation stops on the idle sprite.
        if (direction == Vector2.zero)
        {
            GetComponent<Animator>().enabled = false;
            GetComponent<SpriteRenderer>().sprite = idle;
        }

        else
        {
            GetComponent<Animator>().enabled = true;
        }
    }

    public void GetBite()
    {
        // The sound plays only when both controllers exist and music is on.
        if (GameController.instance != null && MusicController.instance != null)
        {
            if (GameController.instance.isMusicOn)
            {
                audioSource.PlayOneShot(MusicController.instance.bite);
            }
        }
    }

    void GetCoins()
    {
        // Rounds to the nearest cell, so a coin counts once the player is within half a unit of
        // it.
        GameObject pathPosition = GetPathPosition(transform.position);

        if (pathPosition != null)
        {
            Coins coin = pathPosition.GetComponent<Coins>();

            // didGet ensures each coin is counted once; only silver and gold coins add to the
            // count and to the score.
            if (coin != null && coin.didGet == false)
            {
                if (coin.silverCoin || coin.goldCoin)
                {
                    pathPosition.GetComponent<SpriteRenderer>().enabled = false;
                    coin.didGet = true;
                    GameplayController.instance.coins++;

                    if (GameController.instance != null)
                    {
                        GameController.instance.currentScore += 10;
                    }

                    // If coin is a goldCoin, make all the ghosts afraid
                    if (coin.goldCoin)
                    {
                        // Every object tagged Enemy is expected to carry an EnemyController.
                        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

                        foreach (GameObject enemy in enemies)
                        {
                            enemy.GetComponent<EnemyController>().StartAfraidMode();
                        }
                    }

                    // Do coin collect sound here
                    if (GameController.instance != null && MusicController.instance != null)
                    {
                        if (GameController.instance.isMusicOn)
                        {
                            audioSource.PlayOneShot(getCoin);
                        }
                    }
                    
                }
            }
        }
    }

    Intersect CanMove(Vector2 direction)
    {
        Intersect moveToIntersect = null;

        // possibleDirection and nearestIntersect are parallel arrays; the first matching direction
        // wins, and null means that exit does not exist.
        for (int i = 0; i < currentPosition.nearestIntersect.Length; i++)
        {
            if (currentPosition.possibleDirection[i] == direction)
            {
                moveToIntersect = currentPosition.nearestIntersect[i];
                break;
            }
        }

        return moveToIntersect;
    }

    GameObject GetPathPosition(Vector2 position)
    {
        int x = Mathf.RoundToInt(position.x);
        int y = Mathf.RoundToInt(position.y);

        GameObject path = GameplayController.instance.grid[x, y];

        if (path != null)
        {
            return path;
        }

        return null;
    }

    Intersect GetIntersectPosition (Vector2 position)
    {
        GameObject path = GameplayController.instance.grid[(int)position.x, (int)position.y];

        if (path != null)
        {
            return path.GetComponent<Intersect>();
        }

        return null;
    }

    bool CheckDetection()
    {
        // Squared distances from the previous intersection: with previous at (2,5) and target at
        // (5,5) the target distance is 9, so a player at (5.1,5), at 9.61, has arrived.
        float distanceTarget = LengthFromIntersect(targetPosition.transform.position);

        float distance = LengthFromIntersect(transform.localPosition);

        return distance > distanceTarget;
    }

    float LengthFromIntersect(Vector2 targetPosition)
    {
        // Squared length avoids a square root; it is only compared, never used as a distance.
        return (targetPosition - (Vector2)previousPosition.transform.position).sqrMagnitude;
    }
    
    GameObject GetTeleporter(Vector2 position)
    {
        GameObject teleporter = GameplayController.instance.grid[(int)position.x, (int)position.y];

        if (teleporter != null)
        {
            if (teleporter.GetComponent<Intersect>() != null && teleporter.GetComponent<Intersect>().isTeleporter)
            {
                // Returns the paired gateway object; Move moves the player there and uses its
                // Intersect as the new current position.
                return teleporter.GetComponent<Intersect>().gateWay;
            }
        }

        return null;
    }
}
