/*
 * Polls the character's life every 0.1 seconds while enabled and shows it as the fill of a gauge.
 * Start fixes the maximum at the life value after initMaxLife(1000), and each poll fills the gauge
 * with current life over that maximum. Once the tutorial is cleared, reaching zero opens the
 * continue screen for a non-challenge game if the user has at least 50 cash. Otherwise it ends the
 * game once through EnterResult(false), which also stops the polling loop.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

public class NDRLifeAniControl : MonoBehaviour
{
    public Image                _imgLifeGauge;
    public NDGameContinue       _continueView;

    float                       _progress;
    float                       _curLife, _maxLife;

    bool                        isGameEndCall;

    void Start()
    {
        NDRGameDataManager.Instance.R_GAME_DATA.initMaxLife(1000);
        _curLife        =   NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_LIFE;
        _maxLife        =   NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_LIFE;
        _progress       =   _curLife / _maxLife;
        isGameEndCall   =   false;
    }

    void onCheckLife()
    {
        _curLife        =   NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_LIFE;

        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR == false)
        {
            // Negative life is clamped to 0 only during the tutorial, and the end check below is
            // skipped there.
            if (_curLife <= 0)
                _curLife = 0;
        }
        _progress       =   _curLife / _maxLife;

        _imgLifeGauge.fillAmount        =   _progress;

        if (_progress <= 0 && NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
        {
            _progress                   =   0;

            if (NDGameManager.Instance.IsChallengeGame == false && NDAccountManager.Instance.MainUser.Cash >= 50)
            {
                // The return skips the end call and leaves isGameEndCall false, so this check
                // repeats on every poll while life stays at zero.
                NDRGameScript.Instance.EnterContinue();
                return;
            }

            if (isGameEndCall == false)
            {
                isGameEndCall                           =   true;
                NDRGameScript.Instance.EnterResult(false);
            }
        }
    }

    IEnumerator LifeChecking()
    {
        while (isGameEndCall == false)
        {
            yield return new WaitForSeconds(0.1f);
            onCheckLife();
        }
    }

    void OnEnable()
    {
        // Starting by name is what lets StopCoroutine with the same string stop it on disable or
        // destroy.
        StartCoroutine("LifeChecking");
    }
    
    void OnDisable()
    {
        StopCoroutine("LifeChecking");
    }

    void OnDestroy()
    {
        StopCoroutine("LifeChecking");

        isGameEndCall                           =   true;
        DestroyImmediate(_imgLifeGauge);
        _imgLifeGauge                           =   null;
    }
}
