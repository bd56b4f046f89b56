/*
 * Switches main stage objects on and off according to graphics quality and rehearsal mode. Start
 * applies the quality once and then reads the rehearsal flag. In rehearsal it hides the guest,
 * octa top, lighting and back screen objects and dims the stage light; otherwise it shows the
 * guest and sets a brighter light. FixedUpdate re-applies quality, which changes objects only when
 * R_GAME_QUALITY differs from the last applied value.
 */
using UnityEngine;
using static MSSound;

public class NDRMainStageOnOffFromQulity : MonoBehaviour
{

    public GameObject mainStageOctaTopObj;

    public GameObject mainStageObj;

    public GameObject mainStageEffect_People_Light;

    public GameObject mainStageEffect_Octa_Light;

    public GameObject mainStageBackScreenEffect;

    public GameObject mainStageGuestObj;

    public GameObject[] octaAlbumCover;

    public Light StageLight;

    private int prevQulity;

    private int curQulity;

    private bool rehearsalFlag;

    // Use this for initialization
    void Start()
    {
        // Starting at −1 makes the first call apply its settings unless the quality itself is −1.
        prevQulity = -1;
        curQulity = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY;
        // This first apply runs before rehearsalFlag is read, while the field still holds its
        // default false, so it sets the octa top, lights and back screen by quality. The rehearsal
        // branch below then hides them.
        applyQulityOptionOnMainStage();

        rehearsalFlag = NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL;


        if(rehearsalFlag)
        {
            mainStageGuestObj.SetActive(false);
            mainStageOctaTopObj.SetActive(false);
            mainStageEffect_People_Light.SetActive(false);
            mainStageEffect_Octa_Light.SetActive(false);
            mainStageBackScreenEffect.SetActive(false);
            // Rehearsal uses intensity 0.8 and a slightly different color, while the normal branch
            // uses 0.9.
            StageLight.intensity = 0.8f;
            StageLight.color = new Vector4(1f, 0.96f, 0.78f, 1f);
        }
        else
        {
            mainStageGuestObj.SetActive(true);
            StageLight.intensity = 0.9f;
            StageLight.color = new Vector4(1f, 0.96f, 0.84f, 1f);
        }

    }

    private void FixedUpdate()
    {
        applyQulityOptionOnMainStage();       
    }

    private void applyQulityOptionOnMainStage()
    {
        curQulity = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY;
        if(prevQulity != curQulity)
        {
            prevQulity = curQulity;
            // Quality 0 shows only the base stage and hides the album covers. Quality 1 adds the
            // octa top, octa light, back screen and covers, and any other value, such as 2, also
            // turns on the people light. The octa top and effect objects are changed only outside
            // rehearsal.
            if ((int)NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY == 0)
            {
                mainStageObj.SetActive(true);
                if (!rehearsalFlag)
                {
                    mainStageOctaTopObj.SetActive(false);
                    mainStageEffect_People_Light.SetActive(false);
                    mainStageEffect_Octa_Light.SetActive(false);
                    mainStageBackScreenEffect.SetActive(false);
                }
                for (int i = 0; i < octaAlbumCover.Length; i++)
                {
                    octaAlbumCover[i].SetActive(false);
                }
            }
            else if ((int)NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY == 1)
            {
                mainStageObj.SetActive(true);
                if (!rehearsalFlag)
                {
                    mainStageOctaTopObj.SetActive(true);
                    mainStageEffect_People_Light.SetActive(false);
                    mainStageEffect_Octa_Light.SetActive(true);
                    mainStageBackScreenEffect.SetActive(true);
                }
                for (int i = 0; i < octaAlbumCover.Length; i++)
                {
                    octaAlbumCover[i].SetActive(true);
                }
            }
            else
            {
                mainStageObj.SetActive(true);
                if (!rehearsalFlag)
                {
                    mainStageOctaTopObj.SetActive(true);
                    mainStageEffect_People_Light.SetActive(true);
                    mainStageEffect_Octa_Light.SetActive(true);
                    mainStageBackScreenEffect.SetActive(true);
                }
                for (int i = 0; i < octaAlbumCover.Length; i++)
                {
                    octaAlbumCover[i].SetActive(true);
                }
            }
        }

    }

    /// <summary>
    /// Destroys every referenced object and the stage light with deferred Destroy and clears each
    /// field.
    /// </summary>
    private void OnDestroy()
    {
        UnityEngine.Object.Destroy(StageLight);
        StageLight = null;
        UnityEngine.Object.Destroy(mainStageGuestObj);
        mainStageGuestObj = null;
        UnityEngine.Object.Destroy(mainStageOctaTopObj);
        mainStageOctaTopObj = null;
        UnityEngine.Object.Destroy(mainStageObj);
        mainStageObj = null;
        UnityEngine.Object.Destroy(mainStageEffect_People_Light);
        mainStageEffect_People_Light = null;
        UnityEngine.Object.Destroy(mainStageEffect_Octa_Light);
        mainStageEffect_Octa_Light = null;
        UnityEngine.Object.Destroy(mainStageBackScreenEffect);
        mainStageBackScreenEffect = null;

        for(int i = 0; i < octaAlbumCover.Length; i++)
        {
            UnityEngine.Object.Destroy(octaAlbumCover[i]);
            octaAlbumCover[i] = null;
        }

    }
}
