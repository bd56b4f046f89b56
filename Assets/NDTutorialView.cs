/*
 * Runs a scripted tutorial as a full-screen overlay: each stage is a coroutine that shows dialogue
 * lines in TextPanel, copies a real UI control onto the dimmed overlay so that only the copy can
 * be tapped, and pauses until the player acts. Start and OnEnable read MainUser.TutorialStep and
 * launch the matching stage. Each stage writes the next step number back, and tutorialNextStep
 * also reports chapter changes to Tapjoy and the server. The shared _trigger and _enabled flags
 * control progress: EventListener sets them and wait consumes them. The last stage destroys the
 * whole object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Newtonsoft.Json.Linq;
using TMPro;

/// <summary>
/// Must sit on a GameObject that also carries an Image, which Awake takes as the overlay. Every
/// copied control is made a child of that Image, so uGUI draws the copy above the dimmed overlay
/// and the real control shows only through it.
/// </summary>
public class NDTutorialView : MonoBehaviour
{
    /// <summary>
    /// Prefab that waitToSion(true) instantiates and waitToSion(false) destroys. Only one live copy
    /// is tracked, in _sion.
    /// </summary>
    public GameObject SionDoll;
    /// <summary>
    /// Prefab attached by makeParticle as a child of a highlighted copy. Because it is parented to
    /// the copy, it is destroyed together with it when the copy's click handler calls Destroy.
    /// </summary>
    public GameObject Particle;
    /// <summary>
    /// Dialogue box. textDescript shows it, and stages hide it before each tap prompt. step11 moves
    /// it up to y 490 while the skill panel copy is on screen and puts it back at y 20 after the
    /// equip tap.
    /// </summary>
    public RectTransform TextPanel;
    public TextMeshProUGUI Desc;

    /// <summary>
    /// Set by EventListener for every recognised signal. wait loops until it is true and clears it
    /// on exit. textDescript clears it before showing a line, so a signal that arrived earlier
    /// cannot skip the new line.
    /// </summary>
    private bool _trigger;
    /// <summary>
    /// Second gate for wait. wait() presets it to true, so any signal releases the loop. wait(true)
    /// presets it to false, so only EventListener("action"), which sets both flags, can release it.
    /// </summary>
    private bool _enabled;
    /// <summary>
    /// Overlay Image on this same object. bgEnable only recolours it. step31 is the one place that
    /// switches the component itself off and on again.
    /// </summary>
    private Image _bg;
    /// <summary>
    /// Live guide-doll instance between waitToSion(true) and waitToSion(false), and null after the
    /// false call.
    /// </summary>
    private GameObject _sion;
    /// <summary>
    /// Coroutine handle of stage 70. Start checks it so that a second copy of that stage is not
    /// launched.
    /// </summary>
    private Coroutine _step70;

    /// <summary>
    /// Runs before OnEnable and Start, so _bg is set before any stage coroutine touches it.
    /// </summary>
    void Awake()
    {
        _bg = this.GetComponent<Image>();
    }

    // Use this for initialization
    void Start()
    {
        // The stored step decides which stage runs. A value not listed below, for example -10
        // after the tutorial ends, starts nothing.
        int step = NDAccountManager.Instance.MainUser.TutorialStep;

        // Start runs once, after the first OnEnable. It resumes stages 10, 11, 20, 22, 30, 40, 42,
        // 50, 60, 62 and 70. The odd sub-steps are left to OnEnable.
        switch (step)
        {
            case 10:
                StartCoroutine(step10());
                break;
            case 11:
                StartCoroutine(step11());
                break;
            case 20:
                StartCoroutine(step20());
                break;
            case 22:
                StartCoroutine(step22());
                break;
            case 30:
                StartCoroutine(step30());
                break;
            case 40:
                StartCoroutine(step40());
                break;
            case 42:
                StartCoroutine(step42());
                break;
            case 50:
                StartCoroutine(step50());
                break;
            case 60:
                StartCoroutine(step60());
                break;
            case 62:
                StartCoroutine(step62());
                break;
            case 70:
                // On the first activation OnEnable has already run and stored a handle for step
                // 70. This check stops Start from running a second copy of stage 70 in parallel
                // with it.
                if (_step70 == null)
                    _step70 = StartCoroutine(step70());
                break;
        }
    }

    void OnEnable()
    {
        // OnEnable runs on every activation, the first one included. A stage that ends by writing
        // one of the odd sub-step values below therefore continues only when this component is
        // next enabled.
        int step = NDAccountManager.Instance.MainUser.TutorialStep;

        switch (step)
        {
            case 21:
                StartCoroutine(step21());
                break;
            case 23:
                StartCoroutine(step23());
                break;
            case 31:
                StartCoroutine(step31());
                break;
            case 41:
                StartCoroutine(step41());
                break;
            case 43:
                StartCoroutine(step43());
                break;
            case 51:
                StartCoroutine(step51());
                break;
            case 61:
                StartCoroutine(step61());
                break;
            case 63:
                StartCoroutine(step63());
                break;
            // Unlike Start, this path restarts stage 70 on every enable without checking for a
            // running copy, and overwrites the stored handle.
            case 70:
                _step70 = StartCoroutine(step70());
                break;
        }
    }

    /// <summary>
    /// Opening stage. It shows the guide doll and sends the player through the Gacha tab to the
    /// single-draw button. That button writes step 11 at the moment it is tapped, and the final
    /// wait(true) ends on the same tap. No further stage is started from here, so step11 begins
    /// only when Start next runs with step 11 stored.
    /// </summary>
    IEnumerator step10()
    {
        // EventSystem.current can be null for the first frames after loading. Every stage that
        // toggles touch.enabled polls here until it exists, because touch.enabled switches all UI
        // input on or off.
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;
        
        // Spawns the doll and blocks until one plain signal, then moves the camera in (see
        // waitToSion).
        yield return StartCoroutine(waitToSion(true));
        yield return StartCoroutine(textDescript("それにしても...何その無様な格好？おまけに...素足なの？！"));
        yield return StartCoroutine(textDescript("厭きれた...これでは恥ずかしくて一緒に歩けないじゃん！仕方ない...今回だけ女神様の恵みを与えてやる！"));
        yield return StartCoroutine(textDescript("メニューの「ガチャ」をタップするんだ！"));
        TextPanel.gameObject.SetActive(false);

        bgEnable(true);
        // Path contains NDMainBottomView, so makeButton leaves the real Gacha button active
        // underneath the highlighted copy.
        Button btnGacha = makeButton("2_UI/UI Canvas/NDMainBottomView/Gacha");
        // Runtime listeners run in the order they were added. makeButton's listener reactivates
        // the original first, then this one signals "action" and removes the copy.
        btnGacha.onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnGacha.gameObject);
        });

        // wait(true) ends only on the "action" sent by the tap. The plain wait() after it ends on
        // the next signal of any kind.
        yield return StartCoroutine(wait(true));
        yield return StartCoroutine(wait());

        // Releases the camera and destroys the doll before the gacha dialogue starts.
        yield return StartCoroutine(waitToSion(false));

        bgEnable(false);
        TextPanel.gameObject.SetActive(true);

        yield return StartCoroutine(textDescript("今回だけ特別にGEMを支給してやるからね！"));
        NDAccountManager.Instance.MainUser.TutorialValue();
        yield return StartCoroutine(textDescript("左の「1回ガチャる」をタップしてみて。"));
        yield return StartCoroutine(textDescript("運がよければレア度の高い衣装が出るかもよ？"));

        Button btnOne = makeButton("2_UI/UI Canvas/UI Content/NDGachaView/Btn_One");
        btnOne.onClick.AddListener(() =>
        {
            // Step 11 is stored at the moment of the tap, before the last wait returns. A later
            // Start that finds this value resumes at step11 rather than replaying this stage.
            NDAccountManager.Instance.MainUser.TutorialStep = 11;
            EventListener("action");
            Destroy(btnOne.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);

        touch.enabled = true;
        yield return StartCoroutine(wait(true));
    }

    /// <summary>
    /// Shows the first draw result, then teaches the avatar setting screen: stat panels, item
    /// selection, the skill arrow and equipping. Input is switched off while views open. Each
    /// highlight is either a makeButton copy or a hand-built copy whose click is forwarded to the
    /// original. The stage ends by advancing to chapter 2 and starting step20 in this same object.
    /// </summary>
    IEnumerator step11()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        // All UI input stays off for the fixed 2-second pause and the following wait, so no tap
        // during the transition can reach a control.
        touch.enabled = false;

        bgEnable(false);
        TextPanel.gameObject.SetActive(false);

        yield return new WaitForSeconds(2f);

        yield return StartCoroutine(wait());

        touch.enabled = true;

        yield return StartCoroutine(textDescript("おお〜そこそこレア度の高い衣装が出たね！"));
        yield return StartCoroutine(textDescript("衣装にはそれぞれ固有のステータスが存在する。詳しい事はスタイルメニューで説明してあげるから。"));

        TextPanel.gameObject.SetActive(false);
        bgEnable(true);

        Button btnAvatar = makeButton("2_UI/UI Canvas/NDMainBottomView/Avatar");
        btnAvatar.onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnAvatar.gameObject);
        });

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        // Blocks input while the avatar view opens. The plain wait that follows is released by any
        // signal, not by a tap.
        touch.enabled = false;

        yield return StartCoroutine(wait());

        touch.enabled = true;

        yield return StartCoroutine(textDescript("さて、そのみすぼらしい格好から卒業する時間だ。"));
        yield return StartCoroutine(textDescript("スタイルメニューから、先ほど手に入れた衣装を確認できるぞ。"));

        TextPanel.gameObject.SetActive(false);
        Button btnStyle = makeButton("2_UI/UI Canvas/UI Content/NDAvatarView/Btn/Setting");
        btnStyle.onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnStyle.gameObject);
        });

        yield return StartCoroutine(wait(true));

        // One second with input off before the setting-view button is copied.
        touch.enabled = false;

        yield return new WaitForSeconds(1f);

        touch.enabled = true;

        Button btnStat = makeButton("2_UI/UI Canvas/UI Content/NDAvatarSettingView/BtnInit");
        btnStat.onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnStat.gameObject);
        });

        yield return StartCoroutine(wait(true));

        yield return StartCoroutine(textDescript("ここではお前のステータス情報やスキル能力が見れるぞ。"));
        // GameObject.Find only returns active objects. The real panel is therefore captured before
        // makeObject deactivates it (its path has neither NDMainBottomView nor "item at"), and
        // this reference is used to restore it afterwards.
        GameObject oriStat = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Unit Stat 1");
        GameObject pnlStat = makeObject("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Unit Stat 1");

        yield return StartCoroutine(textDescript("左の総ステからは、大きく分けて四つのステータス情報を見る事ができる。"));
        yield return StartCoroutine(textDescript("各マーク毎に、音楽はPER/ハートはLIFE/雷はDUR/クローバーは幸運の意味を持つ。"));
        yield return StartCoroutine(textDescript("総ステの下にあるスタイルスキルは、簡単に言えば各能力をブーストアップする役割だね。"));

        // Restores the real panel and drops the copy. The same capture, copy and restore sequence
        // repeats for Unit Stat 2 and for the Basic block below.
        oriStat.SetActive(true);
        Destroy(pnlStat);

        oriStat = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Unit Stat 2");
        pnlStat = makeObject("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Unit Stat 2");

        yield return StartCoroutine(textDescript("右側のダンススキルは、コンサートの際に発動するものだ。"));
        yield return StartCoroutine(textDescript("PER、LIFE、そしてDURと関わりのあるスキル達だね。"));
        yield return StartCoroutine(textDescript("まあ、一度コンサートで使ってみたらすぐ理解できるはずだ！"));

        oriStat.SetActive(true);
        Destroy(pnlStat);

        TextPanel.gameObject.SetActive(false);

        // The first item cell is copied by hand rather than with makeButton. The original cell
        // stays active, and the copy's click is forwarded to the cell's own
        // dTableViewCell.OnClick, so selection happens inside the real table.
        GameObject oriItem = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item List/TableView/Content/Content item at (0)");
        GameObject newItem = Instantiate(oriItem);
        newItem.transform.SetParent(_bg.transform, false);
        newItem.transform.position = oriItem.transform.position;
        newItem.GetComponent<Button>().onClick.RemoveAllListeners();
        newItem.GetComponent<Button>().onClick.AddListener(() => {
            oriItem.GetComponent<dTableViewCell>().OnClick();
            EventListener("action");
            Destroy(newItem);
        });
        makeParticle(newItem.transform);

        yield return StartCoroutine(wait(true));
        // Input stays off until the next signal, which the selection is followed by before the
        // stat dialogue begins.
        touch.enabled = false;

        yield return StartCoroutine(wait());

        touch.enabled = true;

        oriStat = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Unit Stat 1/Basic");
        pnlStat = makeObject("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Unit Stat 1/Basic");
        // Half-transparent white tint on the copied Basic stat block.
        pnlStat.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);

        yield return StartCoroutine(textDescript("衣装を選択すると、ステータスが上昇する様子が見えるはず。"));
        yield return StartCoroutine(textDescript("各アイテム毎に固有ステータスやスキルが異なる、覚えておくんだぞ！"));

        oriStat.SetActive(true);
        Destroy(pnlStat);

        // Copies the passive-skill entry of the first skill row so it shows above the dim while
        // the dialogue explains it.
        GameObject pnlSkill = makeObject("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item Select/TableView_Skill/Content/Content item at (0)/PSkill");
        // Moves the dialogue box to y 490 while the skill copy is on screen. The equip step resets
        // it to y 20.
        TextPanel.anchoredPosition = new Vector2(0, 490);

        yield return StartCoroutine(textDescript("ちなみに、下に表示される「スタイルスキル」は、他のアイテムと一緒に着用する事で上昇するステータスを意味する。"));
        yield return StartCoroutine(textDescript("しかし、該当するアイテムが無いと...？その分ステータスが減るから要注意だぞ。"));
        yield return StartCoroutine(textDescript("該当するアイテムがあれば、必ず着用する事！"));
        yield return StartCoroutine(textDescript("次はスタイルスキルの隣にある矢印ボタンをタップしてみろ。"));

        Destroy(pnlSkill);
        TextPanel.gameObject.SetActive(false);

        GameObject oriArrow = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item Select/BtnRight");
        GameObject newArrow = Instantiate(oriArrow);
        newArrow.transform.SetParent(_bg.transform, false);
        newArrow.transform.position = oriArrow.transform.position;
        // The copied arrow carries the original's serialized onClick handler. Switching off
        // persistent listener 0 keeps that handler from firing on the copy. The runtime listener
        // instead reactivates the real arrow and invokes its onClick, so the action runs on the
        // original. Only listener 0 is switched off.
        newArrow.GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
        newArrow.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriArrow.SetActive(true);
            oriArrow.GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newArrow);
        });
        makeParticle(newArrow.transform);
        // The real arrow is hidden only after it has been cloned. Instantiating an inactive object
        // gives an inactive copy, so this order keeps the copy visible.
        oriArrow.SetActive(false);

        yield return StartCoroutine(wait(true));
        // Half a second after the tap before the second skill row ("Content item at (1)") is
        // copied.
        yield return new WaitForSeconds(0.5f);

        pnlSkill = makeObject("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item Select/TableView_Skill/Content/Content item at (1)/ASkill");

        yield return StartCoroutine(textDescript("ダンススキルは、コンサートの際に発動するスキルをサポートする役割を持つ。"));
        yield return StartCoroutine(textDescript("衣装によってはスタイルやダンススキルが無い物もあるから、要チェックだぞ〜"));
        yield return StartCoroutine(textDescript("さあ、「着用」をタップして衣装を着てみて。"));

        Destroy(pnlSkill);
        TextPanel.gameObject.SetActive(false);

        GameObject oriEquip = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item Select/Btn_Equip");
        GameObject newEquip = Instantiate(oriEquip);
        newEquip.transform.SetParent(_bg.transform, false);
        newEquip.transform.position = oriEquip.transform.position;
        // Same forwarding as the arrow: the copy's serialized handler is switched off and the real
        // equip button is reactivated and invoked instead.
        newEquip.GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
        newEquip.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriEquip.SetActive(true);
            oriEquip.GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newEquip);
        });
        makeParticle(newEquip.transform);
        oriEquip.SetActive(false);

        yield return StartCoroutine(wait(true));

        // Dialogue box back at y 20, and the overlay is cleared so the equipped result is visible
        // undimmed.
        TextPanel.anchoredPosition = new Vector2(0, 20);
        bgEnable(false);
        yield return StartCoroutine(wait());

        yield return StartCoroutine(textDescript("どう？！女神様からの特別な贈り物だ〜"));
        yield return StartCoroutine(textDescript("大事に使うんだぞ！"));
        yield return StartCoroutine(textDescript("さて、次はそのだめだめな歌を何とかしに行こうか？"));

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);

        // Back out of the setting view, then return home via the bottom bar.
        Button btnBack = makeButton("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item List/Back");
        btnBack.onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnBack.gameObject);
        });

        yield return StartCoroutine(wait(true));

        TextPanel.gameObject.SetActive(false);
        yield return StartCoroutine(wait());

        Button btnHome = makeButton("2_UI/UI Canvas/NDMainBottomView/Home");
        btnHome.onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnHome.gameObject);
        });

        yield return StartCoroutine(wait(true));

        // Writes step 20 and reports chapter 2. step20 then starts directly in this object instead
        // of waiting for a new Start.
        tutorialNextStep(2);

        StartCoroutine(step20());
    }

    /// <summary>
    /// Highlights the story button once the next signal arrives, then writes 21. The rest of the
    /// first story run happens in step21. This stage is entered either from Start at step 20 or
    /// directly from step11.
    /// </summary>
    IEnumerator step20()
    {
        TextPanel.gameObject.SetActive(false);
        yield return StartCoroutine(wait());

        Button btnOri = makeButton("2_UI/UI Canvas/UI Content/NDMainView/btnStory");
        btnOri.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnOri.gameObject);
        }
        );

        yield return StartCoroutine(wait(true));

        // Only the step number is written here. Step 21 is resumed by OnEnable.
        NDAccountManager.Instance.MainUser.TutorialStep = 21;
    }

    /// <summary>
    /// Continues the first story run. It explains the fan goal, then highlights in turn the next
    /// button, a friend row, a free song and the deck start button. Each highlight is followed by a
    /// plain wait for the next view. Writing 22 hands over to Start.
    /// </summary>
    IEnumerator step21()
    {
        TextPanel.gameObject.SetActive(false);
        yield return StartCoroutine(wait());

        yield return StartCoroutine(textDescript("歌で一番大事なものと言えば、やはり発声だね！"));
        yield return StartCoroutine(textDescript("何？歌を歌った経験がない...だと？"));
        yield return StartCoroutine(textDescript("大丈夫。そんなお前のために、こうやって練習する場所を見つけたんだから！"));

        TextPanel.gameObject.SetActive(false);

        // Captured before makeObject deactivates it, for the same reason as the stat panels: Find
        // cannot see inactive objects.
        GameObject oriFan = GameObject.Find("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySelectView/view/viewFan");
        GameObject pnlFan = makeObject("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySelectView/view/viewFan");

        yield return StartCoroutine(textDescript("目標のFAN数を達成する事で、最後のコンサートから次のステージに移行する事ができるぞ！"));
        yield return StartCoroutine(textDescript("よく分からない？まあ、いずれ分かる時が来るさ。"));

        TextPanel.gameObject.SetActive(false);

        oriFan.SetActive(true);
        Destroy(pnlFan);

        // Copied by hand so its runtime listeners can be replaced. Clicking the copy reactivates
        // the real next button and then invokes it.
        GameObject oriNext = GameObject.Find("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySelectView/view/viewBottom/btnNext");
        GameObject newNext = Instantiate(oriNext);
        newNext.transform.SetParent(_bg.transform, false);
        newNext.transform.position = oriNext.transform.position;
        newNext.GetComponent<Button>().onClick.RemoveAllListeners();
        newNext.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriNext.SetActive(true);
            oriNext.GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newNext.gameObject);
        });
        makeParticle(newNext.transform);
        // Deactivated only after cloning, so the copy starts active. Inside the click it is
        // reactivated before its own onClick is invoked.
        oriNext.SetActive(false);

        yield return StartCoroutine(wait(true));

        yield return StartCoroutine(wait());

        yield return StartCoroutine(textDescript("お前の力になってくれそうなフレンドを選択してみるんだ。"));
        yield return StartCoroutine(textDescript("フレンドと一緒にプレイすると、フレンドポイント（FP）が手に入るぞ！"));

        // Second row of the friend table ("content item at (1)"), copied by hand and left active
        // underneath.
        GameObject oriFriend = GameObject.Find("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryFriendView/view/tblView/content/content item at (1)");
        GameObject newFriend = Instantiate(oriFriend);
        newFriend.transform.SetParent(_bg.transform, false);
        newFriend.transform.position = oriFriend.transform.position;
        // Fixed 650 by 150 size for the copied row on the overlay.
        newFriend.GetComponent<RectTransform>().sizeDelta = new Vector2(650, 150);
        newFriend.GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
        newFriend.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriFriend.GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newFriend);
        });
        // The highlight goes on the row's btnOk child, looked up by name among its direct
        // children.
        makeParticle(newFriend.transform.FindChild("btnOk").transform);

        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        yield return StartCoroutine(wait());

        yield return StartCoroutine(textDescript("次は曲の選択！無料プレイ可能な曲と、GEMを消費してプレイする曲がある。"));
        yield return StartCoroutine(textDescript("GEMを消費してプレイ可能な曲も、ショップでアルバムを購入する事で半永久的にプレイできるぞ。"));
        yield return StartCoroutine(textDescript("まずは、無料プレイ可能な曲の中から一番簡単そうな曲を選んでみよう。"));

        // Song row: only its btnOk child gets the listener swap. The row itself is not a button
        // here.
        GameObject oriSong = GameObject.Find("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySongView/view/tblView/content/content item at (1)");
        GameObject newSong = Instantiate(oriSong);
        newSong.transform.SetParent(_bg.transform, false);
        newSong.transform.position = oriSong.transform.position;
        // The copy's btnOk has its first serialized handler switched off and instead forwards to
        // the original row's btnOk.
        newSong.transform.FindChild("btnOk").GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
        newSong.transform.FindChild("btnOk").GetComponent<Button>().onClick.AddListener(() =>
        {
            oriSong.transform.FindChild("btnOk").GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newSong);
        });
        makeParticle(newSong.transform.FindChild("btnOk").transform);

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        yield return StartCoroutine(wait());

        yield return StartCoroutine(textDescript("曲に合わせてスタイルを変更する事もできるぞ。"));
        yield return StartCoroutine(textDescript("曲の雰囲気に合わせ、より役に立ちそうな衣装を選ぶ。何だかとても大事な話に聞こえない？"));
        yield return StartCoroutine(textDescript("とは言っても、今は衣装が一着しかないし...基本スタイルで進行するか〜"));
        yield return StartCoroutine(textDescript("衣装の総合ステータスについてさらに詳しく知りたいのなら、ガイドページを参考するように！"));

        // Deck start button. makeButton hides the real one and reactivates it when the copy is
        // tapped.
        Button btnStart = makeButton("2_UI/UI Canvas/UI Content/NDStoryDeckView/view/viewBottom/btnNext");
        btnStart.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnStart.gameObject);
        });

        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        // Written after the deck start tap. Stage 22 is launched by Start.
        NDAccountManager.Instance.MainUser.TutorialStep = 22;
    }

    /// <summary>
    /// Result stage: explains friend requests and highlights the request button. Input is briefly
    /// off while the button copy is built, then turned back on before waiting.
    /// </summary>
    IEnumerator step22()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("一緒にプレイしてくれたフレンドに、フレンド申込をする事ができるぞ！"));
        yield return StartCoroutine(textDescript("フレンドになるとFPをより多く貰えるから、やっといて損する事はない！"));

        TextPanel.gameObject.SetActive(false);
        touch.enabled = false;

        Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultFriendView/viewBottom/btnOk");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);
        touch.enabled = true;

        yield return StartCoroutine(wait(true));

        bgEnable(false);
        _enabled = true;

        // Hands over to step23, which OnEnable launches.
        NDAccountManager.Instance.MainUser.TutorialStep = 23;
    }

    /// <summary>
    /// Steps through the item-result and score-result screens, each with a highlighted next button,
    /// then advances to chapter 3 and runs step30 directly.
    /// </summary>
    IEnumerator step23()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        bgEnable(false);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("今回のステージで獲得した衣装だ！"));
        yield return StartCoroutine(textDescript("まあ、最初だし。必要なアイテムはただであげるね。"));
        yield return StartCoroutine(textDescript("衣装の所持枠が一杯になると、ストーリーを進められなくなるから常に整理しておくんだぞ〜"));

        Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultItemView/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);
        touch.enabled = true;

        yield return StartCoroutine(wait(true));

        yield return StartCoroutine(textDescript("今回のステージで獲得したFANの数だ。じっくり集めてステージクリアを目指すように！"));

        // The same local is reused for the second copy. Each lambda captures the variable rather
        // than its value, so each copy is destroyed by its own handler before the variable is
        // reassigned.
        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultScoreView/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);
        touch.enabled = true;

        yield return StartCoroutine(wait(true));

        // Writes 30 and reports chapter 3.
        tutorialNextStep(3);

        StartCoroutine(step30());
    }

    /// <summary>
    /// Chapter 3. It equips a reward costume, then walks through enchanting it with one base item
    /// and three material copies. Cells are found by item id through GetCellByItemId, not by a
    /// fixed row path. The same copy-and-forward pattern repeats for each cell.
    /// </summary>
    IEnumerator step30()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        yield return StartCoroutine(waitToSion(true));

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("さて、今度は獲得した衣装を着てみるとするか？"));

        Button newBtn = makeButton("2_UI/UI Canvas/NDMainBottomView/Avatar");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        // Input off while the avatar view opens. Input returns on the next signal before the
        // camera is released.
        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        yield return StartCoroutine(waitToSion(false));

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarView/Btn/Setting");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        // Extra 0.7 s after the signal before the setting table is searched.
        yield return new WaitForSeconds(0.7f);

        GameObject oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarSettingView");
        // Finds the setting-table cell holding costume B_5_1. GetCellByItemId returns null when no
        // cell matches.
        GameObject oriCell = GetCellByItemId("B_5_1", oriView.GetComponent<NDAvatarSettingView>()._tblView, NDItemCell.CellType.SETTING);
        newBtn = Instantiate(oriCell).GetComponent<Button>();
        newBtn.transform.SetParent(_bg.transform, false);
        newBtn.transform.position = oriCell.transform.position;
        // Stops any iTween running on the copy and forces its scale back to 1, so a copy taken
        // mid-animation does not stay at a partial scale.
        iTween.Stop(newBtn.gameObject);
        newBtn.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Forwards the tap to the original cell's dTableViewCell.OnClick, so selection happens
            // in the real table.
            oriCell.GetComponent<dTableViewCell>().OnClick();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item Select/Btn_Equip");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item List/Back");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("ステージで高得点を得たいのなら、衣装にも気を配るべし！"));
        yield return StartCoroutine(textDescript("ふ...めんどくさいけど、衣装を強化する方法も教えなくちゃ..."));
        yield return StartCoroutine(textDescript("おほん、スタイリッシュボタンを選択してみて！"));

        // Enchant button on the avatar view, introduced by the dialogue just before.
        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarView/Btn/Enchant");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(false);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("お前のようなど素人には、常に衣装のサポートが必要だ！"));
        yield return StartCoroutine(textDescript("先ほど手に入れた衣装を選択するんだ。"));

        oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarEnchantListView");
        // Same costume id, but looked up in the enchant list's table with CellType ENCHANT.
        oriCell = GetCellByItemId("B_5_1", oriView.GetComponent<NDAvatarEnchantListView>()._tblView, NDItemCell.CellType.ENCHANT);
        newBtn = Instantiate(oriCell).GetComponent<Button>();
        newBtn.transform.SetParent(_bg.transform, false);
        newBtn.transform.position = oriCell.transform.position;
        iTween.Stop(newBtn.gameObject);
        newBtn.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriCell.GetComponent<dTableViewCell>().OnClick();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("プラス（+）ボタンをタップし、材料として使う衣装を選択してみろ。"));

        bgEnable(true);
        touch.enabled = false;
        TextPanel.gameObject.SetActive(false);

        // Half a second with input off before the material slot is searched.
        yield return new WaitForSeconds(0.5f);

        // The slot is found under its runtime clone name "NDItemCell(Clone)". It is captured
        // before makeButton deactivates it, because the invoke below needs the reference and Find
        // skips inactive objects.
        GameObject oriBtn = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarEnchantView/Panel/Material Item/Material Item/NDItemCell(Clone)");
        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarEnchantView/Panel/Material Item/Material Item/NDItemCell(Clone)");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {

            // makeButton's listener has already reactivated the slot, so its dButton handler runs
            // on an active object.
            oriBtn.GetComponent<dButton>().onClick.Invoke();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        yield return new WaitForSeconds(0.5f);

        // Shared record of chosen costume UIds, so the three ENCHANT_3 lookups below each return a
        // different G_17_1 copy. The first call records UId A and returns its cell. The second
        // skips A and returns B, and the third returns C.
        List<string> arrUid = new List<string>();

        oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarEnchantListView2");
        oriCell = GetCellByItemId("G_17_1", oriView.GetComponent<NDAvatarEnchantListView2>()._tblView, NDItemCell.CellType.ENCHANT_3, arrUid);
        newBtn = Instantiate(oriCell).GetComponent<Button>();
        newBtn.transform.SetParent(_bg.transform, false);
        newBtn.transform.position = oriCell.transform.position;
        iTween.Stop(newBtn.gameObject);
        newBtn.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriCell.GetComponent<dTableViewCell>().OnClick();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        // The list view and cell are looked up again after each pick, each time excluding the UIds
        // recorded so far.
        oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarEnchantListView2");
        oriCell = GetCellByItemId("G_17_1", oriView.GetComponent<NDAvatarEnchantListView2>()._tblView, NDItemCell.CellType.ENCHANT_3, arrUid);
        newBtn = Instantiate(oriCell).GetComponent<Button>();
        newBtn.transform.SetParent(_bg.transform, false);
        newBtn.transform.position = oriCell.transform.position;
        iTween.Stop(newBtn.gameObject);
        newBtn.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriCell.GetComponent<dTableViewCell>().OnClick();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarEnchantListView2");
        oriCell = GetCellByItemId("G_17_1", oriView.GetComponent<NDAvatarEnchantListView2>()._tblView, NDItemCell.CellType.ENCHANT_3, arrUid);
        newBtn = Instantiate(oriCell).GetComponent<Button>();
        newBtn.transform.SetParent(_bg.transform, false);
        newBtn.transform.position = oriCell.transform.position;
        iTween.Stop(newBtn.gameObject);
        newBtn.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriCell.GetComponent<dTableViewCell>().OnClick();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        // The record is no longer needed once three materials are chosen.
        arrUid.Clear();
        arrUid = null;

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarEnchantListView2/Item/BtnOk");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        // One second with input off before the post-enchant stats are copied.
        yield return new WaitForSeconds(1f);

        // Captured before makeObject hides it, then restored after the dialogue.
        oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarEnchantView/Panel/Base Item/Stat_After");
        GameObject newView = makeObject("2_UI/UI Canvas/UI Content/NDAvatarEnchantView/Panel/Base Item/Stat_After");

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("スタイリッシュを通じて衣装を強化すると、スキルやステータスが上昇する。"));
        yield return StartCoroutine(textDescript("「確認」ボタンをタップし強化を続けて。"));

        oriView.SetActive(true);
        Destroy(newView);

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarEnchantView/Panel/BtnOk");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Reactivates the stat panel again inside the click, in addition to the restore done
            // after the dialogue.
            oriView.SetActive(true);
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        _enabled = true;

        // Step 31 resumes in OnEnable after the enchant result.
        NDAccountManager.Instance.MainUser.TutorialStep = 31;
    }

    /// <summary>
    /// Lets the player deal with the enchant result view directly. The overlay Image is switched
    /// off outright, and the stage polls the view's _touchBg until it goes inactive. It then shows
    /// two lines, highlights Home and advances to chapter 4.
    /// </summary>
    IEnumerator step31()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        GameObject enchant = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarEnchantView");
        // Reads the enchant view's _touchBg field; its active state is what the loop below
        // watches.
        GameObject bg = enchant.GetComponent<NDAvatarEnchantView>()._touchBg;

        // A disabled Image is neither drawn nor hit by UI raycasts, so taps reach the enchant view
        // beneath. bgEnable alone would only change its colour.
        _bg.enabled = false;

        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        // Yields to the end of the frame before the first check. If _touchBg is inactive when
        // first checked, the loop ends at once.
        yield return new WaitForEndOfFrame();

        while (bg.activeSelf)
        {
            yield return null;
        }

        // The overlay is switched back on before bgEnable darkens it again.
        _bg.enabled = true;

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("少し〜だけステータスが上がったね！だからと言って練習をさぼったら...後は分かるよね？"));
        yield return StartCoroutine(textDescript("それじゃ次はダンスの練習だ。ホーム画面に戻ろう。"));

        Button newBtn = makeButton("2_UI/UI Canvas/NDMainBottomView/Home");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        // Writes 40 and reports chapter 4.
        tutorialNextStep(4);

        StartCoroutine(step40());
    }

    /// <summary>
    /// Chapter 4. It blocks input until one signal, highlights the story button, and writes 41 for
    /// OnEnable to continue from.
    /// </summary>
    IEnumerator step40()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;
        
        touch.enabled = false;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait());

        touch.enabled = true;

        Button btnOri = makeButton("2_UI/UI Canvas/UI Content/NDMainView/btnStory");
        btnOri.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnOri.gameObject);
        }
        );

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        _enabled = true;

        NDAccountManager.Instance.MainUser.TutorialStep = 41;
    }

    /// <summary>
    /// Second story run without dialogue: next button, friend row, song row and deck start, each
    /// highlighted in turn. Input is blocked while the following view loads.
    /// </summary>
    IEnumerator step41()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        bgEnable(true);
        touch.enabled = false;
        
        yield return StartCoroutine(wait());

        Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySelectView/view/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        // The row is captured before makeButton, although its "item at" path keeps the original
        // active. Its NDStoryFriendView path also makes makeButton skip the particle, so the
        // highlight is placed on btnOk instead.
        GameObject oriBtn = GameObject.Find("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryFriendView/view/tblView/content/content item at (1)");
        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryFriendView/view/tblView/content/content item at (1)");
        // The copy is resized to 650 by 150, and its first serialized handler is switched off so
        // only the forwarding listener acts.
        newBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(650, 150);
        newBtn.GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriBtn.GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform.FindChild("btnOk").transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        GameObject oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySongView/view/tblView/content/content item at (1)");
        // makeObject adds neither a reactivation listener nor a particle. The row's btnOk is wired
        // and highlighted by hand below.
        GameObject newView = makeObject("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySongView/view/tblView/content/content item at (1)");
        // Fixed 638 by 85 size for the copied song row.
        newView.GetComponent<RectTransform>().sizeDelta = new Vector2(638, 85);
        newView.transform.FindChild("btnOk").GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
        newView.transform.FindChild("btnOk").GetComponent<Button>().onClick.AddListener(() =>
        {
            oriView.transform.FindChild("btnOk").GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newView.gameObject);
        });
        makeParticle(newView.transform.FindChild("btnOk").transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryDeckView/view/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        // Step 42 is launched by Start.
        _enabled = true;

        NDAccountManager.Instance.MainUser.TutorialStep = 42;
    }

    /// <summary>
    /// Result stage after the second story run. When RecommendFriend is set, input is off for 0.7 s
    /// and then the friend-request button is highlighted. In both branches the overlay and dialogue
    /// are cleared and step 43 is written.
    /// </summary>
    IEnumerator step42()
    {
        // 추천 친구가 없으면 패스함
        if (NDGameManager.Instance.Result.RecommendFriend != null)
        {
            while (EventSystem.current == null)
            {
                yield return null;
            }
            EventSystem touch = EventSystem.current;
            
            bgEnable(true);
            touch.enabled = false;
            TextPanel.gameObject.SetActive(false);
            
            // Pause with input off before the request button is copied.
            yield return new WaitForSeconds(0.7f);
            
            Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultFriendView/viewBottom/btnOk");
            newBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                EventListener("action");
                Destroy(newBtn.gameObject);
            });
            
            bgEnable(true);
            TextPanel.gameObject.SetActive(false);
            touch.enabled = true;
            
            yield return StartCoroutine(wait(true));
        }

        bgEnable(false);
        _enabled = true;
        TextPanel.gameObject.SetActive(false);

        // Written whether or not the friend branch ran.
        NDAccountManager.Instance.MainUser.TutorialStep = 43;
    }

    /// <summary>
    /// Item-result and score-result screens of the second run, then chapter 5 via tutorialNextStep
    /// and step50 directly.
    /// </summary>
    IEnumerator step43()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultItemView/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);
        touch.enabled = true;

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        // 0.7 s with input off between the two result screens.
        yield return new WaitForSeconds(0.7f);

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultScoreView/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);
        touch.enabled = true;

        yield return StartCoroutine(wait(true));

        // Writes 50 and reports chapter 4's Tapjoy event T4.
        tutorialNextStep(5);

        StartCoroutine(step50());
    }

    /// <summary>
    /// Chapter 5, re-style. Opens the avatar tab and the Evolution button, selects the B_5_1 cell
    /// in the evolution list, confirms, and writes 51.
    /// </summary>
    IEnumerator step50()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        yield return StartCoroutine(waitToSion(true));

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("うん...ずっと同じ衣装だと面白みがないね。"));
        yield return StartCoroutine(textDescript("「アバター」の「リ・スタイル」ボタンをタップしてみて。"));

        Button newBtn = makeButton("2_UI/UI Canvas/NDMainBottomView/Avatar");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        // The overlay is cleared and input blocked while the avatar view opens. The camera is
        // released after the next signal.
        bgEnable(false);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        yield return StartCoroutine(waitToSion(false));

        touch.enabled = true;

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarView/Btn/Evolution");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return new WaitForSeconds(1f);

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("スタイリッシュで最大までレベルを上げると、リ・スタイルする事が可能になる。"));
        yield return StartCoroutine(textDescript("リ・スタイル可能な衣装をタップしてみて。"));

        GameObject oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarEvolutionListView");
        // EVOLVE lookups match on the costume id, the same way as SETTING and ENCHANT.
        GameObject oriCell = GetCellByItemId("B_5_1", oriView.GetComponent<NDAvatarEvolutionListView>()._tblView, NDItemCell.CellType.EVOLVE);
        newBtn = Instantiate(oriCell).GetComponent<Button>();
        newBtn.transform.SetParent(_bg.transform, false);
        newBtn.transform.position = oriCell.transform.position;
        iTween.Stop(newBtn.gameObject);
        newBtn.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriCell.GetComponent<dTableViewCell>().OnClick();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        // 0.7 s with input off after the selection before the confirm dialogue.
        yield return new WaitForSeconds(0.7f);

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("「確認」をタップしてリ・スタイルを続けて。\nリ・スタイルされた衣装は各アイテム別に\n確認できるよ。"));

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarEvolutionView/Item/BtnOk");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(false);

        _enabled = true;

        // Step 51 resumes in OnEnable.
        NDAccountManager.Instance.MainUser.TutorialStep = 51;
    }

    /// <summary>
    /// Shows the re-styled costume and backs out through two views to the setting screen. Then it
    /// opens the face tab, selects face TYPE_2_M, returns home via Sorting and Back, and advances
    /// to chapter 6.
    /// </summary>
    IEnumerator step51()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        bgEnable(false);
        touch.enabled = false;

        // One second with no overlay and no input while the result view shows.
        yield return new WaitForSeconds(1f);

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("フム...みすぼらしかった衣装が\nそこそこましになったね！"));
        yield return StartCoroutine(textDescript("リ・スタイルを行うと、レア度の高い新たな衣装を獲得できるから、こまめに活用する事！"));
        yield return StartCoroutine(textDescript("ついでに、そのまぬけな表情も\n何とかしてみるか。"));
        yield return StartCoroutine(textDescript("前の段階に戻って、スタイルボタンをタップしてみて。"));

        Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarDetailView/Item/Btn_Back");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return new WaitForSeconds(0.5f);

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarEvolutionListView/Item/BtnBack");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarView/Btn/Setting");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return new WaitForSeconds(0.5f);

        // Face tab button of the setting view.
        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarSettingView/BtnFace");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return new WaitForSeconds(0.7f);

        bgEnable(false);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("右上段に「顔の変更」ボタンが見えるだろ？"));
        yield return StartCoroutine(textDescript("上は男性用、下は女性用の顔だ。\n両方とも使用可能だぞ。"));
        yield return StartCoroutine(textDescript("ランクによって新たな顔を\n手に入れる事もできる。"));

        GameObject oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDAvatarSettingView");
        // FACE lookups compare NDFace.Type rather than a costume id.
        GameObject oriCell = GetCellByItemId("TYPE_2_M", oriView.GetComponent<NDAvatarSettingView>()._tblView, NDItemCell.CellType.FACE);
        newBtn = Instantiate(oriCell).GetComponent<Button>();
        newBtn.transform.SetParent(_bg.transform, false);
        newBtn.transform.position = oriCell.transform.position;
        iTween.Stop(newBtn.gameObject);
        newBtn.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriCell.GetComponent<dTableViewCell>().OnClick();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(false);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("この顔が良さそうだね。"));
        yield return StartCoroutine(textDescript("よし！明るい顔で雰囲気も一新！"));
        yield return StartCoroutine(textDescript("さあ、いよいよラストだ。\nコンサートをしに行こう！"));

        // Sorting button, highlighted as its own tap before Back.
        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item List/Sorting");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return new WaitForSeconds(0.7f);

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDAvatarSettingView/Item List/Back");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        newBtn = makeButton("2_UI/UI Canvas/NDMainBottomView/Home");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        // Writes 60 and reports event T5.
        tutorialNextStep(6);

        StartCoroutine(step60());
    }

    /// <summary>
    /// Chapter 6. It blocks input until one signal, highlights the story button, and writes 61.
    /// </summary>
    IEnumerator step60()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        touch.enabled = true;

        Button btnOri = makeButton("2_UI/UI Canvas/UI Content/NDMainView/btnStory");
        btnOri.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnOri.gameObject);
        }
        );

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        _enabled = true;

        NDAccountManager.Instance.MainUser.TutorialStep = 61;
    }

    /// <summary>
    /// Third story run, with the same sequence and sizes as step41: next button, friend row, song
    /// row and deck start.
    /// </summary>
    IEnumerator step61()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        bgEnable(true);
        touch.enabled = false;
        
        yield return StartCoroutine(wait());

        Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySelectView/view/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        GameObject oriBtn = GameObject.Find("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryFriendView/view/tblView/content/content item at (1)");
        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryFriendView/view/tblView/content/content item at (1)");
        newBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(650, 150);
        newBtn.GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriBtn.GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform.FindChild("btnOk").transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        GameObject oriView = GameObject.Find("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySongView/view/tblView/content/content item at (1)");
        GameObject newView = makeObject("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStorySongView/view/tblView/content/content item at (1)");
        newView.GetComponent<RectTransform>().sizeDelta = new Vector2(638, 85);
        newView.transform.FindChild("btnOk").GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
        newView.transform.FindChild("btnOk").GetComponent<Button>().onClick.AddListener(() =>
        {
            oriView.transform.FindChild("btnOk").GetComponent<Button>().onClick.Invoke();
            EventListener("action");
            Destroy(newView.gameObject);
        });
        makeParticle(newView.transform.FindChild("btnOk").transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryDeckView/view/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        _enabled = true;

        // Step 62 is launched by Start.
        NDAccountManager.Instance.MainUser.TutorialStep = 62;
    }

    /// <summary>
    /// Same structure as step42: the friend-request highlight runs only when RecommendFriend is
    /// set, and step 63 is written either way.
    /// </summary>
    IEnumerator step62()
    {
        // 추천 친구가 없으면 패스함
        if (NDGameManager.Instance.Result.RecommendFriend != null)
        {
            while (EventSystem.current == null)
            {
                yield return null;
            }
            EventSystem touch = EventSystem.current;

            bgEnable(true);
            touch.enabled = false;
            TextPanel.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.7f);

            Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultFriendView/viewBottom/btnOk");
            newBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                EventListener("action");
                Destroy(newBtn.gameObject);
            });

            bgEnable(true);
            TextPanel.gameObject.SetActive(false);
            touch.enabled = true;

            yield return StartCoroutine(wait(true));
        }

        bgEnable(false);
        _enabled = true;
        TextPanel.gameObject.SetActive(false);

        NDAccountManager.Instance.MainUser.TutorialStep = 63;
    }

    /// <summary>
    /// Item and score results of the third run, then the stadium bonus screen with three lines of
    /// dialogue and its next button. Ends by writing step 70.
    /// </summary>
    IEnumerator step63()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultItemView/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);
        touch.enabled = true;

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return new WaitForSeconds(0.7f);

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryResultScoreView/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);
        touch.enabled = true;

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        // Input off until the next signal, which releases the stage into the bonus dialogue.
        yield return StartCoroutine(wait());

        touch.enabled = true;

        yield return StartCoroutine(textDescript("スタジアムをクリアするとボーナス報酬を獲得できるぞ。"));
        yield return StartCoroutine(textDescript("曜日毎に貰える報酬が違うから、毎日一度はスタジアムをクリアするといい！"));
        yield return StartCoroutine(textDescript("GEMで購入するともっとよい報酬が貰えるかも？そこんとこ考慮に入れてみてね〜"));

        newBtn = makeButton("2_UI/UI Canvas/UI Content/NDStoryView/bg/viewContents/NDStoryBonusView/view/viewBottom/btnNext");
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(newBtn.gameObject);
        });

        bgEnable(true);
        TextPanel.gameObject.SetActive(false);
        touch.enabled = true;

        yield return StartCoroutine(wait(true));

        _enabled = true;

        // Step 70 is picked up by OnEnable or Start.
        NDAccountManager.Instance.MainUser.TutorialStep = 70;
    }

    /// <summary>
    /// Final stage. Points the player to the challenge menu and its third row, then reports
    /// completion with step -1 and destroys this object. Destroying the object also stops every
    /// coroutine running on it.
    /// </summary>
    IEnumerator step70()
    {
        while (EventSystem.current == null)
        {
            yield return null;
        }
        EventSystem touch = EventSystem.current;

        // tutorialNextStep(7) writes 7 × 10 = 70, the value already stored. Its effect here is the
        // Tapjoy event T6 and the server post.
        tutorialNextStep(7);
        yield return StartCoroutine(waitToSion(true));

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("今までの説明は理解できた？\n...あれ...頭の処理容量を超えてしまったか..."));

        yield return StartCoroutine(textDescript("大丈夫！お前みたいな子のため\nありがた〜い事に「GEM獲得」が用意されているんだ。"));
        yield return StartCoroutine(textDescript("GEM獲得を選択してみて！"));

        // btnChallenge lives under NDMainView, so makeButton deactivates the real one and
        // reactivates it when the copy is tapped.
        Button btnOri = makeButton("2_UI/UI Canvas/UI Content/NDMainView/btnChallenge");
        btnOri.GetComponent<Button>().onClick.AddListener(() =>
        {
            EventListener("action");
            Destroy(btnOri.gameObject);
        }
        );

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        yield return StartCoroutine(waitToSion(false));
        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("ストーリーモードのステージをクリアすると、\n該当段階のGEM獲得ステージがアンロックされるぞ。"));

        // Third row of the challenge table. Its "item at" path keeps the original active under the
        // copy, and the tap is forwarded to its dButton onClick.
        GameObject oriBtn = GameObject.Find("2_UI/UI Canvas/UI Content/NDChallengeView/Panel/TableView/Content/Content item at (2)");
        Button newBtn = makeButton("2_UI/UI Canvas/UI Content/NDChallengeView/Panel/TableView/Content/Content item at (2)");
        // Fixed 638 by 190 size for the copied challenge row.
        newBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(638, 190);
        newBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            oriBtn.GetComponent<dButton>().onClick.Invoke();
            EventListener("action");
            Destroy(newBtn.gameObject);
        });
        makeParticle(newBtn.transform);

        bgEnable(true);
        touch.enabled = true;
        TextPanel.gameObject.SetActive(false);

        yield return StartCoroutine(wait(true));

        bgEnable(true);
        touch.enabled = false;

        yield return StartCoroutine(wait());

        bgEnable(true);
        touch.enabled = true;

        yield return StartCoroutine(textDescript("フム...今すぐプレイできるのは...ステージ1のボーカルレッスンだな！"));
        yield return StartCoroutine(textDescript("ステージ1をクリアすると、次の段階に進む事ができるんだ。"));
        yield return StartCoroutine(textDescript("では、GEM獲得で\n沢山練習しておくんだぞ！"));

        // Step -1 stores -10 and sends event T7. No case in Start or OnEnable matches -10, so the
        // tutorial does not restart.
        tutorialNextStep(-1);

        Destroy(gameObject);
    }

    /// <summary>
    /// Shows one dialogue line and blocks until the next signal of any kind. The panel stays
    /// visible afterwards, so callers hide it before prompting a tap.
    /// </summary>
    IEnumerator textDescript(string text)
    {
        TextPanel.gameObject.SetActive(true);
        _trigger = false;
        Desc.text = text;
        yield return StartCoroutine(wait());
    }

    /// <summary>
    /// Gate shared by every stage. With isAction false, _enabled is preset to true and the loop
    /// ends on the first recognised EventListener call. With isAction true, _enabled is preset to
    /// false and only "action" ends it. Example: during wait(true), EventListener("step3-1") sets
    /// only _trigger, the loop keeps going, and a later "action" releases it.
    /// </summary>
    IEnumerator wait(bool isAction = false)
    {
        _enabled = (isAction == false);

        while (_trigger == false || _enabled == false)
        {
            yield return null;
        }

        // Both flags are cleared on exit, so each wait needs a fresh signal.
        _trigger = false;
        _enabled = false;
    }

    /// <summary>
    /// Public entry point for signals. Null, empty, "action" and the listed names all set _trigger,
    /// and only "action" also sets _enabled. Any other string changes nothing, so a misspelt name
    /// never releases a wait.
    /// </summary>
    public void EventListener(string step)
    {
        if (string.IsNullOrEmpty(step))
            _trigger = true;
        else if (step == "action")
        {
            _trigger = true;
            _enabled = true;
        }
        else if (step == "main_move_finish")
            _trigger = true;
        else if (step == "enter_gacha_view")
            _trigger = true;
        else if (step == "enter_avatar_view")
            _trigger = true;
        else if (step == "enter_story_friend")
            _trigger = true;
        else if (step == "enter_story_deck")
            _trigger = true;
        else if (step == "enter_story_song")
            _trigger = true;
        else if (step == "enter_story_select")
            _trigger = true;
        else if (step == "step2-23")
            _trigger = true;
        else if (step == "step3-1")
            _trigger = true;
        else if (step == "step3-4")
            _trigger = true;
        else if (step == "step3-6")
            _trigger = true;
        else if (step == "step3-8")
            _trigger = true;
        else if (step == "step3-14")
            _trigger = true;
        else if (step == "step3-20")
            _trigger = true;
        else if (step == "step6-21")
            _trigger = true;
        else if (step == "step7-3")
            _trigger = true;
        else if (step == "step7-6")
            _trigger = true;
    }

    /// <summary>
    /// With true: clears the overlay and text, spawns the doll under the doll camera's parent at
    /// local z -6.46, and waits for one plain signal. It then moves the main doll's camera focus to
    /// z -8.32, keeping x and y, sets camera speed to 0 and calls SelfPortrait(true, 0.4). With
    /// false: sets camera speed 0.5, destroys the doll and calls SelfPortrait(false, 0.4). Each
    /// stage here calls it as a true-then-false pair.
    /// </summary>
    IEnumerator waitToSion(bool isWait)
    {
        if (isWait)
        {
            bgEnable(false);
            TextPanel.gameObject.SetActive(false);

            _sion = Instantiate(SionDoll);
            _sion.transform.SetParent(NDUIManager.Instance.Doll_Camera.transform.parent, false);
            _sion.transform.localPosition = new Vector3(0, 0, -6.46f);


            yield return StartCoroutine(wait());

            Vector3 prevPos = NDWorldManager.Instance.MainDoll.CameraFocus;
            // Example: a focus of (0, 1.2, -5) becomes (0, 1.2, -8.32).
            Vector3 newPos = new Vector3(prevPos.x, prevPos.y, -8.32f);
            NDWorldManager.Instance.MainDoll.CameraFocus = newPos;
            NDWorldManager.Instance.MainDoll.CameraSpeed = 0.0f;

            NDWorldManager.Instance.SelfPortrait(true, 0.4f);
        }
        else
        {
            NDWorldManager.Instance.MainDoll.CameraSpeed = 0.5f;

            Destroy(_sion);
            _sion = null;

            NDWorldManager.Instance.SelfPortrait(false, 0.4f);
        }
    }

    /// <summary>
    /// Parents a new particle to the given transform with local values kept, so the effect follows
    /// the highlighted copy and dies with it.
    /// </summary>
    private void makeParticle(Transform obj)
    {
        GameObject inst = Instantiate(Particle);
        inst.transform.SetParent(obj, false);
    }

    /// <summary>
    /// Finds the control at path, clones it onto the overlay at the same screen spot, and usually
    /// hides the original. It adds a runtime listener that reactivates the original and, for most
    /// paths, a particle. The caller adds its own listener for signalling and cleanup.
    /// </summary>
    private Button makeButton(string path)
    {
        GameObject oriBtn = GameObject.Find(path);
        GameObject newBtn = Instantiate(oriBtn);
        // SetParent with worldPositionStays false keeps the clone's local values, so the world
        // position is copied afterwards to place it exactly over the original.
        newBtn.transform.SetParent(_bg.transform, false);
        newBtn.transform.position = oriBtn.transform.position;

        // Bottom-bar buttons and table rows ("item at" in the path) stay active. Anything else is
        // deactivated so only the copy is visible. Example: ".../NDMainView/btnStory" is hidden,
        // while ".../NDMainBottomView/Home" is not.
        if (!path.Contains("NDMainBottomView") && !path.Contains("item at"))
        {
            oriBtn.SetActive(false);
        }

        Button result = newBtn.GetComponent<Button>();

        // Added before any caller listener, so it runs first and the original is active again
        // before the caller forwards the click or destroys the copy.
        result.onClick.AddListener(() =>
        {
            oriBtn.SetActive(true);
        }
        );

        // Friend and song rows get their particle on the btnOk child from the caller instead.
        if (!path.Contains("NDStoryFriendView") && !path.Contains("NDStorySongView"))
           makeParticle(result.transform);

        return result;
    }

    /// <summary>
    /// Same copy-and-hide rule as makeButton, but it adds no listener and no particle. Callers
    /// reactivate the original themselves and destroy the copy.
    /// </summary>
    private GameObject makeObject(string path)
    {
        GameObject oriView = GameObject.Find(path);
        GameObject newView = Instantiate(oriView);
        newView.transform.SetParent(_bg.transform, false);
        newView.transform.position = oriView.transform.position;

        if (!path.Contains("NDMainBottomView") && !path.Contains("item at"))
        {
            oriView.SetActive(false);
        }

        return newView;
    }

    /// <summary>
    /// Only the overlay colour changes: black at alpha 0.5 when true, fully transparent when false.
    /// The Image stays enabled in both cases.
    /// </summary>
    private void bgEnable(bool isEnable)
    {
        Color originalColor = new Color(0f, 0f, 0f, isEnable ? 0.5f : 0f);
        _bg.color = originalColor;
    }

    /// <summary>
    /// Stores step × 10 as the new TutorialStep, so 3 becomes 30 and -1 becomes -10. It maps the
    /// step to a Tapjoy tutorial event and posts {"step": step} to "tutorialstart" with no
    /// callback. Steps outside the switch keep the default T1.
    /// </summary>
    private void tutorialNextStep(int step)
    {
        NDAccountManager.Instance.MainUser.TutorialStep = step * 10;

        NDTapjoy.EventName eventName = NDTapjoy.EventName.T1;

        switch (step)
        {
            case 2:
                eventName = NDTapjoy.EventName.T1;
                break;
            case 3:
                eventName = NDTapjoy.EventName.T2;
                break;
            case 4:
                eventName = NDTapjoy.EventName.T3;
                break;
            case 5:
                eventName = NDTapjoy.EventName.T4;
                break;
            case 6:
                eventName = NDTapjoy.EventName.T5;
                break;
            case 7:
                eventName = NDTapjoy.EventName.T6;
                break;
            case -1:
                eventName = NDTapjoy.EventName.T7;
                break;
        }

        // The event is sent and the post made after the step is stored locally.
        NDTapjoyManager.Instance.SendEvent(NDTapjoy.Category.Tutorial, eventName);
        JObject obj = new JObject();
        obj["step"] = step;
        NDHttpPost.Post("tutorialstart", obj, null);
    }

    /// <summary>
    /// Searches tblView's cells for the one whose item matches id under the rule for type. SETTING,
    /// ENCHANT and EVOLVE match a costume id, ENCHANT_3 matches a costume id not yet in arrUid, and
    /// FACE matches a face type. Returns the first match, or null.
    /// </summary>
    private GameObject GetCellByItemId(string id, dTableView tblView, NDItemCell.CellType type, List<string> arrUid = null)
    {
        dTableViewCell[] cells = tblView.GetCell();

        // The foreach casts each dTableViewCell to NDItemCell, so every cell in the table must be
        // an NDItemCell or an InvalidCastException is thrown.
        foreach (NDItemCell item in cells)
        {
            if (type == NDItemCell.CellType.SETTING || type == NDItemCell.CellType.ENCHANT || type == NDItemCell.CellType.EVOLVE)
            {
                // Exact type comparison: a subclass of NDCostume would not match.
                if (item.Item.GetType() == typeof(NDCostume))
                {
                    if ((item.Item as NDCostume).CostumeId == id)
                    {
                        return item.gameObject;
                    }
                }
            }
            else if (type == NDItemCell.CellType.ENCHANT_3)
            {
                if (item.Item.GetType() == typeof(NDCostume))
                {
                    if ((item.Item as NDCostume).CostumeId == id)
                    {
                        bool result = false;

                        // For ENCHANT_3, arrUid must not be null. The check is a linear scan of
                        // the UIds picked so far.
                        foreach (string s in arrUid)
                        {
                            if (s == item.Item.UId)
                                result = true;
                        }

                        if (result == false)
                        {
                            // Recording the UId makes the next call with the same list skip this
                            // cell.
                            arrUid.Add(item.Item.UId);
                            return item.gameObject;
                        }
                    }
                }
            }
            else if (type == NDItemCell.CellType.FACE)
            {
                // For FACE, the cell's item must be exactly an NDFace.
                if (item.Item.GetType() == typeof(NDFace))
                {
                    if ((item.Item as NDFace).Type == id)
                    {
                        return item.gameObject;
                    }
                }
            }
        }

        // Reached when nothing matches or when type is none of the handled kinds.
        return null;
    }
}
