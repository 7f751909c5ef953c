// Stands in for the core part of every level scene file: the managers, the level's definitions,
// the ground, the kid placeholder with its boy and girl models, the pointer controller with the
// reticles, and the pause menu, wired as the inspector would. Also plays the kid's walk and ladder
// clips' root motion (KidRootMotion), which Unity's animator would give.
using System.Collections.Generic;
using PrineVia;
using UnityEngine;
using UnityEngine.UI;

public static partial class LevelScene
{
    /// <summary>Walking speed (m/s) of the walk clip at full hMovementSpeed.</summary>
    public const float KidWalkSpeed = 1.5f;
    /// <summary>Layer of the no-walk zones (triggers the kid's feelers treat as ledges).</summary>
    public const int NoWalkLayer = 2;

    /// <summary>Holds the scene's prefabs: inactive, so they do not run; Instantiate copies them active.</summary>
    static Transform _prefabs;

    static partial void BuildCore(string scene)
    {
        _prefabs = new GameObject("Prefabs").transform;
        _prefabs.gameObject.SetActive(false);

        GameObject managers = new GameObject("UpdateManager");
        managers.AddComponent<AnimHashManager>();
        managers.AddComponent<UpdateManager>();

        LevelDefinitions level = new GameObject("LevelDefinitions").AddComponent<LevelDefinitions>();
        foreach (SceneLookup.ImaginaryFriendScene s in System.Enum.GetValues(typeof(SceneLookup.ImaginaryFriendScene)))
            if (s != SceneLookup.ImaginaryFriendScene.None && SceneLookup.GetSceneFilename(s) == scene) level.levelID = s;
        level.environmentType = scene.StartsWith("Caves") ? EnvironmentType.Cave : scene.StartsWith("Junkyard") ? EnvironmentType.Junkyard : EnvironmentType.Forest;

        // The session comes from the menu (it persists). A level played directly, as from the
        // editor, brings its own and starts slot 0.
        if (SessionManager.instance == null)
        {
            GameObject session = new GameObject("SessionManager");
            session.AddComponent<SessionManager>();
            session.AddComponent<SaveManager>();
            session.AddComponent<DirectPlaySession>();
        }

        GameObject gm = new GameObject("GameManagers");
        gm.AddComponent<GameManagers>();
        SoundGroupManager sounds = gm.AddComponent<SoundGroupManager>();
        sounds.footstepSounds = Prefab("FootstepSounds").AddComponent<DarkTonic.MasterAudio.DynamicSoundGroupCreator>();
        sounds.reticleSounds = Prefab("ReticleSounds").AddComponent<DarkTonic.MasterAudio.DynamicSoundGroupCreator>();
        sounds.genericFoleySounds = Prefab("GenericFoleySounds").AddComponent<DarkTonic.MasterAudio.DynamicSoundGroupCreator>();
        sounds.uiSounds = Prefab("UISounds").AddComponent<DarkTonic.MasterAudio.DynamicSoundGroupCreator>();
        sounds.environmentSoundGroups = new List<SoundGroupManager.EnvironmentSoundGroup>();
        sounds.npcGroups = new List<SoundGroupManager.NPCSoundGroup>();
        sounds.itemGroups = new List<SoundGroupManager.ItemSoundGroup>();
        sounds.imaginaryItemGroups = new List<SoundGroupManager.ImaginaryItemSoundGroup>();
        PoolingManager pools = gm.AddComponent<PoolingManager>();
        pools.globalPoolingGroups = new List<TBPoolingGroup>();
        pools.environmentGroups = new List<PoolingManager.EnvironmentGroups>();
        pools.npcGroups = new List<PoolingManager.NPCGroups>();
        pools.itemGroups = new List<PoolingManager.ItemGroups>();

        Ground("Ground", new Vector3(0f, -0.5f, 10f), new Vector3(20f, 1f, 40f));

        BuildKid(new Vector3(0f, 0f, 0f));
        BuildPointer();
        BuildPauseMenu();
    }

    /// <summary>A box of ground: walkable, on the Ground layer, its top face at the box's top.</summary>
    public static GameObject Ground(string name, Vector3 center, Vector3 size, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        g.layer = Layers.ground;
        g.isStatic = true;
        g.transform.SetParent(parent, false);
        g.transform.position = center;
        g.AddComponent<BoxCollider>().size = size;
        return g;
    }

    static void BuildKid(Vector3 position)
    {
        GameObject kid = new GameObject("KidPlaceholder");
        kid.transform.position = position;
        kid.layer = Layers.kid;
        kid.AddComponent<Rigidbody>().isKinematic = true;
        CharacterController cc = kid.AddComponent<CharacterController>();
        cc.radius = 0.25f;
        cc.height = 1.1f;
        cc.center = new Vector3(0f, 0.55f, 0f);
        // KidModels first: it replaces this placeholder by the chosen model before the rest wake.
        KidModels models = kid.AddComponent<KidModels>();
        models.boyModel = KidModel("Boy");
        models.girlModel = KidModel("Girl");
        kid.AddComponent<KidAnim>();
        KidController controller = kid.AddComponent<KidController>();
        controller.groundMask = (1 << Layers.ground) | (1 << Layers.obstacles) | (1 << Layers.narrowGround) | (1 << Layers.noClimb);
        controller.noWalkMask = 1 << NoWalkLayer;
        controller.feelerMask = controller.groundMask | controller.noWalkMask;
        controller.turningSpeed = 5f;
        controller.ladderAscendSpeed = 1f;
        controller.ladderDescendSpeed = 1f;
        kid.AddComponent<Kid>();
    }

