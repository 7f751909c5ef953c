/*
 * Plays through item and treasure behaviour by driving input commands and stepping game time, then
 * checks components, positions, animator values, log lines and the save file. Small helpers send
 * the kid somewhere by aiming and clicking, walk the torch to the slingshot spot, and read a
 * level's saved entry. Others build the treasure viewer's room and the handheld game from plain
 * objects inside the engine's loading step, and read the game's score. Each test holds its own
 * Play in a using declaration. Tests that hook the log or the scene builder set them before the
 * load they affect.
 */
using System.Collections.Generic;
using System.IO;
using MiniGame;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Scene = SceneLookup.ImaginaryFriendScene;

/// <summary>
/// Items, imaginary items, the level's treasure, the treasure viewer and the handheld mini-game.
/// </summary>
public class ItemTests
{
    /// <summary>Points at the object and clicks on it: the kid is sent there.</summary>
    internal static void Send(GameObject target)
    {
        // Aims, then issues a click and release pair. It steps no time itself, so callers wait
        // afterwards for the walk.
        KidCoreTests.Aim(target.transform.position);
        Commands.Run("click");
        Commands.Run("release");
    }

    [Fact]
    public void TheKidFetchesTheTorchRaisesItAndOnlyTheKeyOpensTheLock()
    {
        // The 8 s wait covers the walk and the pick-up. After it the torch sits under the hand
        // GetHand(false) returns, the first inventory slot shows, and the right arm layer weight
        // is 1 to two decimals.
        using var play = PuzzleTests.Level("Forest02");
        Item torch = GameObject.Find("Torch").GetComponent<Item>();
        Send(torch.gameObject);
        play.Seconds(8f);
        Assert.Same(torch, Kid.instance.GetEquippedItem());
        Assert.Same(Kid.instance.GetHand(false), torch.transform.parent);
        Assert.True(torch.gameObject.activeSelf);
        Assert.True(Inventory.instance.HasItemOfType(Item.Types.Torch));
        Assert.True(InventoryUI.instance.slots[0].gameObject.activeSelf);
        Assert.Equal(1f, Kid.instance.GetComponentInChildren<Animator>().GetLayerWeight(KidAnimHashIDs.RightArmLayer), 2);

        // The lock wants the key: with the torch the kid shakes his head and the gate stays.
        GameObject gateLock = GameObject.Find("KeyLock");
        // With the torch equipped, the lock stays selectable and the gate stays at height 1.
        Send(gateLock);
        play.Seconds(8f);
        Assert.True(gateLock.GetComponent<KidButton>().CanBeSelected());
        Assert.Equal(1f, LevelScene.KeyGate.transform.position.y, 2);

        // Once the key is fetched the second slot shows; only then does sending the kid to the
        // lock raise the gate from y 1 to 3 within 9.5 s.
        Send(GameObject.Find("Key"));
        play.Seconds(9f);
        Assert.Equal(Item.Types.Key, Kid.instance.GetEquippedItem().type);
        Assert.True(InventoryUI.instance.slots[1].gameObject.activeSelf);
        Send(gateLock);
        play.Seconds(9.5f);
        Assert.Equal(3f, LevelScene.KeyGate.transform.position.y, 2);
    }

    /// <summary>Sends the kid to the slingshot spot and waits while he imagines his item there.</summary>
    static KidImaginaryItemLocation VisitSlingshotSpot(Play play)
    {
        // The 11 s wait covers the walk and the imagining; callers keep the spot's component to
        // ask whether it is still interacting.
        GameObject spot = GameObject.Find("SlingshotSpot");
        Send(spot);
        play.Seconds(11f);
        return spot.GetComponent<KidImaginaryItemLocation>();
    }

    static KidImaginaryItemLocation TorchToSlingshotSpot(Play play)
    {
        // Loads into the caller's Play rather than using the level helper, then fetches the torch
        // so the kid reaches the spot holding it.
        play.Load("Forest02");
        play.Seconds(0.5f);
        Send(GameObject.Find("Torch"));
        play.Seconds(8f);
        return VisitSlingshotSpot(play);
    }

