/*
 * Cycles the Image's sprite through AniSprite, showing the next frame each time more than Speed
 * seconds have built up, and wraps back to the first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class dSpriteAnimator : MonoBehaviour
{
    public Sprite[] AniSprite;
    public float Speed;

    private Image image;
    private int step;
    private float anim;

    void Start()
    {
        image = GetComponent<Image>();
    }

    void Update()
    {
        anim += Time.deltaTime;
        if(anim > Speed)
        {
            // Resetting to zero rather than subtracting Speed drops any leftover time.
            anim = 0.0f;
            image.sprite = AniSprite[step];
            step++;
            if(step > AniSprite.Length -1)
            {
                step = 0;
            }
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < AniSprite.Length; i++)
        {
            Sprite s = AniSprite[i];
            s = null;
        }

        AniSprite = null;
    }
}
