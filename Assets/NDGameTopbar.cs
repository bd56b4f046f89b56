/*
 * Each frame, reads an NDGameBehaviour to scale the time and life bars along x and to show the
 * score, along with the coin and gift counts gathered by TakeItem.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDGameTopbar : MonoBehaviour
{
    public NDGameBehaviour Behaviour;

    [Space(20)]
    public Transform ProgressLife = null;
    public Transform ProgressTime = null;

    public TextMeshProUGUI TxtCoin = null;
    public TextMeshProUGUI TxtGift = null;
    public TextMeshProUGUI TxtScore = null;
    public TextMeshProUGUI TxtPerfect = null;

    private int _coin = 0;
    private int _gift = 0;

    private Vector3 _progressLife = Vector3.one;
    private Vector3 _progressTime = Vector3.one;

    /// <summary>
    /// The Unity editor also calls this when the component is reset.
    /// </summary>
    public void Reset()
    {
        _coin = 0;
        _gift = 0;
    }

    public void TakeItem(string name)
    {
        if (name == "coin")
        {
            _coin++;
        }
        else if (name == "gift")
        {
            _gift++;
        }
    }

    private void OnDestroy()
    {
        Behaviour = null;

        ProgressLife = null;
        ProgressTime = null;

        TxtCoin = null;
        TxtGift = null;
        TxtScore = null;
        TxtPerfect = null;
    }

    void Update()
    {
        if (Behaviour.GameRemainTime > -1)
        {
            // This reduces to RemainTime / GameRemainTime, so with 60 and 15 the bar is 0.25 wide.
            // A value of -1 or lower skips the update and keeps the last scale.
            _progressTime.x = 1 - (Behaviour.GameRemainTime - Behaviour.RemainTime) / Behaviour.GameRemainTime;
        }                

        ProgressTime.localScale = _progressTime;

        // 라이프 게이지
        if (Behaviour.LifeMax > -1)
        {
            _progressLife.x = Behaviour.Life / Behaviour.LifeMax;
        }
        ProgressLife.localScale = _progressLife;

        // The score is rounded up before formatting, so 1234.2 is passed as 1235.
        TxtScore.text = dUtils.getComma((ulong)Mathf.Ceil(Behaviour.Score));
        TxtCoin.text = _coin.ToString();
        TxtGift.text = _gift.ToString();
    }
}