    /// <summary>
    /// Builds the localization key from the tutorial prefix and a step number; "01" gives the text
    /// shown when the slingshot is to be pulled.
    /// </summary>
    static string Prompt(string n) { return I2.Loc.ScriptLocalization.Get("Tutorial_UseSlingshot_" + n); }

    [Fact]
    public void TheKidImaginesTheSlingshotThePlayerShootsTheTargetAndPutsItAwayAndTheKidHasHisTorchBack()
    {
        using var play = new Play();
        KidImaginaryItemLocation spot = TorchToSlingshotSpot(play);
        Item torch = Kid.instance.GetEquippedItem();
        GameObject thought = ThoughtBubble.instance.transform.GetChild(0).gameObject;
        Assert.True(torch.IsImaginary());
        Assert.True(thought.activeSelf);

        // The click takes the slingshot, and only that: held on the ground by the kid, it does not
        // walk him. The tutorial then asks to pull it.
        Vector3 kidAt = Kid.instance.transform.position;
        // The aim point is 1.5 along x and 1 along z from the kid. Held for 1 s, the press takes
        // the slingshot without moving the kid, as the position check shows.
        KidCoreTests.Aim(kidAt + new Vector3(1.5f, 0f, 1f));
        Press(true);
        play.Seconds(1f);
        Press(false);
        Assert.Equal(kidAt, Kid.instance.transform.position);
        SlingshotImaginaryItem slingshot = Assert.IsType<SlingshotImaginaryItem>(Player.instance.GetEquippedItem());
        play.Seconds(1.5f);
        Assert.Equal(Prompt("01"), TutorialMessage.instance.text.text);

        // Pulled back while pointing by the kid, swung to the target and let go: a hit, and the kid stays.
        SlingshotTarget target = Object.FindObjectOfType<SlingshotTarget>();
        // The pull starts while aiming near the kid and then swings to the target. 0.6 + 0.6 = 1.2
        // s of hold reaches full charge, and the release scores one hit with no frame stepped in
        // between.
        KidCoreTests.Aim(kidAt + new Vector3(1.5f, 0f, 2.3f));
        Press(true);
        play.Seconds(0.6f);
        KidCoreTests.Aim(target.transform.position);
        play.Seconds(0.6f);
        Assert.True(slingshot.IsFullyCharged());
        Press(false);
        Assert.Equal(1, target.GetHitCount());
        play.Seconds(0.5f);
        Assert.Equal(kidAt, Kid.instance.transform.position);

        // The app button puts it away without pausing: the torch is real again in the kid's hand.
        Commands.Run("back");
        // The wait lets the put-away finish before the checks that "back" did not pause and that
        // the torch returned to the kid's hand.
        play.Seconds(1f);
        Assert.NotEqual(TBGameState.Paused, TBGameStateManager.GetState());
        Assert.False(Player.instance.HasEquippedItem());
        Assert.False(spot.IsInteracting());
        Assert.False(torch.IsImaginary());
        Assert.Same(Kid.instance.GetHand(false), torch.transform.parent);
        Assert.False(thought.activeSelf);
    }

