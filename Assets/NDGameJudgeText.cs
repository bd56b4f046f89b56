/*
 * Floating judgement word. SetJudge places it at the note, picks a colour gradient by judgement
 * and sets the text, then a coroutine destroys the object after one second. Start plays the pop
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDGameJudgeText : MonoBehaviour
{
    public TextMeshProUGUI JudgeText;
    public VertexGradient  JudgePerfectColor;
    public VertexGradient JudgeGreatColor;
    public VertexGradient JudgeGoodColor;
    public VertexGradient JudgeMissColor;
    public VertexGradient JudgeBonusColor;

    private void Start()
    {
        GetComponent<Animation>().Play("minigame_text_perfect");
    }

    private void OnDestory()
    {
        JudgeText = null;
    }

    public void SetJudge(Component parent, string judge)
    {
        transform.SetParent(parent.transform.parent, false);
        transform.position = parent.transform.position;

        // GET shares the perfect gradient. Any word not listed keeps the gradient the text already
        // had, but the word itself is still shown.
        if (judge == "PERFECT" || judge == "GET")
        {
            JudgeText.colorGradient = JudgePerfectColor;
        }
        else if (judge == "GREAT")
        {
            JudgeText.colorGradient = JudgeGreatColor;
        }
        else if (judge == "GOOD")
        {
            JudgeText.colorGradient = JudgeGoodColor;
        }
        else if (judge == "MISS")
        {
            JudgeText.colorGradient = JudgeMissColor;
        }
        else if (judge == "BONUS")
        {
            JudgeText.colorGradient = JudgeBonusColor;
        }

        JudgeText.text = judge;
        // WaitForSeconds runs on scaled time, so while the pause overlay holds timeScale at 0 the
        // text stays on screen.
        StartCoroutine(destroyJudge());
    }

    private IEnumerator destroyJudge()
    {
        yield return new WaitForSeconds(1.0f);
        Destroy(gameObject);
    }
}