    static GameObject KidModel(string name)
    {
        GameObject m = new GameObject(name);
        m.transform.SetParent(_prefabs, false);
        m.layer = Layers.kid;
        m.AddComponent<Animator>();
        BoneReferences bones = m.AddComponent<BoneReferences>();
        bones.hips = Child(m, "Hips", new Vector3(0f, 0.6f, 0f));
        bones.head = Child(m, "Head", new Vector3(0f, 1.0f, 0f));
        bones.leftHand = Child(m, "LeftHand", new Vector3(-0.3f, 0.6f, 0f));
        bones.rightHand = Child(m, "RightHand", new Vector3(0.3f, 0.6f, 0f));
        Child(m, name + "Mesh", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
        m.AddComponent<KidRootMotion>();
        return m;
    }

    static Transform Child(GameObject parent, string name, Vector3 localPos)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent.transform, false);
        t.localPosition = localPos;
        return t;
    }

    /// <summary>The pointer controller: arm model under the rig, PlayerInput under it, the reticle manager under that.</summary>
    static void BuildPointer()
    {
        GameObject arm = new GameObject("TBDaydreamArmModel");
        arm.transform.SetParent(TBCameraRig.instance != null ? TBCameraRig.instance.transform : Object.FindObjectOfType<TBCameraRig>().transform, false);
        arm.AddComponent<TBDaydreamArmModel>();
        GameObject input = new GameObject("PlayerInput");
        input.transform.SetParent(arm.transform, false);
        input.AddComponent<PlayerInput>();

        // The player's hand model held at the controller.
        GameObject playerHand = new GameObject("PlayerHand");
        playerHand.transform.SetParent(arm.transform, false);
        Transform handModel = Child(playerHand, "HandModel", Vector3.zero);
        handModel.gameObject.AddComponent<Animator>();
        handModel.gameObject.AddComponent<SkinnedMeshRenderer>();
        playerHand.AddComponent<PlayerHand>().handTransform = handModel;

        GameObject reticles = new GameObject("ReticleManager");
        reticles.transform.SetParent(input.transform, false);
        ReticleManager manager = reticles.AddComponent<ReticleManager>();
        manager.raycastDistance = 50f;
        manager.layerMask = (1 << Layers.ground) | (1 << Layers.obstacles) | (1 << Layers.narrowGround) | (1 << Layers.noClimb) | (1 << Layers.kidInteraction);

        GameObject pointer = Prefab("ReticlePointer");
        pointer.AddComponent<SpriteRenderer>();
        ReticlePointer pointerReticle = pointer.AddComponent<ReticlePointer>();
        pointerReticle.type = Reticle.ReticleInteractionType.Pointer;
        pointerReticle.glow = Child(pointer, "Glow", Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
        manager.reticlePointer = pointerReticle;

        GameObject hand = Prefab("ReticleHand");
        Child(hand, "HandSprite", Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
        manager.reticleHand = hand.AddComponent<ReticleHand>();

        GameObject nav = Prefab("ReticleKidNavArrow");
        ReticleKidNavArrow arrow = nav.AddComponent<ReticleKidNavArrow>();
        arrow.type = Reticle.ReticleInteractionType.Kid;
        arrow.kidArrowContainer = Child(nav, "KidArrowContainer", Vector3.zero);
        Child(arrow.kidArrowContainer.gameObject, "KidArrow", Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
        arrow.reticleArrowTransform = Child(nav, "ReticleArrow", Vector3.zero);
        arrow.reticleArrowTransform.gameObject.AddComponent<SpriteRenderer>();
        arrow.joystickArrowSprites = new[] { Blank("arrow0"), Blank("arrow1"), Blank("arrow2") };
        arrow.normalColor = Color.white;
        arrow.movingColor = new Color(1f, 0.8f, 0.2f, 1f);
        arrow.MaxKidInteractionDistance = 4f;
        manager.reticleKidNavArrow = arrow;

        manager.reticleUIPointer = Prefab("ReticleUIPointer").AddComponent<ReticleUIPointer>();

        GameObject controllerUI = Prefab("DaydreamUIController");
        DaydreamUIController ui = controllerUI.AddComponent<DaydreamUIController>();
        ui.clickButtonTooltip = Child(controllerUI, "ClickTooltip", Vector3.zero).gameObject.AddComponent<Text>();
        ui.appButtonTooltip = Child(controllerUI, "AppTooltip", Vector3.zero).gameObject.AddComponent<Text>();
        ui.controllerRenderer = controllerUI.AddComponent<MeshRenderer>();
        ui.defaultMaterial = new Material((Shader)null) { name = "ControllerDefault" };
        ui.pauseMenuMaterial = new Material((Shader)null) { name = "ControllerPause" };
        manager.daydreamUIController = ui;

        manager.leafParticles = Prefab("LeafParticles").AddComponent<ParticleSystem>();
        manager.waterParticles = Prefab("WaterParticles").AddComponent<ParticleSystem>();
    }

    static void BuildPauseMenu()
    {
        GameObject menu = new GameObject("PauseMenu");
        menu.AddComponent<Canvas>();
        menu.AddComponent<CanvasGroup>();
        PauseMenu pause = menu.AddComponent<PauseMenu>();
        GameObject sphere = new GameObject("PauseSphere");
        sphere.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = "FadeSphere" };
        pause.pauseSphere = sphere.transform;
        Button("ResumeButton", menu).onClick.AddListener(pause.OnClickResume);
        Button("QuitToMapButton", menu).onClick.AddListener(pause.OnClickQuitToMap);
        // The debug row; PauseMenu removes it in Awake.
        GameObject debug = Child(menu, "DebugMenu", Vector3.zero).gameObject;
        pause.debugMenuLabel = Child(debug, "DebugLabel", Vector3.zero).gameObject.AddComponent<Text>();
        Button("DebugMenuButton", debug).onClick.AddListener(pause.OnToggleDebugMenu);
    }

    static Button Button(string name, GameObject parent)
    {
        GameObject b = Child(parent, name, Vector3.zero).gameObject;
        b.AddComponent<Image>();
        return b.AddComponent<Button>();
    }

    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(_prefabs, false);
        return go;
    }

    static Sprite Blank(string name)
    {
        return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), Vector2.one * 0.5f);
    }
}