    [Fact]
    public void ASecondVisitImaginesAgainNoClickWhilePausedTakesItAndAPullPutAwayDoesNotFireOnTheNextTake()
    {
        using var play = new Play();
        KidImaginaryItemLocation spot = TorchToSlingshotSpot(play);
        // A click while the game is paused does not take the slingshot.
        Commands.Run("back");
        // The first "back" reaches a paused state in which the click and release take nothing. The
        // second "back" and its 1.5 s wait resume play.
        play.Seconds(1.5f);
        Press(true); Press(false);
        Assert.False(Player.instance.HasEquippedItem());
        Commands.Run("back");
        play.Seconds(1.5f);

        // Taken, pulled and put away mid-pull: no shot, now or on the next take.
        SlingshotTarget target = Object.FindObjectOfType<SlingshotTarget>();
        KidCoreTests.Aim(target.transform.position);
        // The first click and release take the slingshot. The second press is held 1.2 s, a full
        // pull in the previous test, and "back" puts the slingshot away before the release, so the
        // release must not shoot.
        Press(true); Press(false);
        Press(true);
        play.Seconds(1.2f);
        Commands.Run("back");
        Press(false);
        Assert.Equal(0, target.GetHitCount());

        // The second visit imagines the item again, and a click and release take it with the spot
        // interacting. The hit count staying 0 shows that the put-away pull was not carried into
        // this take.
        VisitSlingshotSpot(play);
        Assert.True(Kid.instance.GetEquippedItem().IsImaginary());
        KidCoreTests.Aim(target.transform.position);
        Press(true); Press(false);
        Assert.True(spot.IsInteracting());
        Assert.Equal(0, target.GetHitCount());
    }

    [Fact]
    public void TheKidEmptyHandedIsRefusedAtTheSlingshotSpot()
    {
        using var play = PuzzleTests.Level("Forest02");
        // Without an item the kid has no target object after the visit, while the spot stays
        // selectable with its icon shown.
        KidImaginaryItemLocation spot = VisitSlingshotSpot(play);
        Assert.Null(Kid.instance.GetTargetInteractiveObject());
        Assert.True(spot.CanBeSelected());
        Assert.True(spot.GetInteractionIcon().gameObject.activeSelf);
    }

    static SceneLookup.SceneSaveData SavedLevel(Play play, Scene level)
    {
        // Reads slot 0's save straight from the play's data folder, so the test sees what was
        // written to disk. List.Find returns null when the level has no entry, and reading its
        // flag would then throw.
        SaveData data = JsonUtility.FromJson<SaveData>(File.ReadAllText(play.DataFile("SaveData_Slot0.json")));
        return data.sceneSaveDataList.Find(d => d.scene == level);
    }

    [Fact]
    public void TheKidCollectsTheLevelsTreasureAndASecondVisitFindsItGone()
    {
        using var play = PuzzleTests.Level("Forest02");
        KidTreasure treasure = Object.FindObjectOfType<KidTreasure>();
        Assert.Equal(TreasureRoster.TreasureType.SparklePen, treasure.model.treasureType);
        Assert.NotNull(treasure.transform.Find("Treasure-Aura-VFX"));
        Assert.False(SavedLevel(play, Scene.Forest02).treasureCollected);

        Send(treasure.gameObject);
        play.Seconds(10f);
        // Uses Unity's == so that a destroyed component compares equal to null.
        Assert.True(treasure == null);
        Assert.True(SavedLevel(play, Scene.Forest02).treasureCollected);
        // Only Forest02's entry is marked; Forest03 stays uncollected.
        Assert.False(SavedLevel(play, Scene.Forest03).treasureCollected);
        Assert.True(GameObject.Find("TreasureFound").activeSelf);

        // On reloading the same level, the saved flag keeps the treasure from appearing.
        play.Load("Forest02");
        play.Frames(2);
        Assert.Null(Object.FindObjectOfType<KidTreasure>());
    }

    [Fact]
    public void ATreasureTheRosterAssignsElsewhereIsRemovedWithAnError()
    {
        using var play = new Play();
        var errors = new List<string>();
        // Collects error messages only, so other log output cannot affect the check.
        Application.LogCallback onLog = (m, s, t) => { if (t == LogType.Error) errors.Add(m); };
        Application.logMessageReceived += onLog;
        // Runs the normal level build, then changes the scene's treasure model to GameKid, which
        // the expected error places in Forest01. The load then removes the treasure and logs that
        // error.
        Engine.BuildScene = scene =>
        {
            LevelScene.Build(scene);
            Object.FindObjectOfType<TreasureModel>().treasureType = TreasureRoster.TreasureType.GameKid;
        };
        play.Load("Forest02");
        play.Frames(2);
        // Unhooked before the asserts so nothing logged later lands in the list.
        Application.logMessageReceived -= onLog;
        Assert.Null(Object.FindObjectOfType<KidTreasure>());
        Assert.Contains("Treasure GameKid is assigned to scene Forest01 in the TreasureRoster. Removing!", errors);
    }

