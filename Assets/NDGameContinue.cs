/*
 * Pause overlay with continue and cancel choices. Pause stores the audio source and the exit
 * callback, pauses the audio, sets timeScale to 0 and activates the object. OnEnable then
 * snapshots the game cameras into a half-resolution RenderTexture used as the background, or, when
 * no cameras are set, hides every child without "pause" in its name. Cancel and Continue both
 * resume audio and time, hide the overlay and call the callback with false or true. OnDisable
 * releases the texture.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ND.Scenes.Master;
using ND.UI;
using TMPro;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using Newtonsoft.Json.Converters;

public class NDGameContinue : MonoBehaviour
{
    public Camera[]   Cameras;
    public RawImage   Background;

    [Space(10.0f)]

    public TextMeshProUGUI TxtCurrentGem;

    private Action<bool> _exit;

    private RenderTexture _tex = null;
    private AudioSource _source;

    private void OnEnable()
    {
        if (Cameras.Length > 0)
        {
            // The overlay's own children are hidden while the cameras render, so they do not
            // appear in the captured background, and are switched back on afterwards.
            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }

            // Half the screen in each dimension with a 16-bit depth buffer; a 1920x1080 screen
            // gives 960x540.
            _tex = new RenderTexture(Screen.width / 2, Screen.height / 2, 16);
            _tex.Create();
            bool isFirst = true;
            foreach (Camera child in Cameras)
            {
                CameraClearFlags tmpFlag = child.clearFlags;
                // Only the first camera clears to solid black. Later cameras keep their own clear
                // flags and draw over the same texture in array order, and each camera's flags are
                // restored after its render.
                if (isFirst)
                {
                    child.clearFlags = CameraClearFlags.SolidColor;
                    child.backgroundColor = Color.black;
                    isFirst = false;
                }
                // The target is set only for this one manual Render and then reset to null, so the
                // camera goes back to drawing to the screen.
                child.targetTexture = _tex;
                child.Render();
                child.targetTexture = null;
                child.clearFlags = tmpFlag;
            }
            Background.texture = _tex;

            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }

            // Moving the overlay to the last sibling makes it draw above its sibling UI.
            transform.SetAsLastSibling();
        }
        else
        {
            //not exist camera!
            for (int i = 0; i < transform.childCount; ++i)
            {
                if (!transform.GetChild(i).name.Contains("pause"))
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        // Shows the main user's Cash converted to long.
        TxtCurrentGem.text = dUtils.getComma((long)NDAccountManager.Instance.MainUser.Cash);
    }

    private void OnDisable()
    {
        if (_tex != null)
        {
            _tex.Release();
            _tex = null;
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < Cameras.Length; ++i)
        {
            Cameras[i] = null;
        }
        Background = null;
        _exit = null;
        _tex = null;
        _source = null;
    }

    public void Pause(AudioSource source, Action<bool> exit)
    {
        _source = source;
        _exit   = exit;
        if (_source != null)
        {
            _source.Pause();
        }
        // Setting timeScale to 0 freezes scaled time. Activating the object afterwards runs
        // OnEnable, which captures the frozen frame.
        Time.timeScale    = 0.0f;

        gameObject.SetActive(true);
    }

    public void Cancel()
    {
        if (_source != null)
        {
            _source.UnPause();
        }
        Time.timeScale    = 1.0f;
        // Deactivating runs OnDisable, which releases the texture before the callback fires. _exit
        // must already have been set by Pause.
        gameObject.SetActive(!true);
        _exit(false);
    }

    public void Continue()
    {
       
        if (_source != null)
        {
            _source.UnPause();
        }
        Time.timeScale    = 1.0f;
        gameObject.SetActive(!true);
        // Same steps as Cancel, except that the callback receives true.
        _exit(true);
    }

}
