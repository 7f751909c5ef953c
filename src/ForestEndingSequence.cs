/*
 * Turns the forest scene into a thunderstorm and then flashes lightning until a screen fade
 * begins. ToggleRainstorm silences music and ambience, fades in the rain loop and attaches the
 * rain particles to the camera rig. It then tweens fog on the DaydreamRenderer and in
 * RenderSettings, along with the skybox colours, toward darkSkyColor over one second, and starts
 * the lightning coroutine. Start must run before ToggleRainstorm, because it sets up the skybox
 * material that the sky tweens act on. Every tween carries a string id so that OnDestroy can kill
 * it by name.
 */
using UnityEngine;
using System.Collections;
using daydreamrenderer;
using DG.Tweening;

using DarkTonic.MasterAudio;

using PrineVia;

using UnityEngine.UI;

    public class ForestEndingSequence : MonoBehaviour
    {
        /// <summary>
        /// Storm colour that fog and sky settle on, and that each flash returns to.
        /// </summary>
        public Color darkSkyColor = new Color32(45, 80, 100, 255);
        public float stormFogDensity = 0.045f;
        public Color stormFogColor = new Color32(14, 31, 71, 255);
        /// <summary>
        /// Flash colour for the repeated distant strikes; the first strike uses white.
        /// </summary>
        public Color distantThunderColor;
        public GameObject rainSystem;
        /// <summary>
        /// Found in ToggleRainstorm; while it is null, no fog tweens or lightning visuals run.
        /// </summary>
        DaydreamRenderer _DDRenderer;
        MeshRenderer _skyboxRenderer;
        Material _skyboxMat;
        int _skyColorHash;
        int _skyHorizonColorHash;
        Color _tweenSkyColor;
        Color _tweenHorizonColor;

        private void Start()
        {
            int skyColorHash = Shader.PropertyToID("_SkyColor");
            int skyHorizonColorHash = Shader.PropertyToID("_SkyHorizonColor");
            _skyboxRenderer = GameObject.Find("skyDome").GetComponent<MeshRenderer>();
            // A new Material built from the renderer's material is assigned back, so the colour
            // tweens below change this copy.
            _skyboxMat = new Material(_skyboxRenderer.material);
            _skyboxRenderer.material = _skyboxMat;
            _tweenSkyColor = _skyboxMat.GetColor(skyColorHash);
            _tweenHorizonColor = _skyboxMat.GetColor(skyHorizonColorHash);
        }

        void OnDestroy()
        {
            // Stops the lightning loop and kills every tween by its id, so none keeps writing to
            // the renderer or RenderSettings after this object is gone.
            StopAllCoroutines();
            DG.Tweening.DOTween.Kill("FogTween1a");
            DG.Tweening.DOTween.Kill("FogTween2a");
            DG.Tweening.DOTween.Kill("FogTween3a");
            DG.Tweening.DOTween.Kill("FogTween4a");
            DG.Tweening.DOTween.Kill("FogTween1b");
            DG.Tweening.DOTween.Kill("FogTween2b");
            DG.Tweening.DOTween.Kill("FogTween3b");
            DG.Tweening.DOTween.Kill("FogTween4b");
            DG.Tweening.DOTween.Kill("FogTween1");
            DG.Tweening.DOTween.Kill("FogTween2");
            DG.Tweening.DOTween.Kill("FogTween3");
            DG.Tweening.DOTween.Kill("FogTween4");
            DG.Tweening.DOTween.Kill("FogTween5");
            DG.Tweening.DOTween.Kill("FogTween6");
            DG.Tweening.DOTween.Kill("FogTween7");
        }

        public void ToggleRainstorm()
        {
            FindObjectOfType<SkyboxContainer>().ambientParticles.gameObject.SetActive(false);

            //remove background music
            TBAudioManager.instance.ChangeAllPlaylistsVolume(0, 1.5f);


            //do rain loop
            var result = MasterAudio.PlaySound("forest_thunderstorm_rain_loop", 0f);
            // The rain starts at volume 0 and rises to 0.7 over 1.5 s, the same span as the music
            // and ambience fade-outs.
            result.ActingVariation.FadeToVolume(0.7f, 1.5f);

            //do rain effects
            rainSystem.gameObject.SetActive(true);
            AmbientSoundController.instance.StopAmbienceTracks(1.5f);

            // Parenting the rain to the camera rig makes it follow the player; it sits 3 units
            // above the rig.
            TBTransformExtensions.MakeZeroedChildOf(rainSystem.transform, TBCameraRig.instance.transform);
            rainSystem.transform.localPosition = new Vector3(0f, 3f, 0f);

            _DDRenderer = FindObjectOfType<DaydreamRenderer>();
            if (_DDRenderer == null)
            {
                Debug.Log("DaydreamRenderer is disabled. No storm sequence playing.");
                return;
            }

            // The fog height is kept in the w component; it tweens to 0.065 over 1 s.
            DOTween.To(() => _DDRenderer.m_fogHeight.w, x =>
            {
                 _DDRenderer.m_fogHeight.w = x;
                return;
            }, 0.065f, 1f).SetId("FogTween1");

            DOTween.To(() => _DDRenderer.m_fogColorNear, x =>
            {
                _DDRenderer.m_fogColorNear = x;
                return;
            }, darkSkyColor, 1f).SetId("FogTween2");

            // Only this tween calls UpdateFog on each update. The height and near-colour tweens
            // run for the same second without a callback, so they depend on this one to push their
            // values.
            DOTween.To(() => _DDRenderer.m_fogColorFar, x =>
            {
                _DDRenderer.m_fogColorFar = x;
                return;
            }, darkSkyColor, 1f).OnUpdate(UpdateFog).SetId("FogTween3");

            DOTween.To(() => RenderSettings.fogColor, x =>
            {
                RenderSettings.fogColor = x;
                return;
            }, darkSkyColor, 1f).SetId("FogTween4");

            DOTween.To(() => RenderSettings.fogDensity, x =>
            {
                RenderSettings.fogDensity = x;
                return;
            }, 0.065f, 1f).SetId("FogTween5");

            // The sky darkens to the storm colour and the horizon goes to black over the same
            // second as the fog.
            _skyboxRenderer.material.DOColor(darkSkyColor, "_SkyColor", 1f).SetId("FogTween6");
            _skyboxRenderer.material.DOColor(Color.black, "_SkyHorizonColor", 1f).SetId("FogTween7");

            // The audio and rain above still run when the renderer is missing, but this line is
            // then never reached, because of the early return.
            StartLightning();
        }




        public void StartLightning()
        {
            StartCoroutine(LightningRoutine());
        }
        
        
        
 
        /// <summary>
        /// Plays one close strike at volume 0.7 with a white flash and waits 5 s. It then plays a
        /// distant strike every 5–7 s. The fade is checked only before each strike, so a strike
        /// already waited for still plays.
        /// </summary>
        IEnumerator LightningRoutine()
        {
            MasterAudio.PlaySound("forest_thunderstorm_close_thunder", 0.7f);

            LightningStrikeStart(Color.white);

            yield return new WaitForSeconds(5f);

            while(!TBFade.IsFading())
            {

                MasterAudio.PlaySound("forest_thunderstorm_distant_thunder", 1f);

                LightningStrikeStart(distantThunderColor);
                yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 7f));
            }
        }

        
        void UpdateFog()
        {
            _DDRenderer.UpdateFogParam();
        }

        /// <summary>
        /// Without a renderer this returns at once, so the coroutine plays thunder with no flash.
        /// </summary>
        public void LightningStrikeStart(Color lightningColor)
        {
            if(_DDRenderer == null)
            {
                return;
            }
            
            DOTween.To(() => _DDRenderer.m_fogColorNear, x =>
            {
                _DDRenderer.m_fogColorNear = x;
                // Three yoyo loops of 0.1 s go to the flash colour, back, then to the flash again,
                // ending on it after 0.3 s. OnComplete fires only after the last loop and hands
                // over to LightningStrikeEnd.
                return;
            }, lightningColor, 0.1f).OnComplete(LightningStrikeEnd).SetLoops(3, LoopType.Yoyo).SetId("FogTween1a");

            DOTween.To(() => _DDRenderer.m_fogColorFar, x =>
            {
                _DDRenderer.m_fogColorFar = x;
                return;
            }, lightningColor, 0.1f).OnUpdate(UpdateFog).SetLoops(3, LoopType.Yoyo).SetId("FogTween2a");

            DOTween.To(() => RenderSettings.fogColor, x =>
            {
                RenderSettings.fogColor = x;
                return;
            }, lightningColor, 0.1f).SetLoops(3, LoopType.Yoyo).SetId("FogTween3a");

            // The sky flashes with the fog, but the horizon colour is left unchanged.
            _skyboxRenderer.material.DOColor(lightningColor, "_SkyColor", 0.1f).SetLoops(3, LoopType.Yoyo).SetId("FogTween4a");
        }

        /// <summary>
        /// Runs when FogTween1a completes. The fog eases back to the storm colour over 0.25 s,
        /// while the sky takes 1 s.
        /// </summary>
        void LightningStrikeEnd()
        {
            DOTween.To(() => _DDRenderer.m_fogColorNear, x =>
            {
                _DDRenderer.m_fogColorNear = x;
                return;
            }, darkSkyColor, 0.25f).SetId("FogTween1b");

            DOTween.To(() => _DDRenderer.m_fogColorFar, x =>
            {
                _DDRenderer.m_fogColorFar = x;
                return;
            }, darkSkyColor, 0.25f).OnUpdate(UpdateFog).SetId("FogTween2b");

            DOTween.To(() => RenderSettings.fogColor, x =>
            {
                RenderSettings.fogColor = x;
                return;
            }, darkSkyColor, 0.25f).SetId("FogTween3b");

            _skyboxRenderer.material.DOColor(darkSkyColor, "_SkyColor", 1f).SetId("FogTween4b");
        }
    }