    /// <summary>The treasure viewer's room as its scene would carry it: rig, arm model, session, a shelf
    /// slot per treasure, the view point and the tooltip.</summary>
    static TreasureCollection TreasureRoom(Play play, params Scene[] collected)
    {
        // The builder runs during Load and supplies the rig, the audio object, the arm model and a
        // session object carrying session, save and direct-play components.
        Engine.BuildScene = scene =>
        {
            Scenes.CameraRig();
            Scenes.MasterAudioObject();
            new GameObject("TBDaydreamArmModel").AddComponent<TBDaydreamArmModel>();
            GameObject session = new GameObject("SessionManager");
            session.AddComponent<SessionManager>();
            session.AddComponent<SaveManager>();
            session.AddComponent<DirectPlaySession>();
        };
        play.Load("TreasureRoom");
        // Marked after the load, once the session manager exists, and before the shelf is built.
        foreach (var level in collected) SessionManager.instance.SetTreasureCollected(level);
        TreasureCollection viewer = null;
        // The shelf is built in the engine's loading step with one slot per collected level at
        // local x = i − 3, so six levels place slots from −3 to 2. viewer stays null until this
        // runs, and the 1 s wait gives it time before the viewer is returned.
        Engine.Loading(() =>
        {
            viewer = new GameObject("TreasureShelf").AddComponent<TreasureCollection>();
            viewer.shelfSlots = new Transform[collected.Length];
            for (int i = 0; i < collected.Length; i++) viewer.shelfSlots[i] = Spot("Slot" + i, viewer.transform, new Vector3(i - 3f, 1f, 2f));
            viewer.viewPoint = Spot("ViewPoint", viewer.transform, new Vector3(0f, 1.5f, 1f));
            viewer.tooltipText = Spot("Tooltip", viewer.transform, Vector3.up).gameObject.AddComponent<TextMesh>();
        });
        play.Seconds(1f);
        return viewer;
    }

    static Transform Spot(string name, Transform parent, Vector3 position)
    {
        // Parents without keeping the world position and then sets the local position, so each
        // position is relative to the parent.
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.localPosition = position;
        return t;
    }

    /// <summary>
    /// Builds the resource name from the model name. Resources.Load returns null for a missing
    /// resource, and reading .gameObject would then throw.
    /// </summary>
    static GameObject Model(string name) { return Resources.Load<TreasureModel>("uni-collectible-" + name + "-pfb").gameObject; }

    static void Press(bool down) { Commands.Run(down ? "click" : "release"); }

    /// <summary>
    /// Swipes right to step the viewer to its next model, waits 1 s for the change, and returns
    /// that model's T, or null when it has none.
    /// </summary>
    static T Next<T>(TreasureCollection viewer, Play play)
    {
        Commands.Run("swipe right");
        play.Seconds(1f);
        return viewer.GetSelectedModel().GetComponent<T>();
    }

