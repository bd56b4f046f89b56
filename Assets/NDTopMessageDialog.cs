/*
 * Shows a banner message that slides down from just above the screen top, stays, slides back up
 * and then removes itself and calls ChkDialog.
 */
using UnityEngine;
using TMPro;

public class NDTopMessageDialog : NDView {
    public TextMeshProUGUI _txtDesc;

    public override void OnCreate()
    {
        _aniEnable = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _txtDesc = null;
    }

    /// <summary>
    /// The start y is half the screen height plus half the banner height. Example: screen 1280 and
    /// banner 100 give start 690 and rest 590. After a delay of 3 passed to dTimer, the banner
    /// slides back, with "remove" and gameObject handed to MoveTo.
    /// </summary>
    public void SetValue(string desc)
    {
        _txtDesc.text = desc;

        RectTransform rect = gameObject.GetComponent<RectTransform>();
        gameObject.GetComponent<RectTransform>().localPosition = new Vector3(0, NDUIManager.Instance.ScreenSize.y / 2 + (rect.rect.height / 2), 0);

        gameObject.GetComponent<dAnimation>().MoveTo(0.5f,
            new Vector3(gameObject.GetComponent<RectTransform>().localPosition.x, NDUIManager.Instance.ScreenSize.y / 2 - (rect.rect.height / 2), 0), iTween.EaseType.easeOutExpo);

            dTimer.Timer(3, false, delegate (int repeatCount, dTimer runTimer)
            {
                gameObject.GetComponent<dAnimation>().MoveTo(0.5f,
                    new Vector3(0, NDUIManager.Instance.ScreenSize.y / 2 + (rect.rect.height / 2), 0), iTween.EaseType.easeInExpo, "remove",
                    gameObject);
            });
        
    }

    private void remove()
    {
        RemoveViewImmediate();
        
        NDAccountManager.Instance.ChkDialog();
    }

    /// <summary>
    /// The view must be attached to TopBar before SetValue, which reads its RectTransform and
    /// dAnimation.
    /// </summary>
    public static void Create(string desc)
    {
        NDTopMessageDialog view = NDUIManager.Instance.FindView<NDTopMessageDialog>("NDTopMessageDialog");
        view.AddView<NDTopMessageDialog>(NDUIManager.Instance.TopBar, ref view);
        view.SetValue(desc);
    }
}
