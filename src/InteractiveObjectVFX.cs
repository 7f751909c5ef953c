/*
 * Spawns a pooled effect and plays a 3D sound when an object listed in vfxCollisionObjects enters
 * the trigger, or when PlayVFX is called. It can destroy itself after the first use, and an empty
 * sound group name skips the sound.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class InteractiveObjectVFX : MonoBehaviour {
    
    public Transform vfxToPlay;
    public string soundGroupOnEnter;

    private GameObject _lastCollisionObject;
    public bool destroyOnFirstUse;

    void OnTriggerEnter(Collider collider)
    {
        if(InteractiveObjectManager.vfxCollisionObjects.Contains(collider.gameObject))
        {
            PoolBoss.SpawnInPool(vfxToPlay, transform.position, transform.rotation);
            if(soundGroupOnEnter != string.Empty) MasterAudio.PlaySound3DAtVector3(soundGroupOnEnter, transform.position);
            if(destroyOnFirstUse) Destroy(gameObject);
        }
    }

    public void PlayVFX()
    {
        
        PoolBoss.SpawnInPool(vfxToPlay, transform.position, transform.rotation);
        if(soundGroupOnEnter != string.Empty) MasterAudio.PlaySound3DAtVector3(soundGroupOnEnter, transform.position);
        if(destroyOnFirstUse) Destroy(gameObject);
    }

}