    [Fact]
    public void TheViewerShowsTheCollectedTreasuresAndEachSelectedOneDoesWhatItsCodeSays()
    {
        using var play = new Play();
        var log = new List<string>();
        Application.LogCallback onLog = (m, st, t) => log.Add(m);
        // The models' prefabs carry their behaviours and parts.
        GameObject robot = Model("toyRobot"), ball = Model("soccerBall"), sock = Model("sockPuppet"), glass = Model("magnifyingGlass"), teddy = Model("teddyBear");
        // The robot's light image sits on a child at the model's origin; the other models get only
        // the parts their behaviour fields need.
        robot.AddComponent<TreasureToyRobotBehavior>().flickerImages = new[] { Spot("Light", robot.transform, Vector3.zero).gameObject.AddComponent<Image>() };
        Model("tennisRacket").AddComponent<TreasureTennisRacketBehavior>();
        ball.AddComponent<TreasureSoccerBallBehavior>().soccerBallModel = ball.transform;
        sock.AddComponent<TreasureSockPuppetBehavior>().sockPuppetAnim = sock.AddComponent<Animator>();
        var lens = glass.AddComponent<TreasureMagnifyingGlassBehavior>();
        lens.lensTransform = Spot("Lens", glass.transform, Vector3.up);
        lens.lensTransform.gameObject.AddComponent<MeshRenderer>();
        lens.cameraTransform = Spot("LensCamera", glass.transform, Vector3.zero);
        teddy.AddComponent<TreasureTeddyBearBehavior>().teddyBearAnim = teddy.AddComponent<Animator>();

        // Six collected levels give six models. The log hook goes on after the room is built, so
        // only sounds from the presses are counted.
        TreasureCollection viewer = TreasureRoom(play, Scene.Forest04, Scene.Forest05, Scene.Caves01, Scene.Junkyard01, Scene.Junkyard03, Scene.Junkyard04);
        Application.logMessageReceived += onLog;
        Assert.Equal(6, Object.FindObjectsOfType<TreasureModel>().Length);
        TreasureModel shown = viewer.GetSelectedModel();
        Assert.Same(viewer.viewPoint, shown.transform.parent);

        // Robot: a press flickers its light for two seconds with a sound; presses meanwhile are ignored;
        // put away mid-flicker, the light goes out.
        Image light = shown.GetComponent<TreasureToyRobotBehavior>().flickerImages[0];
        // Two full presses in a row: the first starts the flicker and the second lands during it
        // and is ignored, so exactly one robot sound is logged. After 2.2 s, past the two-second
        // flicker, the light is off, and the next press starts it again.
        Press(true); Press(false); Press(true); Press(false);
        Assert.True(light.gameObject.activeSelf);
        Assert.Single(log.FindAll(m => m.Contains("treasure_robot_01")));
        play.Seconds(2.2f);
        Assert.False(light.gameObject.activeSelf);
        Press(true); Press(false);

        // Racket: its woosh loop swells while it is swung, fades at rest and stops when put away.
        Assert.NotNull(Next<TreasureTennisRacketBehavior>(viewer, play));
        // Swiping away mid-flicker must switch the light off.
        Assert.False(light.gameObject.activeSelf);
        AudioSource woosh = GameObject.Find("treasure_tennisracket_loop").GetComponentInChildren<AudioSource>();
        // A one-second mono looping clip of 44100 samples gives the source something to play while
        // the volume checks follow the motion.
        woosh.clip = AudioClip.Create("woosh", 44100, 1, 44100, false);
        woosh.loop = true;
        // Ten frames at 0.05 m each move the view point 0.5 m in all, enough to lift the volume
        // above 0.5; one still second brings it below 0.05.
        for (int i = 0; i < 10; i++) { viewer.viewPoint.position += Vector3.right * 0.05f; play.Frames(1); }
        Assert.True(woosh.volume > 0.5f);
        play.Seconds(1f);
        Assert.True(woosh.volume < 0.05f);

        // Ball: a press kicks it into a 300 degree spin.
        TreasureSoccerBallBehavior kick = Next<TreasureSoccerBallBehavior>(viewer, play);
        Assert.True(kick.enabled);
        Assert.False(woosh.isPlaying);
        // The tooltip shows the ball's localized spin text. After a press and 1.2 s, the model's
        // yaw reads 300 degrees to whole units and the kick sound is logged.
        Assert.Equal(I2.Loc.ScriptLocalization.Get("TreasureInteraction_Spin"), viewer.tooltipText.text);
        Press(true); Press(false);
        play.Seconds(1.2f);
        Assert.Contains(log, m => m.Contains("treasure_soccer_kick"));
        Assert.Equal(300f, viewer.GetSelectedModel().transform.localEulerAngles.y, 0);

        // Sock puppet: held it closes, released it opens with a squeak.
        Animator puppet = Next<TreasureSockPuppetBehavior>(viewer, play).sockPuppetAnim;
        // Switching away has disabled the ball's behaviour.
        Assert.False(kick.enabled);
        // While the button is held the puppet's openBool is false; on release it turns true with a
        // squeak.
        Press(true);
        Assert.False(puppet.GetBool("openBool"));
        Press(false);
        Assert.True(puppet.GetBool("openBool"));
        Assert.Contains(log, m => m.Contains("treasure_sockPuppet_squeak"));

        // Magnifying glass: the lens shows, the arm is centred and the lens camera sits at the lens.
        lens = Next<TreasureMagnifyingGlassBehavior>(viewer, play);
        Transform head = TBCameraRig.instance.GetTBCenter(), arm = TBDaydreamArmModel.instance.transform;
        Assert.True(lens.lensTransform.GetComponent<MeshRenderer>().enabled);
        // With the glass selected, the arm model's x matches the head's to three decimals.
        Assert.Equal(head.position.x, arm.position.x, 3);
        Assert.Equal(lens.lensTransform.position, lens.cameraTransform.position);

        // Teddy bear: it interacts while the button is held.
        Animator bear = Next<TreasureTeddyBearBehavior>(viewer, play).teddyBearAnim;
        // Leaving the glass hides its lens and moves the arm off the head's x.
        Assert.False(lens.lensTransform.GetComponent<MeshRenderer>().enabled);
        Assert.NotEqual(head.position.x, arm.position.x, 3);
        Press(true);
        // The bear's interacting flag follows the button: true while held and false on release.
        Assert.True(bear.GetBool("isInteractingBool"));
        Press(false);
        Assert.False(bear.GetBool("isInteractingBool"));

        // Round to the robot again: it answers the button.
        Next<TreasureToyRobotBehavior>(viewer, play);
        // Six swipes over six models have wrapped back to the robot. This press gives the third
        // robot sound: the first press, the press before swiping away, and this one.
        Press(true);
        Application.logMessageReceived -= onLog;
        Assert.True(light.gameObject.activeSelf);
        Assert.Equal(3, log.FindAll(m => m.Contains("treasure_robot_01")).Count);
    }