/// <summary>
/// Host stand-in for playing a level directly (as from the editor): starts the session on slot 0
/// when no menu has chosen one.
/// </summary>
public class DirectPlaySession : MonoBehaviour
{
    void Awake()
    {
        if (SessionManager.instance.GetSessionData() == null) SessionManager.instance.InitializeFromSlot(0);
    }
}

/// <summary>
/// Plays the kid's clips as Unity's animator would from the parameters the code sets: the walk's
/// root motion moves the kid forward at hMovementSpeed, the ladder clip up or down at ladderSpeed
/// while on a ladder; the climb trigger plays the climb state (its ClimbAnimBehaviour enters,
/// the root is matched onto the jump target over the clip, then it exits); the back-away clip
/// steps the kid back. The walk and run clips send their step events once a stride.
/// </summary>
public class KidRootMotion : MonoBehaviour
{
    public const float ClimbClipLength = 1f;
    public const float BackAwayDistance = 0.75f;
    public const float StrideLength = 0.5f;

    Animator _animator;
    CharacterController _cc;
    KidController _controller;
    ClimbAnimBehaviour _climbState;
    float _clipTime = -1f, _backAway, _stride;
    Vector3 _climbFrom;

    void Start()
    {
        _animator = GetComponent<Animator>();
        _cc = GetComponent<CharacterController>();
        _controller = GetComponent<KidController>();
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        if (_animator.GetBool(KidAnimHashIDs.climbTrigger) && _clipTime < 0f)
        {
            _animator.ResetTrigger(KidAnimHashIDs.climbTrigger);
            _climbState = ScriptableObject.CreateInstance<ClimbAnimBehaviour>();
            _climbState.climbHeight = (ClimbHeights)_animator.GetInteger(KidAnimHashIDs.climbHeightInt);
            _climbState.OnStateEnter(_animator, default(AnimatorStateInfo), 0);
            _climbFrom = transform.position;
            _clipTime = 0f;
        }
        if (_clipTime >= 0f)
        {
            _clipTime += dt / ClimbClipLength;
            Vector3 target = _animator.standInLastMatchTarget.Value.matchPosition;
            transform.position = Vector3.Lerp(_climbFrom, target, Mathf.Clamp01(_clipTime));
            if (_clipTime >= 1f)
            {
                _clipTime = -1f;
                _climbState.OnStateExit(_animator, default(AnimatorStateInfo), 0);
            }
            return;
        }
        if (_animator.GetBool(KidAnimHashIDs.backAwayTrigger))
        {
            _animator.ResetTrigger(KidAnimHashIDs.backAwayTrigger);
            _backAway = BackAwayDistance;
        }
        if (_controller.IsOnLadder())
        {
            transform.position += Vector3.up * _animator.GetFloat(KidAnimHashIDs.ladderSpeedFloat) * dt;
            return;
        }
        Vector3 step = transform.forward * _animator.GetFloat(KidAnimHashIDs.hMovementSpeedFloat) * LevelScene.KidWalkSpeed * dt;
        if (_backAway > 0f)
        {
            step = -transform.forward * Mathf.Min(_backAway, LevelScene.KidWalkSpeed * dt);
            _backAway -= step.magnitude;
        }
        else if ((_stride += step.magnitude) >= StrideLength)
        {
            // Both clips' events: KidFootstepSounds plays the one that fits the speed.
            _stride -= StrideLength;
            SendMessage("OnWalkStep");
            SendMessage("OnRunStep");
        }
        if (_cc.enabled) _cc.Move(step);
    }
}
