/*
 * Backs the options screen, where two sliders set the audio library's master sound and playlist
 * volumes live. Their values are written to the player settings and saved whenever the object is
 * disabled. While a slider is dragged, StartSelection punches its handle, plays start and loop
 * sounds, and runs a sprite-swapping scribble animation on its fill; EndSelection stops each of
 * these. The language and credits choices only set flags that a caller polls through the query
 * methods, and OnEnable clears those flags each time the screen opens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine.EventSystems;
using I2.Loc;

public class OptionsUI : MonoBehaviour
{
    public Slider                   sfxSlider;
    public Slider                   musicSlider;
    public Sprite[]                 scribbleMeters;

    private PlaySoundResult         _sliderSound;
    private EventSystem             _eventSystem;

    private WaitForSeconds          _scribbleWait = new WaitForSeconds(0.2f);
    private Coroutine               _scribbleRoutine;

    private bool _selectionWasMade;
    private bool _selectedCredits;
    private bool _selectedLanguage;

    void OnEnable()
    {
        // The sliders are seeded from the live audio levels on every enable, so OnDisable saves
        // whatever the player last heard.
        sfxSlider.value = MasterAudio.MasterVolumeLevel;
        musicSlider.value = MasterAudio.PlaylistMasterVolume;
        _eventSystem = GameObject.FindObjectOfType<EventSystem>();

        _selectionWasMade = false;
        _selectedCredits = false;
        _selectedLanguage = false;
    }

    void OnDisable()
    {
        PrineVia.TBGameSettings.playerSettings.musicVolume = musicSlider.value;
        PrineVia.TBGameSettings.playerSettings.sfxVolume = sfxSlider.value;
        PrineVia.TBGameSettings.SavePlayerSettings();
    }

    public void SetSFXVolume()
    {
        MasterAudio.MasterVolumeLevel = sfxSlider.value;
    }

    public void SetMusicVolume()
    {
        MasterAudio.PlaylistMasterVolume = musicSlider.value;
    }

    public void StartSelection(Slider slider)
    {
        slider.handleRect.transform.DOPunchScale(Vector3.one * 1.25f, 0.3f, 10, 1f);
        MasterAudio.PlaySound3DAtTransform("sliding_ui_start", slider.transform);
        if(slider == sfxSlider)
        {
            // Only the SFX slider gets a looping sound. Its result is kept so that EndSelection
            // can stop that variation and clear the reference.
            _sliderSound = MasterAudio.PlaySound3DFollowTransform("sliding_ui_loop", slider.transform);
        }

        if(slider == sfxSlider)
        {
            _scribbleRoutine = StartCoroutine(ScribbleRoutine(sfxSlider.fillRect.GetComponent<Image>()));
        }
        else
        {
            _scribbleRoutine = StartCoroutine(ScribbleRoutine(musicSlider.fillRect.GetComponent<Image>()));
        }
    }

    public void EndSelection(Slider slider)
    {
        // Stopping the loop leaves the fill with whichever sprite and vertical flip it last had.
        if(_scribbleRoutine != null)
        {
            StopCoroutine(_scribbleRoutine);
        }
        slider.handleRect.transform.DOKill();
        slider.handleRect.transform.localScale = Vector3.one;
        MasterAudio.PlaySound3DAtTransform("sliding_ui_stop", slider.transform);
        if(_sliderSound != null)
        {
            _sliderSound.ActingVariation.Stop(false, false);
            _sliderSound = null;
        }
        _eventSystem.SetSelectedGameObject(null);
    }

    IEnumerator ScribbleRoutine(Image fill)
    {
        Vector3 scale = Vector3.one;

        while (true)
        {
            // Integer Random.Range excludes its maximum, so it returns -1 or 0. A -1 flips the
            // fill vertically and a 0 keeps it upright, which gives roughly a coin toss every 0.2
            // s.
            if(Random.Range(-1, 1) < 0)
            {
                scale.y = -1f;
            }
            else
            {
                scale.y = 1f;
            }

            // Alternates between the first two scribbleMeters sprites, and any other current
            // sprite becomes element 0. The array therefore needs at least two entries.
            if(fill.sprite == scribbleMeters[0])
            {
                fill.sprite = scribbleMeters[1];
            }
            else
            {
                fill.sprite = scribbleMeters[0];
            }
            fill.transform.localScale = scale;

            yield return _scribbleWait;
        }
    }

    public void SelectLangauge()
    {
        _selectedLanguage = true;
        _selectionWasMade = true;
    }
    
    public void SelectCredits()
    {
        _selectedCredits = true;
        _selectionWasMade = true;
    }

    public bool SelectionWasMade()
    {
        return _selectionWasMade;
    }

    public bool SelectedLanguage()
    {
        return _selectedLanguage;
    }

    public bool SelectedCredits()
    {
        return _selectedCredits;
    }
}