    /// <summary>The GameKid treasure's handheld game, as the treasure's prefab carries it: the game with its
    /// spawner, the runner with its animator, sprite and 2D body, and the pooled spikes and score trigger.</summary>
    static GameboyGame HandheldGame(out TreasureGameKidBehavior gameKid)
    {
        // Built inside the engine's loading step: a root carrying the treasure behaviour, a screen
        // child holding the game and its spawner, the runner, and the piece templates. The
        // runner's lanes are y 1 and 8, matching the spike spawns. The score trigger spawns at y
        // 4.5 and is 20 tall, so it spans both lanes. The behaviour starts disabled so the caller
        // decides when the game starts, and two frames let the callback run before game and the
        // out value are read.
        GameboyGame game = null;
        TreasureGameKidBehavior behavior = null;
        Engine.Loading(() =>
        {
            GameObject root = new GameObject("GameKid");
            GameObject screen = new GameObject("GameboyGame");
            screen.transform.SetParent(root.transform, false);
            GameboySpawnManager spawner = screen.AddComponent<GameboySpawnManager>();
            spawner.topAndBottomSpike = Piece<GameboySpike>("Spike", new Vector2(0.6f, 1f));
            spawner.middleSpike = Piece<GameboySpike>("MiddleSpike", new Vector2(0.6f, 1f));
            spawner.scoreTrigger = Piece<GameboyScoreTrigger>("ScoreTrigger", new Vector2(0.2f, 20f));
            spawner.bottomSpawnLocation = new Vector3(10f, 1f, 0f);
            spawner.topSpawnLocation = new Vector3(10f, 8f, 0f);
            spawner.scoreTriggerSpawnLocation = new Vector3(10.5f, 4.5f, 0f);
            game = screen.AddComponent<GameboyGame>();
            game.readyText = Spot("Ready", screen.transform, Vector3.zero).gameObject;
            game.gameOverText = Spot("GameOver", screen.transform, Vector3.zero).gameObject;
            game.scoreText = Spot("Score", screen.transform, Vector3.zero).gameObject.AddComponent<TextMesh>();
            GameObject runner = Spot("Runner", screen.transform, new Vector3(0f, 1f, 0f)).gameObject;
            runner.AddComponent<Animator>();
            Spot("Sprite", runner.transform, Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
            // Kinematic, so gravity and collisions do not move the runner's 2D body.
            runner.AddComponent<Rigidbody2D>().isKinematic = true;
            runner.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            GameboyCharacter character = runner.AddComponent<GameboyCharacter>();
            character.bottomPosition = new Vector3(0f, 1f, 0f);
            character.topPosition = new Vector3(0f, 8f, 0f);
            behavior = root.AddComponent<TreasureGameKidBehavior>();
            behavior.game = game;
            behavior.enabled = false;
        });
        Commands.Frames(2);
        gameKid = behavior;
        return game;
    }

    static Transform Piece<T>(string name, Vector2 size) where T : Component
    {
        GameObject go = new GameObject(name);
        // Templates go under an object named Prefabs, which is created inactive when none is
        // found, so the templates stay inactive in the hierarchy.
        go.transform.SetParent((GameObject.Find("Prefabs") ?? Inactive(new GameObject("Prefabs"))).transform, false);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = size;
        go.AddComponent<T>();
        return go.transform;
    }

    static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

    /// <summary>
    /// Reads the score from the displayed text; int.Parse throws if that text is not a whole
    /// number.
    /// </summary>
    static int Score(GameboyGame game) { return int.Parse(game.scoreText.text); }

    [Fact]
    public void TheHandheldGameRunsFromTheButtonScoresPassedSpikesEndsOnAHitAndResets()
    {
        using var play = new Play();
        Scenes.CameraRig();
        // Seeds Unity's random generator so that any draws from it repeat from run to run.
        Random.InitState(7);
        GameboyGame game = HandheldGame(out TreasureGameKidBehavior gameKid);
        // The game stays inactive until the behaviour is enabled; one frame later the ready text
        // shows.
        Assert.False(game.gameObject.activeSelf);
        gameKid.enabled = true;
        play.Frames(1);
        Assert.True(game.readyText.activeSelf);

        Press(true); Press(false);
        Assert.False(game.readyText.activeSelf);
        // The player jumps whenever a spike nears the runner in its lane, until one cannot be escaped.
        Transform runner = GameboyCharacter.instance.transform;
        int best = 0;
        // Runs at most 60 × 30 = 1800 frames and stops early at game over. Worked case: with the
        // runner at x 0 in the bottom lane and a spike at x 3, y 1, dx is 3, inside (1, 4), and
        // the y gap is under 1.5, so that frame counts as danger.
        for (int i = 0; i < 60 * 30 && !game.gameOverText.activeSelf; i++)
        {
            bool danger = false;
            foreach (GameboySpike spike in Object.FindObjectsOfType<GameboySpike>())
            {
                float dx = spike.transform.position.x - runner.position.x;
                danger |= dx > 1f && dx < 4f && Mathf.Abs(spike.transform.position.y - runner.position.y) < 1.5f;
            }
            // Jumps only when the runner rests in a lane, local y 1 or 8 within 0.01, so no press
            // lands mid-jump.
            bool settled = Mathf.Abs(runner.localPosition.y - 1f) < 0.01f || Mathf.Abs(runner.localPosition.y - 8f) < 0.01f;
            // Clicking only when last frame's button was up makes each jump a separate press, and
            // the button is never down on two frames in a row.
            DeviceInput.ClickButton = danger && settled && !DeviceInput.Last.ClickButton;
            play.Frames(1);
            best = Mathf.Max(best, Score(game));
        }
        // Releases the button and steps a frame so that no press is held into the game-over
        // checks.
        DeviceInput.ClickButton = false;
        play.Frames(1);
        // A best score above 0 shows that at least one spike was passed before the hit.
        Assert.True(best > 0);
        Assert.True(game.gameOverText.activeSelf);
        // After game over the runner stays where it stopped through 0.5 s.
        Vector3 stopped = runner.position;
        play.Seconds(0.5f);
        Assert.Equal(stopped, runner.position);

        // A press after game over resets the game: the ready text returns, the score is 0 and
        // every spike is gone.
        Press(true); Press(false);
        Assert.True(game.readyText.activeSelf);
        Assert.False(game.gameOverText.activeSelf);
        Assert.Equal(0, Score(game));
        Assert.Empty(Object.FindObjectsOfType<GameboySpike>());
    }

    [Fact]
    public void AScoreTriggerCountsOncePerSpawn()
    {
        using var play = new Play();
        GameboyGame game = HandheldGame(out TreasureGameKidBehavior gameKid);
        gameKid.enabled = true;
        play.Frames(1);
        // The spawner's trigger template is spawned through the pool 5 units to the runner's
        // right.
        Transform prefab = Object.FindObjectOfType<GameboySpawnManager>().scoreTrigger;
        Vector3 runner = GameboyCharacter.instance.transform.position;
        Transform trigger = PoolBoss.SpawnInPool(prefab, runner + Vector3.right * 5f, Quaternion.identity);
        // The trigger passes over the runner, moves away to +5 and comes back, with two frames at
        // each place. Two passes by the same spawn still count 1.
        foreach (Vector3 at in new[] { runner, runner + Vector3.right * 5f, runner })
        {
            trigger.position = at;
            play.Frames(2);
        }
        Assert.Equal(1, Score(game));
        PoolBoss.Despawn(trigger);
        // Despawning and spawning again hands back the same pooled transform, and after this
        // respawn one more pass counts, giving 2.
        Assert.Same(trigger, PoolBoss.SpawnInPool(prefab, runner + Vector3.right * 5f, Quaternion.identity));
        play.Frames(2);
        trigger.position = runner;
        play.Frames(2);
        Assert.Equal(2, Score(game));
    }

    [Fact]
    public void InventoryKeepsEachItemOnceInItsSlotAndAnswersByType()
    {
        using var play = new Play();
        // The icon manager is added inside the loading step, with no interaction sets and a single
        // item set for the key; the inventory and UI components are added after it.
        GameObject hud = new GameObject("Inventory");
        // The slots show the item's icon from the scene's icon manager.
        Engine.Loading(() =>
        {
            InteractionIconManager icons = hud.AddComponent<InteractionIconManager>();
            icons.interactionSets = new InteractionIconManager.InteractionSpriteSet[0];
            icons.itemSets = new[] { new InteractionIconManager.ItemSpriteSet { itemType = Item.Types.Key } };
        });
        Inventory inventory = hud.AddComponent<Inventory>();
        InventoryUI ui = hud.AddComponent<InventoryUI>();
        ui.slots = new[] { new GameObject("Slot0").AddComponent<SpriteRenderer>(), new GameObject("Slot1").AddComponent<SpriteRenderer>() };
        // Slot 1 starts hidden, so it would show if a second item were stored.
        ui.slots[1].gameObject.SetActive(false);
        Item key = new GameObject("Key").AddComponent<Item>();
        key.type = Item.Types.Key;
        play.Frames(1);

        Assert.False(inventory.HasItemOfType(Item.Types.Key));
        inventory.AddItem(key);
        // Adding the same key twice keeps one entry: slot 1 stays hidden, the key answers by type
        // while a torch does not, and the items manager finds the key by its type.
        inventory.AddItem(key);
        Assert.True(inventory.HasItemOfType(Item.Types.Key));
        Assert.False(inventory.HasItemOfType(Item.Types.Torch));
        Assert.False(ui.slots[1].gameObject.activeSelf);
        Assert.Same(key, ItemsManager.GetItemOfType(Item.Types.Key));
    }
}
