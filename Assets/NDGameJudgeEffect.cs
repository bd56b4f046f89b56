/*
 * Judgement and guide effect spawned at a note. It picks sprites by a mode index from parallel
 * arrays and moves itself to the note's parent at the note's world position. It then fires an
 * Animator trigger. JudgeAnimation and GuideAnimation also schedule their own destruction one
 * second later, while PlayAnimation leaves the object's lifetime to the caller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NDGameJudgeEffect : MonoBehaviour
{
    public Sprite[] Basic;
    public Sprite[] Great;
    public Sprite[] Exp_Perfect;

    public Sprite[] Guide;
    public Sprite[] Guide_Long;

    public Image  PerfectImage;
    public Image  BasicImage;
    public Image  GreatImage;
    public Image  ExpImage;

    private Vector3 _scale   = Vector3.zero;
    private Vector3 _rotate  = Vector3.zero;
    private Color   _alpha   = Color.white;

    private void OnDestroy()
    {
        for (int i = 0; i < Basic.Length; ++i)
        {
            Basic[i] = null;
        }
        for (int i = 0; i < Great.Length; ++i)
        {
            Great[i] = null;
        }
        for (int i = 0; i < Exp_Perfect.Length; ++i)
        {
            Exp_Perfect[i] = null;
        }
        for (int i = 0; i < Guide.Length; ++i)
        {
            Guide[i] = null;
        }
        for (int i = 0; i < Guide_Long.Length; ++i)
        {
            Guide_Long[i] = null;
        }
        PerfectImage = null;
        BasicImage = null;
        GreatImage = null;
        ExpImage = null;
    }

    /// <summary>
    /// mode indexes Basic, Great and Exp_Perfect, so each array needs more than mode entries.
    /// </summary>
    public void JudgeAnimation(MonoBehaviour parent, string judge, int mode)
    {
        // For MISS no sprite is set and the object is not moved; it is only destroyed after one
        // second.
        if (judge != "MISS")
        {
            BasicImage.sprite = Basic[mode];
            GreatImage.sprite = Great[mode];
            ExpImage.sprite = Exp_Perfect[mode];

            // Passing false to SetParent keeps local values, and the world position is then set
            // directly, so the effect sits exactly on the note as the note's sibling.
            transform.SetParent(parent.transform.parent, false);
            transform.position = parent.transform.position;

            // PERFECT maps to "perfect" and BONUS to "fever". Every other judgement, such as GREAT
            // or GOOD, uses "exp_perfect".
            string triggerName = judge == "PERFECT" ? "perfect" : "exp_perfect";
            if (judge == "BONUS")
            {
                triggerName = "fever";
            }
            GetComponent<Animator>().SetTrigger(triggerName);
        }

        Destroy(gameObject, 1.0f);
    }

    public void GuideAnimation(MonoBehaviour parent, int mode, bool isLong)
    {
        BasicImage.sprite = Basic[mode];
        ExpImage.sprite = Exp_Perfect[mode];
        // Long notes put the Guide_Long sprite into GreatImage instead of Great.
        if (!isLong)
        {
            GreatImage.sprite = Great[mode];
        }
        else
        {
            GreatImage.sprite = Guide_Long[mode];
        }

        transform.SetParent(parent.transform.parent, false);
        transform.position   = parent.transform.position;
        GetComponent<Animator>().SetTrigger("exp_perfect");
        Destroy(gameObject, 1.0f);
    }

    public void PlayAnimation(MonoBehaviour parent, int mode, bool isLong)
    {
        // GreatImage takes a sprite from Guide, or from Guide_Long for long notes. The "rewind"
        // trigger replays the animation on an existing object.
        if (!isLong)
        {
            GreatImage.sprite = Guide[mode];
        }
        else
        {
            GreatImage.sprite = Guide_Long[mode];
        }
        GetComponent<Animator>().SetTrigger("rewind");
        transform.SetParent(parent.transform.parent, false);
        transform.position   = parent.transform.position;
    }

    /// <summary>
    /// Over about one second of smoothed frame time, the scale falls as 0.75 minus elapsed time
    /// while GreatImage's alpha rises as four times elapsed time. At 0.25 s this gives a scale of
    /// 0.5 and an alpha of 1. The object is destroyed when the loop ends.
    /// </summary>
    IEnumerator playAnimation()
    {
        float cur = 0.0f;

        while (cur < 1.0f)
        {
            float scale = (-cur) + 0.75f;
            _scale.x = _scale.y = _scale.z = scale;
            _alpha.a = 4.0f * cur;
            transform.localScale  = _scale;
            
            GreatImage.color      = _alpha;
            yield return null;
            cur += Time.smoothDeltaTime;
        }

        Destroy(gameObject);
    }
}
