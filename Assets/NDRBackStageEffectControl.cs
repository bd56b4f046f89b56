/*
 * Shows a backstage particle object whenever game data reports that a touch has begun, and hides
 * it again through a callback scheduled with dTimer.Start.
 */
using UnityEngine;

public class NDRBackStageEffectControl : MonoBehaviour
{
    public GameObject backStageParticleEffect;

    private void Start()
    {
        // Hidden until the first touch turns it on.
        backStageParticleEffect.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHED_BEGIN)
        {
            backStageParticleEffect.SetActive(true);
            StartCoroutine(dTimer.Start(1.0f, false, (repeatCount, runTimer) =>
            {
                backStageParticleEffect.SetActive(false);
            }));
        }
    }

    void OnDestroy()
    {
        GameObject.DestroyImmediate(backStageParticleEffect);
        backStageParticleEffect = null;
    }
}
