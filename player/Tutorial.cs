// The start, first-run tutorial: the tutorial view the UI manager copies over the top canvas (a prefab, not in the scene),
// with the dark backdrop image its Awake reads, and the buttons and panels of the views it copies, bound as in the scene.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class Tutorial
{
    public static void Build(NDUIManager m)
    {
        Object.DestroyImmediate(m.TutorialView.gameObject);
        m.TutorialView = Resources.Load<NDTutorialView>("Prefab/NDTutorialView");
        m.TutorialView.gameObject.AddComponent<Image>();
        T View<T>() where T : Component => m.Contents.transform.Find(typeof(T).Name).GetComponent<T>();
        var bottom = View<NDMainBottomView>();
        string[] names = { "Home", "Avatar", "Cam", "Gacha", "Shop" };
        for (int i = 0; i < names.Length; i++)
        {
            int index = i;
            Button(bottom.transform, names[i], () => bottom.OnClickBtn(index));
        }
        var gacha = View<NDGachaView>();
        Button(gacha.transform, "Btn_One", () => gacha.OnClickBtn(3));
        Path(View<NDPurchasePopup>().transform, "BtnBack").AddComponent<Button>();
    }

    // an object at the path under the view (made where missing) holding a button bound to the call
    static void Button(Transform view, string path, UnityAction call) => Path(view, path).AddComponent<Button>().onClick.AddPersistentListener(call);

    static GameObject Path(Transform t, string path)
    {
        foreach (string name in path.Split('/'))
        {
            Transform c = t.Find(name);
            if (c == null) (c = new GameObject(name).transform).SetParent(t, false);
            t = c;
        }
        return t.gameObject;
    }
}
