using DG.Tweening;
using UnityEngine;

/// <summary>
/// SkyboxContainer holds and interfaces with multiple skybox layers
/// that rotate at different rates.
/// </summary>
public class SkyboxContainer : MonoBehaviour
{
    public static SkyboxContainer instance;

    [System.Serializable]
	public class SkyboxLayer
    {
        public Transform layerContainer;
        [Tooltip("Length in seconds for a complete rotation of the skybox.")]
        public float rotationDuration;
    }

    public SkyboxLayer[] skyboxLayers;

    public ParticleSystem ambientParticles;

    public bool hasSkysphere;

    [Tooltip("Layers ordered front to back.")]
    public float skyboxHeight = 5;

    public bool playParticlesOnStart = true;

    public bool makeChildOfCamera = true;

    /// <summary>
    /// Layer i gets sorting order -5 - i, for example -5, -6, -7, so earlier layers in the array
    /// draw in front.
    /// </summary>
    int _frontLayerSortingIndex = -5;

    /// <summary>
    /// Each loop adds a local 360 degrees about Y; the Incremental loop type keeps adding turns,
    /// which gives steady rotation over rotationDuration seconds.
    /// </summary>
    Vector3 _rotationTarget = new Vector3(0, 360, 0);
	
	void Awake ()
	{
        instance = this;

        // Make ambient particles children of camera
        if (ambientParticles != null)
        {
            // Cache the local position in case the particles are already offset (don't want to override that data)
            Vector3 cachedPosition = ambientParticles.transform.localPosition;

            // Parented without keeping world position, then the cached local offset is set again
            // so the particles keep the same offset from the camera.
            ambientParticles.transform.SetParent(PrineVia.TBCameraRig.instance.transform);
            ambientParticles.transform.localPosition = cachedPosition;            
        }

        // Set up the sorting orders so we're stacked properly
        for (int i = 0 ; i < skyboxLayers.Length; i++)
        {
            MeshRenderer[] renderers = skyboxLayers[i].layerContainer.GetComponentsInChildren<MeshRenderer>();

            if (renderers != null)
            {
                for (int j = 0; j < renderers.Length; j++)
                {
                    renderers[j].sortingOrder = _frontLayerSortingIndex - i;
                }
            }
        }

        if (hasSkysphere)
        {
            // With a skysphere the camera clears only depth, so the sphere fills the background;
            // OnDisable sets it back to a solid colour.
            PrineVia.TBCameraRig.instance.clearFlags = CameraClearFlags.Depth;
        }
	}

    void OnEnable ()
    {
        for (int i = 0; i < skyboxLayers.Length; i++)
        {
            // Rotate around infinitely forever
            skyboxLayers[i].layerContainer.DOLocalRotate(_rotationTarget, skyboxLayers[i].rotationDuration, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental);
        }

        if (playParticlesOnStart)
        {
            ToggleAmbientParticles(true);
        }

        if (hasSkysphere)
        {
            PrineVia.TBCameraRig.instance.clearFlags = CameraClearFlags.Depth;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < skyboxLayers.Length; i++)
        {
            // Stop the rotation if any
            DOTween.Kill(skyboxLayers[i].layerContainer);
        }

        if (hasSkysphere)
        {
            PrineVia.TBCameraRig.instance.clearFlags = CameraClearFlags.SolidColor;
        }

        ToggleAmbientParticles(false);
    }

    void Start ()
    {        
        if (makeChildOfCamera)
        {
            // If we are using the explore camera, set the skybox to be a child of it
            if (ThirdPersonFollowCamera.instance != null)
            {
                transform.SetParent(ThirdPersonFollowCamera.instance.transform);
                transform.localPosition = new Vector3(0, skyboxHeight, 0);
            }
            else
            {
                transform.SetParent(PrineVia.TBCameraRig.instance.transform);
                // Without the follow camera, the skybox sits at a fixed height of 2 above the
                // camera rig and skyboxHeight is not used.
                transform.localPosition = new Vector3(0, 2, 0);
            }            
        }
    }

    /// <summary>
    /// Turns the ambient particles on or off.
    /// </summary>
    /// <param name="on"></param>
    public void ToggleAmbientParticles (bool on)
    {
        if (ambientParticles != null)
        {
            if (on)
            {
                ambientParticles.Play(true);
            }
            else
            {
                ambientParticles.Stop(true);
            }            

            // Emission is switched as well as playback, so a stopped system also stops emitting
            // new particles.
            ambientParticles.EnableEmission(on);
        }        
    }
}
