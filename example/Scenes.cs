/*
 * The scenes of the build list, created in code as the engine would load them: the main menu and
 * two levels that share one small maze. Sprites, clips and animator controllers are blank
 * placeholders; the first letter of a placeholder's name is how the screen draws it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The index here is the build index: Program prints names[scene], and Engine.Start registers
    /// the scenes in this order, so a load by name finds them.
    /// </summary>
    public static readonly string[] names = { "Main Menu", "Level 1", "Level 2" };

    // '#' wall, '.' silver coin, 'o' gold coin, ' ' path, 'T' teleporter, 'E' house entrance where
    // Red starts, 'H' house, 'h' house cells below it (the lowest is the maze's dead end), 'P'
    // player, 'C' camera on a wall.
    public static readonly string[] layout =
    {
        "###############",
        "#o...........o#",
        "#.###.#.#.###.#",
        "#......E......#",
        "###.###H###.###",
        "T ..###h###.. T",
        "###.###h###.###",
        "#.....#C#.....#",
        "#.###.###.###.#",
        "#o.......P...o#",
        "###############",
    };

    /// <summary>
    /// Steps in layout cells in the order up, down, left, right; a row step of -1 moves up the
    /// screen because rows run downward.
    /// </summary>
    static readonly (int x, int y)[] directions = { (0, -1), (0, 1), (-1, 0), (1, 0) };

    public static void Start()
    {
        // Both levels are built by Level, so Level 1 and Level 2 get the same objects and maze;
        // the menu is created at once by Engine.Start.
        Engine.Start((names[0], MainMenu), (names[1], Level), (names[2], Level));
    }

    /// <summary>
    /// World position of a layout cell: rows run down the screen, y runs up.
    /// </summary>
    public static Vector3 Position(int column, int row)
    {
        // Example: the top-left cell (0, 0) lands at (1, 11, 0) because the layout has 11 rows,
        // and row 10 lands at y = 1; Program.Screen maps back with row = 11 - y and column = x -
        // 1.
        return new Vector3(column + 1, layout.Length - row, 0);
    }

    static void MainMenu()
    {
        // The menu's own objects come first: the engine promises no order among the scripts' Start
        // calls, and here the menu's runs before the persistent controllers' own.
        GameObject exitPanel = Ui<Image>("Exit Panel", null).gameObject;
        // Hidden at start; the Yes and No buttons become its children below, so they are hidden
        // with it.
        exitPanel.SetActive(false);
        MainMenuController menu = new GameObject("Main Menu Controller").AddComponent<MainMenuController>();
        menu.exitPanel = exitPanel;
        Button("Start", null, menu.StartButton);
        Button("Yes", exitPanel, menu.YesButton);
        Button("No", exitPanel, menu.NoButton);

        // The menu is rebuilt on each visit; GameController keeps only its first instance, and
        // later copies destroy themselves.
        new GameObject("Game Controller").AddComponent<GameController>();

        GameObject music = new GameObject("Music Controller");
        music.AddComponent<AudioSource>();
        MusicController musicController = music.AddComponent<MusicController>();
        musicController.backgroud = Named<AudioClip>("Menu");
        musicController.gameplay = Named<AudioClip>("Gameplay");
        musicController.coinRush = Named<AudioClip>("Coin Rush");
        musicController.death = Named<AudioClip>("Death");
        musicController.start = Named<AudioClip>("Start");
        musicController.bite = Named<AudioClip>("Bite");

        AdsManager ads = new GameObject("Ads Manager").AddComponent<AdsManager>();
        ads.AndroidBannerID = "test-banner";
        ads.AndroidInterstitalID = "test-interstitial";
    }

    static void Level()
    {
        // Keyed by (column, row); only node cells go in, and plain corridor cells stay Path
        // objects without an Intersect.
        Dictionary<(int, int), Intersect> nodes = new Dictionary<(int, int), Intersect>();
        for (int row = 0; row < layout.Length; row++)
        {
            for (int column = 0; column < layout[row].Length; column++)
            {
                char cell = layout[row][column];
                if (!IsOpen(column, row))
                {
                    continue;
                }
                GameObject path = new GameObject("Path");
                path.transform.position = Position(column, row);
                if (cell == '.' || cell == 'o')
                {
                    Coins coin = path.AddComponent<Coins>();
                    coin.silverCoin = cell == '.';
                    coin.goldCoin = cell == 'o';
                    // The sprite is named by the cell character, so the screen draws a silver coin
                    // as '.' and a gold one as 'o'.
                    path.AddComponent<SpriteRenderer>().sprite = Named<Sprite>(cell.ToString());
                }
                // The listed cells are nodes whatever their sides: 'H' and the upper 'h' have open
                // cells only above and below, so IsCorridor alone would skip them.
                if ("TEHhP".Contains(cell) || !IsCorridor(column, row))
                {
                    Intersect node = path.AddComponent<Intersect>();
                    node.isTeleporter = cell == 'T';
                    node.isHouseEntrance = cell == 'E';
                    node.isHouse = cell == 'H';
                    nodes[(column, row)] = node;
                }
            }
        }
        // Each node links to the next node along every open corridor, the one above it first.
        foreach (KeyValuePair<(int x, int y), Intersect> node in nodes)
        {
            List<Intersect> neighbours = new List<Intersect>();
            foreach ((int x, int y) step in directions)
            {
                (int x, int y) cell = (node.Key.x + step.x, node.Key.y + step.y);
                // Walks past corridor cells until it reaches a node or leaves the open maze.
                // Example: from the gold coin at (1, 1) going right, cells 2 to 4 are corridor and
                // (5, 1) has an open cell below, so (5, 1) is the right neighbour.
                while (IsOpen(cell.x, cell.y) && !nodes.ContainsKey(cell))
                {
                    cell = (cell.x + step.x, cell.y + step.y);
                }
                // A walk that ends on a wall or off the grid adds nothing, so a node lists only
                // the directions that lead to another node.
                if (nodes.ContainsKey(cell))
                {
                    neighbours.Add(nodes[cell]);
                }
            }
            node.Value.nearestIntersect = neighbours.ToArray();
        }
        Intersect[] teleporters = nodes.Values.Where(n => n.isTeleporter).ToArray();
        // The layout holds exactly two 'T' cells, and each one's gateway is the other.
        teleporters[0].gateWay = teleporters[1].gameObject;
        teleporters[1].gateWay = teleporters[0].gameObject;

        int right = layout[0].Length - 1, bottom = layout.Length - 1;
        // The corners are wall cells outside the maze: top right, top left, bottom right, bottom
        // left; ghost i gets corners[i] as runningHome, so Red takes the top right.
        Intersect[] corners = { Corner(right, 0), Corner(0, 0), Corner(right, bottom), Corner(0, bottom) };

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // 'C' counts as wall in IsOpen, so the camera sits at (8, 4) without taking a path cell;
        // the MainCamera tag is how Camera.main finds it.
        camera.transform.position = Position(Find('C').x, Find('C').y);

        GameplayController gameplay = new GameObject("Gameplay Controller").AddComponent<GameplayController>();
        gameplay.maxLive = 3;
        gameplay.readyText = Ui<Text>("Ready", null);
        gameplay.readyText.text = "READY";
        gameplay.scoreText = Ui<Text>("Score", null);
        gameplay.highscoreText = Ui<Text>("High Score", null);
        gameplay.blinkingScore = Ui<Text>("1UP", null);
        gameplay.blinkingScore.text = "1UP";
        gameplay.enemyScoreText = Ui<Text>("Enemy Score", null);
        gameplay.enemyScoreText.gameObject.SetActive(false);
        gameplay.liveSprites = new[] { Ui<Image>("Life 1", null), Ui<Image>("Life 2", null), Ui<Image>("Life 3", null) };
        gameplay.pausePanel = Ui<Image>("Pause Panel", null).gameObject;
        gameplay.pausePanel.SetActive(false);
        Button("Resume", gameplay.pausePanel, gameplay.ResumeButton);
        Button("Quit", gameplay.pausePanel, gameplay.QuitButton);
        Button("Pause", null, gameplay.PauseButton);

        // With the move controller set the screen draws the player as 'C'; with the death
        // controller, as 'X'; with the animator off, as its sprite's letter, such as 'c' for idle.
        GameObject playerObject = Actor("Player", "Player", nodes[Find('P')], "C");
        playerObject.AddComponent<AudioSource>();
        PlayerController player = playerObject.AddComponent<PlayerController>();
        player.idle = Named<Sprite>("c");
        player.standby = Named<Sprite>("C");
        player.getCoin = Named<AudioClip>("Coin");
        player.moveAnimation = playerObject.GetComponent<Animator>().runtimeAnimatorController;
        player.deathAnimation = Named<RuntimeAnimatorController>("X");
        // These four buttons get no listener here; only the references are handed to the player.
        player.leftButton = Button("Left", null, null);
        player.rightButton = Button("Right", null, null);
        player.upButton = Button("Up", null, null);
        player.downButton = Button("Down", null, null);

        Intersect house = nodes[Find('H')];
        // Sorted by row, so houseCells[0] is the upper 'h' at (7, 5) and houseCells[1] the dead
        // end at (7, 6).
        Intersect[] houseCells = nodes.Where(n => layout[n.Key.Item2][n.Key.Item1] == 'h').OrderBy(n => n.Key.Item2).Select(n => n.Value).ToArray();
        // Start nodes by ghost index: Red at the entrance, Yellow in the house, Purple and Green
        // in the two cells below it; only Red begins outside the house.
        Intersect[] starts = { nodes[Find('E')], house, houseCells[0], houseCells[1] };
        string[] ghosts = { "Red", "Yellow", "Purple", "Green" };
        RuntimeAnimatorController afraid = Named<RuntimeAnimatorController>("Frightened");
        RuntimeAnimatorController pale = Named<RuntimeAnimatorController>("White");
        for (int i = 0; i < ghosts.Length; i++)
        {
            GameObject ghost = Actor(ghosts[i] + " Enemy", "Enemy", starts[i], ghosts[i]);
            EnemyController enemy = ghost.AddComponent<EnemyController>();
            // The loop index is cast straight to the ghost type, so ghost i gets the type whose
            // value is i.
            enemy.ghostType = (EnemyController.GhostType)i;
            enemy.isInHouse = i > 0;
            enemy.startingPosition = starts[i];
            enemy.runningHome = corners[i];
            enemy.house = house;
            // Every movement controller is the colour's own, so the screen shows R, Y, P or G
            // whichever way a ghost moves, F when afraid and W when pale; the eye sprites draw as
            // ^, v, < and >.
            enemy.moveUp = enemy.moveDown = enemy.moveLeft = enemy.moveRight = ghost.GetComponent<Animator>().runtimeAnimatorController;
            enemy.afraid = afraid;
            enemy.pale = pale;
            enemy.eyesUp = Named<Sprite>("^");
            enemy.eyesDown = Named<Sprite>("v");
            enemy.eyesLeft = Named<Sprite>("<");
            enemy.eyesRight = Named<Sprite>(">");
        }
    }

    public static bool IsOpen(int column, int row)
    {
        // Anything off the grid is closed, so walks stop at the edge; the camera cell 'C' is
        // closed like a wall, while the edge 'T' cells are open.
        return row >= 0 && row < layout.Length && column >= 0 && column < layout[row].Length && !"#C".Contains(layout[row][column]);
    }

    /// <summary>
    /// A cell with open sides on one axis only is inside a corridor; any other cell is a node.
    /// </summary>
    static bool IsCorridor(int column, int row)
    {
        bool up = IsOpen(column, row - 1), down = IsOpen(column, row + 1);
        bool left = IsOpen(column - 1, row), right = IsOpen(column + 1, row);
        // A dead end with one open side, or a junction, fails both tests and so becomes a node.
        // Example: (2, 1) has only left and right open, so it is corridor.
        return (up && down && !left && !right) || (left && right && !up && !down);
    }

    static (int x, int y) Find(char cell)
    {
        int row = System.Array.FindIndex(layout, r => r.Contains(cell));
        // The character must be in the layout, since a missing one gives row -1 and the indexing
        // throws; with duplicates, the first match from the top row is taken.
        return (layout[row].IndexOf(cell), row);
    }

    static Intersect Corner(int column, int row)
    {
        GameObject corner = new GameObject("Running Point");
        corner.tag = "Running Point";
        corner.transform.position = Position(column, row);
        Intersect intersect = corner.AddComponent<Intersect>();
        // A running point has no links and is not in the node dictionary, so no node lists it as a
        // neighbour.
        intersect.nearestIntersect = new Intersect[0];
        return intersect;
    }

    /// <summary>
    /// A player or ghost on a node, drawn by its animator controller.
    /// </summary>
    static GameObject Actor(string name, string tag, Intersect start, string look)
    {
        GameObject actor = new GameObject(name);
        actor.tag = tag;
        actor.transform.position = start.transform.position;
        actor.AddComponent<SpriteRenderer>().sprite = Named<Sprite>(look);
        // Sprite and controller share the look's name, so the screen draws the same letter from
        // either.
        actor.AddComponent<Animator>().runtimeAnimatorController = Named<RuntimeAnimatorController>(look);
        return actor;
    }

    static T Ui<T>(string name, GameObject parent) where T : Component, new()
    {
        GameObject ui = new GameObject(name);
        ui.tag = "Gameplay UI";
        ui.AddComponent<RectTransform>();
        if (parent != null)
        {
            ui.transform.SetParent(parent.transform);
        }
        return ui.AddComponent<T>();
    }

    static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        Button button = Ui<Button>(name, parent);
        if (onClick != null)
        {
            // With a null action the button has no listener, so a console click on it changes
            // nothing.
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    static T Named<T>(string name) where T : Object, new()
    {
        // A bare asset carrying only its name; Program.Screen draws its first letter.
        return new T { name = name };
    }
}
