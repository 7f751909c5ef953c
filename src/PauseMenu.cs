/*
 * Runs the pause overlay in front of the camera rig. TogglePause either starts the Pause coroutine
 * or hands off to OnClickResume. Pause records the state, stops time and audio, fades a black
 * sphere in around the rig, then slides the menu canvas in and takes control from the player.
 * Resume reverses these steps, and the fade-out's completion callback hides the sphere and the
 * canvas. _transitioning spans each transition so that input arriving in between is ignored, and
 * the two coroutine fields stop either routine from starting twice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using DarkTonic.MasterAudio;
using PrineVia;


public class PauseMenu : MonoBehaviour
{
    public static PauseMenu instance;

    /// <summary>
    /// This field shadows the inherited transform property. Awake caches the component here before
    /// anything else reads it.
    /// </summary>
    [HideInInspector]
    public Transform transform;

    public Text debugMenuLabel;

    public Transform pauseSphere;
    
    private Canvas              _canvas;
    private CanvasGroup         _canvasGroup;
    
    private bool                _transitioning;
    private float               _transitionTime = 0.72f;
    
    private Coroutine           _pauseRoutine;
    private Coroutine           _resumeRoutine;
    
    private bool                _controlState;
    private TBGameState         _resumeState;
    
    private bool                _showDebugMenu;

    private Vector3             _defaultScale;

    private float               _fadeAmount;
    private Material            _fadeSphereMaterial;
    private float               _defaultNearClip;

    private bool                _playlistWasPlaying;

    void Awake()
    {
        // DisableFadeSphere restores the rig's near clip to this value after Pause has lowered it
        // to 0.05.
        _defaultNearClip = 1f;

        transform = GetComponent<Transform>();
        _defaultScale = transform.localScale;
        _canvas = GetComponent<Canvas>();
        // Reading .material gives this renderer its own material instance, so the fade values
        // written here and in UpdateFadeSphere affect only the sphere.
        _fadeSphereMaterial = pauseSphere.GetComponent<Renderer>().material;
        _fadeSphereMaterial.SetColor("_Color", Color.black);
        _fadeSphereMaterial.SetFloat("_Fade", _fadeAmount);
        pauseSphere.gameObject.SetActive(false);
        // The sphere is unparented so that placing it at the rig on each pause works in world
        // space and does not follow this menu.
        pauseSphere.transform.parent = null;
        _canvasGroup = GetComponent<CanvasGroup>();

        instance = this;
        Destroy(debugMenuLabel.transform.parent.gameObject);
    }
    
    void Start()
    {
        transform.SetParent(TBCameraRig.instance.transform);
        transform.localPosition = Vector3.forward * 0.5f;
        transform.localScale = _defaultScale;
        transform.rotation = TBCameraRig.instance.transform.rotation;
        _canvasGroup.alpha = 0f;
        _canvas.enabled = false;
    }
    
    public void TogglePause()
    {
        if (_transitioning)
            return;

        // A toggle while paused resumes the game. When not paused, the null check on _pauseRoutine
        // keeps only one Pause running at a time.
        if (TBGameStateManager.GetState() == TBGameState.Paused)
        {
            OnClickResume();
        }
        else if (_pauseRoutine == null)
        {
            gameObject.SetActive(true);
            _transitioning = true;
            _pauseRoutine = StartCoroutine(Pause());
        }
    }
    
    IEnumerator Pause()
    {
        _resumeState = TBGameStateManager.GetState();

        TBGameStateManager.ChangeState(TBGameState.Paused);
        // With timeScale at 0, the fade tween relies on the true argument to SetUpdate to ignore
        // time scale; otherwise it would never advance.
        Time.timeScale = 0f;

        // Records whether music was playing so that Resume can pause the playlist again after
        // UnpauseEverything, which keeps silent music silent.
        if(MasterAudio.OnlyPlaylistController.ActiveAudioSource.isPlaying)
        {
            _playlistWasPlaying = true;
        }
        else
        {
            _playlistWasPlaying = false;
        }
        MasterAudio.PauseEverything();

        MasterAudio.PlaySound3DAtTransform("pause_menu_ui_enter", transform);
        
        pauseSphere.gameObject.SetActive(true);

        pauseSphere.transform.position = TBCameraRig.instance.transform.position;
        // Pause faces the sphere opposite the rig's yaw with the pitch reduced by 5 degrees.
        // Resume later places it at the rig's own yaw with the pitch raised by 5.
        pauseSphere.transform.eulerAngles = new Vector3(
                                                TBCameraRig.instance.transform.eulerAngles.x-5f,
                                                180f + TBCameraRig.instance.transform.eulerAngles.y,
                                                TBCameraRig.instance.transform.eulerAngles.z);

        Tween fadeTween = DOTween.To(() => _fadeAmount, x => _fadeAmount = x, 1f, _transitionTime).SetUpdate(UpdateType.Normal, true).SetEase(Ease.InExpo).OnUpdate(UpdateFadeSphere);
        
        TBCameraRig.instance.nearClipPlane = 0.05f;

        // The canvas is enabled and slid in only after the sphere has fully faded in.
        // _transitioning is cleared before the slide itself finishes.
        yield return fadeTween.WaitForCompletion();

        DaydreamUIController.instance.SetToPauseMenuMaterial();

        _canvas.enabled = true;
        StartCoroutine(UITransitions.SlideInObject(transform, UITransitions.SlideDirection.Up, 0.00004f));
        _transitioning = false;

        // Player control is saved before it is taken away, so Resume restores the earlier state
        // rather than always granting control.
        _controlState = PlayerInput.instance.HasControl();
        PlayerInput.instance.SetHasControl(false);

        yield return null;
        _pauseRoutine = null;
    }
    
    IEnumerator Resume()
    {
        DaydreamUIController.instance.SetToDefaultMaterial();

        pauseSphere.transform.position = TBCameraRig.instance.transform.position;
        pauseSphere.transform.eulerAngles = new Vector3(
                                                TBCameraRig.instance.transform.eulerAngles.x + 5f,
                                                TBCameraRig.instance.transform.eulerAngles.y,
                                                TBCameraRig.instance.transform.eulerAngles.z);

        StartCoroutine(UITransitions.SlideOutObject(transform, UITransitions.SlideDirection.Down, 0.00004f));

        yield return null;

        // The fade-out tween is not awaited, so Resume restores state in the same frame.
        // _transitioning stays true until DisableFadeSphere runs when the tween completes.
        DOTween.To(() => _fadeAmount, x => _fadeAmount = x, 0f, _transitionTime).SetUpdate(UpdateType.Normal, true).SetEase(Ease.InExpo).OnUpdate(UpdateFadeSphere).OnComplete(DisableFadeSphere);

        TBGameStateManager.ChangeState(TBGameState.InGame);
        PlayerInput.instance.SetHasControl(_controlState);
        Time.timeScale = 1f;
        _resumeRoutine = null;

        MasterAudio.PlaySound3DAtTransform("pause_menu_ui_exit", transform);
        // UnpauseEverything also resumes the playlist, so the playlist is paused again if Pause
        // found it silent.
        MasterAudio.UnpauseEverything();
        if(_playlistWasPlaying == false)
        {
            MasterAudio.PausePlaylist();
        }
    }

    void UpdateFadeSphere()
    {
        _fadeSphereMaterial.SetFloat("_Fade", _fadeAmount);
    }

    void DisableFadeSphere()
    {
        TBCameraRig.instance.nearClipPlane = _defaultNearClip;
        _transitioning = false;
        _canvas.enabled = false;
        pauseSphere.gameObject.SetActive(false);
    }
    
    public void OnClickResume()
    {
        // Clicks are ignored during any transition, including the whole fade-out after a resume.
        // The _resumeRoutine check is a second guard.
        if (_transitioning)
            return;

        DaydreamUIController.instance.SetToDefaultMaterial();

        MasterAudio.PlaySound3DAtTransform("pause_menu_ui_selection", transform);
        if (_resumeRoutine == null)
        {
            _transitioning = true;
            _resumeRoutine = StartCoroutine(Resume());
        }
    }
    
    public void OnClickQuitToMap()
    {
        MasterAudio.PlaySound3DAtTransform("pause_menu_ui_selection", transform);

        // Session times and data are written before the world map scene change is requested.
        SessionManager.instance.LogTimes();
        SessionManager.instance.SaveSessionData();
        TBManagers.instance.SceneManager.ChangeScene(SceneLookup.GetSceneFilename(SceneLookup.ImaginaryFriendScene.WorldMap), 1.5f, false, false);
    }
    
    public void OnToggleDebugMenu()
    {
        _showDebugMenu = !_showDebugMenu;

        MasterAudio.PlaySound3DAtTransform("pause_menu_ui_selection", transform);
        if (_showDebugMenu)
        {
            debugMenuLabel.text = "FPS Counter On";
        }
        else
        {
            debugMenuLabel.text = "FPS Counter Off";
        }
    }
}
