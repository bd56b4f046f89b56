/*
 * Shows a combo counter by polling Behaviour.Combo every frame. Both visuals start hidden at scale
 * zero, and whenever the combo changes to a nonzero value the number text is updated and both
 * animations restart.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDGameBonusCounter : MonoBehaviour
{
    public Animation         Bonus;
    public TextMeshProUGUI   Counter;
    public NDGameBehaviour   Behaviour;

    private Animation _counterAnim;

    private int _bonus;

    private void Start()
    {
        _counterAnim       = Counter.GetComponent<Animation>();
        Counter.transform.localScale   = Vector3.zero;
        Bonus.transform.localScale = Vector3.zero;
        // Seeded with the current combo so the first Update does not pop the counter for a value
        // that already existed.
        _bonus = Behaviour.Combo;
    }

    private void OnDestroy()
    {
        Bonus    = null;
        Counter  = null;
        Behaviour = null;
        _counterAnim = null;
    }

    private void Update()
    {
        if (_bonus != Behaviour.Combo)
        {
            _bonus = Behaviour.Combo;
            // When the combo falls back to 0, only _bonus is updated and the last shown number and
            // animation are left as they are.
            if (_bonus != 0)
            {
                Counter.text = _bonus.ToString();
                
                // Rewind restarts a clip that is already playing from its first frame, so rapid
                // combo changes replay the pop instead of being ignored.
                if (_counterAnim.isPlaying)
                {
                    _counterAnim.Rewind();
                }
                else
                {
                    _counterAnim.Play("minigame_song_bonus_num", PlayMode.StopAll);
                }

                if (Bonus.isPlaying)
                {
                    Bonus.Rewind();
                }
                else
                {
                    Bonus.Play("minigame_song_bonus_txt", PlayMode.StopAll);
                }
            }
        }
    }
}
