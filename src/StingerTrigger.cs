using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class StingerTrigger : MonoBehaviour
{
    public enum StingerType
    {
        BigReveal,
        Tiny,
        Melodic1,
        Melodic2,
        BigReveal2,
        Calm,
        Finish
    }

    public StingerType stingerType;

    private bool _playlistsLowered;

    public void PlayStinger()
    {
        switch(stingerType)
        {
            case StingerType.BigReveal:
                StartCoroutine(Play("Stinger_BigReveal"));
                break;
            case StingerType.Melodic1:
                StartCoroutine(Play("Stinger_Melodic_01"));
                break;
            case StingerType.Melodic2:
                StartCoroutine(Play("Stinger_Melodic_02"));
                break;
            case StingerType.Tiny:
                StartCoroutine(Play("Stinger_Tiny"));
                break;
            case StingerType.BigReveal2:
                StartCoroutine(Play("Stinger_BigReveal_2"));
                break;
            case StingerType.Calm:
                StartCoroutine(Play("Stinger_Calm"));
                break;
            case StingerType.Finish:
                StartCoroutine(Play("Stinger_Finish"));
                break;
        }
    }

    /// <summary>
    /// Playlists are ducked to half for the stinger's whole length and then restored. If PlaySound
    /// fails and returns null, they are restored at once.
    /// </summary>
    IEnumerator Play(string clip)
    {
        PrineVia.TBAudioManager.instance.LowerAllPlaylistsVolume(.5f);
        _playlistsLowered = true;

        var result = MasterAudio.PlaySound(clip);

        // Polled once per frame; the coroutine stops if this object is disabled, and OnDisable
        // then does the restore.
        while (result != null && result.ActingVariation.IsPlaying)
            yield return null;

        PrineVia.TBAudioManager.instance.RestoreAllPlaylistsVolume(.5f);
        _playlistsLowered = false;
    }

    void OnDisable()
    {
        if (_playlistsLowered)
        {
            PrineVia.TBAudioManager.instance.RestoreAllPlaylistsVolume(.5f);
            _playlistsLowered = false;
        }
    }
}
