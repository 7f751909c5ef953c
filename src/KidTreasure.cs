/*
 * Places a level's collectible treasure and, once the level definitions exist, checks it against
 * the treasure roster and the save data. It removes the treasure if it is already collected or
 * misassigned. A pooled aura effect follows a valid treasure, and enable and disable toggle it
 * once setup has set _useVFX. Collecting the treasure hands it to the kid and saves the level's
 * collected state at once. Scale and DisplayTowardCamera present it afterwards, and a nearby
 * slingshot hit can drop it to the ground.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class KidTreasure : KidInteractiveObject
{
    public TreasureModel model;
    public bool canBeHitBySlingshot;
    protected Vector3 _defaultScale;

    bool _useVFX;
    Transform _treasureVFX;

    protected override void Awake()
    {
        if (GameManagers.instance.IsMenuScene())
        {
            // In menu scenes only this component is removed, and base.Awake is skipped.
            Destroy(this);

            return;
        }

        base.Awake();

        _interactionIcon.shouldShowNode = false;
        model.Initialize(false); // Make sure swatch is initialized so we can query state        
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(SetupTreasure());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (_useVFX) SetTreasureVFX(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (_useVFX) SetTreasureVFX(false);
    }
    
    void OnDestroy()
    {
        if (_treasureVFX != null)
        {
            PoolBoss.Despawn(_treasureVFX);
        }
    }

    IEnumerator SetupTreasure()
    {
        while (LevelDefinitions.instance == null)
        {
            yield return null;
        }

        // Have we already collected this treasure?
        if(SessionManager.instance.GetTreasureCollected(LevelDefinitions.instance.levelID))
        {
            RemoveTreasure();
        }
        else
        {
            bool validTreasure = false;
            for (int i = 0; i < TreasureRoster.instance.entry.Length; i++)
            {
                if (TreasureRoster.instance.entry[i].treasure == model.treasureType)
                {
                    if (TreasureRoster.instance.entry[i].targetScene != LevelDefinitions.instance.levelID)
                    {
                        Debug.LogError("Treasure " + model.treasureType + " is assigned to scene " + TreasureRoster.instance.entry[i].targetScene + " in the TreasureRoster. Removing!");
                        RemoveTreasure();
                        // This is marked valid only so the not-found error below is not also
                        // logged; the object is still destroyed.
                        validTreasure = true;
                    }
                    else
                    {
                        model.Initialize(false);
                        _defaultScale = transform.localScale;
                        validTreasure = true;
                    }
                    // Only the first roster entry for this treasure type is checked.
                    break;
                }
            }
            if (!validTreasure) // We check this! Don't set a treasure model to Nothing!
            {
                Debug.LogError("Could not find treasure " + model.treasureType + " in the treasure roster! Removing treasure.");
                RemoveTreasure();
            }
            else
            {
                _useVFX = true;
                SetTreasureVFX(true);
            }
        }
    }

    void RemoveTreasure()
    {
        _interactionIcon.DisableInteractionIcon();
        Destroy(gameObject);
    }

    void SetTreasureVFX(bool on)
    {
        if(on)
        {
            // The guard means repeated calls, such as setup followed by OnEnable, spawn at most
            // one aura.
            if(_treasureVFX == null)
            {
                _treasureVFX = PoolBoss.SpawnInPool("Treasure-Aura-VFX", transform.position, Quaternion.identity);
                // Parenting makes the aura follow the treasure.
                _treasureVFX.transform.SetParent(transform);
            }
        }
        else
        {
            if(_treasureVFX != null)
            {
                PoolBoss.Despawn(_treasureVFX);
                _treasureVFX = null;
            }
        }
    }

    protected override IEnumerator InteractionLoop()
    {
        // Doesn't play kid animation
        
        if(_treasureVFX != null)
        {
            PoolBoss.Despawn(_treasureVFX);
            _treasureVFX = null;
        }
        
        Kid.instance.SetTargetTreasure(this);

        // Saving right away means a reload finds the treasure collected, and SetupTreasure removes
        // it.
        SessionManager.instance.SetTreasureCollected(LevelDefinitions.instance.levelID);
        SessionManager.instance.SaveSessionData();

        yield return null;
    }

    public Tween Scale(bool scaleUp, float scaleTime = 0.5f, float overrideScale = -1.0f)
    {
        if (scaleUp)
        {
            gameObject.SetActive(true);
            // A negative overrideScale means no override, and 0.5 gives a uniform scale of (0.5,
            // 0.5, 0.5). Scaling up targets _defaultScale, which is recorded during setup, and
            // activates the object first so the tween is visible.
            return transform.DOScale(overrideScale < 0.0f ? _defaultScale : Vector3.one * overrideScale, scaleTime);
        }
        else
        {
            // Scaling down targets zero unless overridden, and deactivates the object only when
            // the tween completes.
            return transform.DOScale(overrideScale < 0.0f ? Vector3.zero : Vector3.one * overrideScale, scaleTime)
                .OnComplete(() => { gameObject.SetActive(false); });
        }
    }

    public void DisplayTowardCamera()
    {
        // Just rotate the low res model to do things in the UI
        Vector3 camDir = PrineVia.TBCameraRig.instance.GetTBCenter().position - (Kid.instance.transform.position + Vector3.up * 2.0f);

        Transform originalParent = transform.parent;
        transform.SetParent(PrineVia.TBCameraRig.instance.transform);
        // Zeroing the local angles under the rig aligns the treasure with the rig. SetParent keeps
        // world rotation by default, so the alignment survives the reparent back.
        transform.localEulerAngles = Vector3.zero;

        model.lowResModel.transform.localEulerAngles = model.presentationAngle;

        transform.SetParent(originalParent);
    }

    void OnSlingshotHitNearby()
    {
        if (!canBeHitBySlingshot) return;
        Rigidbody rb = GetComponent<Rigidbody>();
        if(rb != null)
        {
            // This makes the treasure fall under gravity; DisableCollider freezes the body again
            // after it lands.
            rb.isKinematic = false;
            rb.useGravity = true;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            // Invoke looks up the method by name, so renaming DisableCollider breaks this call;
            // the one-second delay lets the treasure settle first.
            Invoke("DisableCollider", 1.0f);
        }
    }

    void DisableCollider()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if(rb != null)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        Collider col = GetComponent<Collider>();
        if(col != null)
        {
            col.enabled = false;
        }

        ResetInteractionIconPosition(true);
    }
}
