/*
 * Collects the game objects of every PlayerInteractiveObject and TriggeredObject in the scene into
 * a static list, and loads the handle meshes and the shared handle material for the level's
 * environment from Resources. Both happen in Awake; the environment comes from LevelDefinitions
 * and defaults to Forest. The getters then hand out meshes by HandleSkin. Each environment loads
 * only some skins, so asking for any other skin logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractiveObjectManager : MonoBehaviour
{
    //////Environment//////////////////
    public static readonly string forHandleRotatorWood = "Handles/for-handle-rotator-wood-atls";
    public static readonly string forHandleMoverWood = "Handles/for-handle-mover-wood-atls";
    public static readonly string forHandleRotatorStone = "Handles/for-handle-rotator-stone-atls";
    public static readonly string forHandleMoverStone = "Handles/for-handle-mover-stone-atls";
    public static readonly string forHandleLock = "Handles/for-handle-lock-atls";

    public static readonly string cavHandleLock = "Handles/cav-handle-lock-atls";
    public static readonly string cavHandleRotatorWood = "Handles/cav-handle-rotator-wood-atls";
    public static readonly string cavHandleMoverWood = "Handles/cav-handle-mover-wood-atls";
    public static readonly string cavHandleRotatorStone = "Handles/cav-handle-rotator-stone-atls";
    public static readonly string cavHandleMoverStone = "Handles/cav-handle-mover-stone-atls";
    public static readonly string cavHandleRotatorCart = "Handles/cav-handle-mover-rotator-cart-atls";
    public static readonly string cavHandleMoverCart = "Handles/cav-handle-mover-cart-atls";
    public static readonly string cavHandleRotatorMetal = "Handles/cav-handle-rotator-metal-atls";
    public static readonly string cavHandleMoverMetal = "Handles/cav-handle-mover-metal-atls";

    public static readonly string junHandleLock = "Handles/jun-handle-lock-atls";
    public static readonly string junHandleRotatorCrane = "Handles/jun-handle-rotator-metal-crane-atls";
    public static readonly string junHandleMoverCrane = "Handles/jun-handle-mover-metal-crane-atls";
    public static readonly string junHandleMoverDark = "Handles/jun-handle-mover-metal-dark-atls";
    public static readonly string junHandleRotatorDark = "Handles/jun-handle-rotator-metal-dark-atls";
    public static readonly string junHandleRotatorBrown = "Handles/jun-handle-rotator-metal-brown-atls";
    public static readonly string junHandleRotatorPurple = "Handles/jun-handle-rotator-metal-purple-atls";
    public static readonly string junHandleMoverBrown = "Handles/jun-handle-mover-metal-brown-atls";
    public static readonly string junHandleMoverPurple = "Handles/jun-handle-mover-metal-purple-atls";

    /// <summary>
    /// Recreated by every Awake, so it holds only the objects found when the latest instance woke.
    /// </summary>
    public static List<GameObject> vfxCollisionObjects;
    public static InteractiveObjectManager instance;

    private PlayerInteractiveObject[] _playerInteractiveObjects;
    private TriggeredObject[] _triggeredObjects;
    private Dictionary<HandleSkin, Mesh> _handleMoverMeshes;
    private Dictionary<HandleSkin, Mesh> _handleRotatorMeshes;
    private Mesh _handleLockMesh;
    private Material _handleMaterial;
    
    private void Awake()
    {

        instance = this;
        _playerInteractiveObjects = FindObjectsOfType<PlayerInteractiveObject>();
        _triggeredObjects = FindObjectsOfType<TriggeredObject>();
        vfxCollisionObjects = new List<GameObject>();  
        // FindObjectsOfType returns an empty array rather than null when nothing matches, so
        // handle assets still load in a scene with no interactive objects.
        if (_playerInteractiveObjects != null)
        {
            for (int i = 0; i < _playerInteractiveObjects.Length; i++)
            {
                vfxCollisionObjects.Add(_playerInteractiveObjects[i].gameObject);
            }
            // This is the only place that creates the mesh dictionaries the getters read from.
            LoadHandleMaterials();
        }

        if (_triggeredObjects != null)
        {
            for (int i = 0; i < _triggeredObjects.Length; i++)
            {
                vfxCollisionObjects.Add(_triggeredObjects[i].gameObject);
            }
        }

    }

    /// <summary>
    /// Picks the environment, creates fresh mover and rotator dictionaries, and fills them with the
    /// meshes for that environment's skins. It also takes one material for all handles from a
    /// prefab in the same environment.
    /// </summary>
    private void LoadHandleMaterials()
    {
        EnvironmentType type = EnvironmentType.Forest;

        // A missing LevelDefinitions is reported but not fatal; the Forest meshes are loaded
        // instead.
        if (FindObjectOfType<LevelDefinitions>() == null)
        {
            Debug.LogError("No environment specified in LevelDefs. Defaulting to forest.");
        } else {
            type = FindObjectOfType<LevelDefinitions>().environmentType;
        }

        _handleMoverMeshes = new Dictionary<HandleSkin, Mesh>();
        _handleRotatorMeshes = new Dictionary<HandleSkin, Mesh>();

        // An environment with no case here leaves both dictionaries empty and the material and
        // lock mesh null, so every mesh request then logs an error.
        switch (type)
        {
            case EnvironmentType.Forest:
                // The material is read from the MeshRenderer of a loaded prefab as sharedMaterial,
                // which is the asset itself, so edits to it reach every renderer using it. The
                // same path is then loaded again as a Mesh.
                _handleMaterial = ((GameObject)Resources.Load(forHandleRotatorStone, typeof(GameObject))).GetComponent<MeshRenderer>().sharedMaterial;
                _handleLockMesh = (Mesh)Resources.Load(forHandleLock, typeof(Mesh));
                _handleMoverMeshes.Add(HandleSkin.Wood, (Mesh)Resources.Load(forHandleMoverWood, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Wood, (Mesh)Resources.Load(forHandleRotatorWood, typeof(Mesh)));
                _handleMoverMeshes.Add(HandleSkin.Stone, (Mesh)Resources.Load(forHandleMoverStone, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Stone, (Mesh)Resources.Load(forHandleRotatorStone, typeof(Mesh)));

                
                break;
            case EnvironmentType.Junkyard:
                // Junkyard loads only the Crane, Dark, Brown and Purple skins; Wood and Stone
                // requests fail here.
                _handleMaterial = ((GameObject)Resources.Load(junHandleMoverBrown, typeof(GameObject))).GetComponent<MeshRenderer>().sharedMaterial;
                _handleLockMesh = (Mesh)Resources.Load(junHandleLock, typeof(Mesh));
                _handleMoverMeshes.Add(HandleSkin.Crane, (Mesh)Resources.Load(junHandleMoverCrane, typeof(Mesh)));
                _handleMoverMeshes.Add(HandleSkin.Dark, (Mesh)Resources.Load(junHandleMoverDark, typeof(Mesh)));
                _handleMoverMeshes.Add(HandleSkin.Brown, (Mesh)Resources.Load(junHandleMoverBrown, typeof(Mesh)));
                _handleMoverMeshes.Add(HandleSkin.Purple, (Mesh)Resources.Load(junHandleMoverPurple, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Crane, (Mesh)Resources.Load(junHandleRotatorCrane, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Dark, (Mesh)Resources.Load(junHandleRotatorDark, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Brown, (Mesh)Resources.Load(junHandleRotatorBrown, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Purple, (Mesh)Resources.Load(junHandleRotatorPurple, typeof(Mesh)));
                break;
            // Cave loads Wood, Stone, Metal and Minecart, the widest set of the three
            // environments.
            case EnvironmentType.Cave:
                _handleMaterial = ((GameObject)Resources.Load(cavHandleMoverWood, typeof(GameObject))).GetComponent<MeshRenderer>().sharedMaterial;
                _handleLockMesh = (Mesh)Resources.Load(cavHandleLock, typeof(Mesh));
                _handleMoverMeshes.Add(HandleSkin.Wood, (Mesh)Resources.Load(cavHandleMoverWood, typeof(Mesh)));
                _handleMoverMeshes.Add(HandleSkin.Stone, (Mesh)Resources.Load(cavHandleMoverStone, typeof(Mesh)));
                _handleMoverMeshes.Add(HandleSkin.Metal, (Mesh)Resources.Load(cavHandleMoverMetal, typeof(Mesh)));
                _handleMoverMeshes.Add(HandleSkin.Minecart, (Mesh)Resources.Load(cavHandleMoverCart, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Wood, (Mesh)Resources.Load(cavHandleRotatorWood, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Stone, (Mesh)Resources.Load(cavHandleRotatorStone, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Metal, (Mesh)Resources.Load(cavHandleRotatorMetal, typeof(Mesh)));
                _handleRotatorMeshes.Add(HandleSkin.Minecart, (Mesh)Resources.Load(cavHandleRotatorCart, typeof(Mesh)));

                break;
        }
    }

    /// <summary>
    /// Returns the mover mesh for the skin. For example, GetMoverMesh(HandleSkin.Crane) in a Forest
    /// level finds no entry, logs and returns null.
    /// </summary>
    public Mesh GetMoverMesh(HandleSkin skin)
    {
        Mesh mesh = null;
        if (_handleMoverMeshes.TryGetValue(skin, out mesh))
        {
            return mesh;
        }
        Debug.LogError("No mesh for HandleSkin " + skin + " is loaded in this environment. Check environment settings or set up the proper meshes in InteractiveObjectManager and HandleEditor.cs.");
        return null;
    }

    public Mesh GetRotatorMesh(HandleSkin skin)
    {
        Mesh mesh = null;
        if (_handleRotatorMeshes.TryGetValue(skin, out mesh))
        {
            return mesh;
        }
        Debug.LogError("No mesh for HandleSkin " + skin + " is loaded in this environment. Check environment settings or set up the proper meshes in InteractiveObjectManager and HandleEditor.cs.");
        return null;
    }

    /// <summary>
    /// Null when LoadHandleMaterials matched no environment case.
    /// </summary>
    public Mesh GetLockMesh()
    {

        return _handleLockMesh;
    }

    public Material GetMaterial()
    {
        return _handleMaterial;
    }

}
