/*
 * A single particle guide drawn along a mover's path of travel, which MatchMoverBounds places and
 * aims before it starts playing.
 */
using UnityEngine;

public class MoverHoverGuide : MonoBehaviour {

    public static MoverHoverGuide instance;
    private new ParticleSystem particleSystem;
    private ParticleSystem.ShapeModule shape;
    private ParticleSystem.VelocityOverLifetimeModule velocity;
    private Vector3 defaultBounds = new Vector3(0.2f, 0.2f, 0.2f);

    void Awake()
    {
        instance = this;
        particleSystem = GetComponent<ParticleSystem>();
        shape = particleSystem.shape;
        // Deactivated at once, so it stays hidden until Play runs.
        DisableEmitter();
    }

    public void MatchMoverBounds(PlayerMover mover)
    {
        Vector3 start   = mover.transform.parent.TransformPoint( mover.GetStartPosition() );
        Vector3 end     = mover.transform.parent.TransformPoint( mover.GetEndPosition() );
        Vector3 middle  = (start + end) / 2;
        Vector3 scale   = defaultBounds;
        // scale.z becomes distanceLimit exactly: 0.2 * 3 / 0.2 = 3 for a limit of 3.
        scale.z *= mover.movementParameters.distanceLimit / defaultBounds.z;

        // correctly orient the particle emitter
        Vector3 mvmAxis = mover.transform.parent.TransformDirection( mover.movementParameters.GetMovementAxis() );
        // For horizontal motion the guide sits at the handle's height and is shifted by the
        // handle's x/z offset from the mover; for vertical motion it takes the handle's x/z and is
        // shifted by its y offset.
        if(Mathf.Round(mvmAxis.y) == 0)
        {
            middle.y = mover.GetClosestHandle().transform.position.y;
            middle.x += mover.GetClosestHandle().transform.position.x - mover.transform.position.x;
            middle.z += mover.GetClosestHandle().transform.position.z - mover.transform.position.z;
        }
        else if(Mathf.Round(mvmAxis.y) != 0)
        {
            middle.x = mover.GetClosestHandle().transform.position.x;
            middle.z = mover.GetClosestHandle().transform.position.z;
            middle.y += mover.GetClosestHandle().transform.position.y - mover.transform.position.y;
        }
        if (mover.movementParameters.distanceLimit > 0f)
        {
            transform.rotation = Quaternion.LookRotation( start - end );
        } else {
            transform.rotation = Quaternion.LookRotation( end - start );
        }

        shape.scale = scale;
        transform.position = middle;

        Play();
    }

    public void Play()
    {
        CancelInvoke("DisableEmitter");
        gameObject.SetActive(true);
        particleSystem.EnableEmission(true);
        particleSystem.Play();
    }

    public void Stop()
    {
        // Emission stops now, and the object deactivates one second later unless Play cancels that
        // pending call first.
        Invoke("DisableEmitter", 1);
        particleSystem.Stop();
    }

    private void DisableEmitter()
    {
        gameObject.SetActive(false);
    }
}
