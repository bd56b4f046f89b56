/*
 * Runs a branching visual-novel story screen: RefreshData parses the story JSON and builds one
 * choice card per branch, Start hides the UI and calls Opening, and Opening starts the root
 * dialogue list "0". Each player tap goes through Next, which advances _curStep or first plays a
 * pending transition, and nextStep stages the scene, lighting, audio, particles and text for that
 * step. When the root list ends and the story has a selection, Decision shows the cards, Select
 * and YesOrNo switch _curDialogue to the chosen branch, and ending reports the result to the
 * server and leaves the scene. _isNext is the shared gate that blocks taps while any coroutine is
 * still working.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;

public class NDStoryManager : MonoBehaviour
{
    public TextMeshProUGUI Desc;
    public TextMeshProUGUI Name;
    public Image Curtain;

    public AudioSource Source;
    public RectTransform SelectPanel;
    public RectTransform SelectView;
    public skybox _Skybox;

    public Animator Effect;
    public Canvas _Canvas;
    public Light DecisionLight;
    public Button ButtonYes;
    public Button ButtonNo;
    public Camera UICamera;

    [Header("Values")]
    public Color[] LightColor;
    public HSBColor[] SKyboxColor;

    /// <summary>
    /// Key of the dialogue list being played: "0" is the root list, and Select overwrites it with a
    /// branch key, which ending and YesOrNo read later.
    /// </summary>
    private string _state = "0";
    private NDStory _story;
    /// <summary>
    /// Set true only when the current step is fully shown; Next ignores taps while it is false, and
    /// the input_name transition waits on it being set by input.
    /// </summary>
    private bool _isNext;
    private int _curStep;
    private List<NDStory.Dialogue> _curDialogue;
    private string _curLocation;
    private AudioClip _curBGM;
    private NDStoryScene _curScene;
    private List<string> _arrEffects;
    /// <summary>
    /// Nickname accepted by the server in input; used as the speaker name and the &amp;&amp;&amp;
    /// substitute when the account has none, and sent to ChangeNick in ending.
    /// </summary>
    private string _tmp;
    /// <summary>
    /// Choice data keyed by branch name; the same keys name the card objects so Select can match a
    /// child to _state.
    /// </summary>
    private Dictionary<string, SelectCond> _cond;

    private class SelectCond
    {
        public string NPC;
        public int Intimacy;
        public int Need;
        public string Text;
    }

    /// <summary>
    /// Only the "select" object is needed for the cards; without it _cond stays unset and no cards
    /// are built.
    /// </summary>
    public void RefreshData(JObject json)
    {
        _story = new NDStory(json);

        JToken select;
        if (json.TryGetValue("select", out select) && select.Type == JTokenType.Object)
        {
            _cond = new Dictionary<string, SelectCond>();

            JToken cond;
            if (select.Value<JObject>().TryGetValue("condition", out cond) && cond.Type == JTokenType.Object)
            {
                foreach (var item in cond.Value<JObject>())
                {
                    SelectCond select_cond = new SelectCond();
                    select_cond.Intimacy = item.Value["intimacy"].Value<int>();
                    select_cond.Need = item.Value["need"].Value<int>();
                    select_cond.NPC = item.Value["npc"].Value<string>();
                    _cond[item.Key] = select_cond;
                }
            }

            // Each answer_list key must already exist under "condition", otherwise the dictionary
            // indexer throws before any card is made.
            if (select.Value<JObject>().TryGetValue("answer_list", out cond) && cond.Type == JTokenType.Object)
            {
                foreach (var item in cond.Value<JObject>())
                {
                    SelectCond sel_cond = _cond[item.Key];
                    sel_cond.Text = item.Value["text"].Value<string>();
                }
            }

            // Width shrinks by 50 per extra choice: with 3 choices sizeDelta.x is (3 - 1) * -50 =
            // -100, and a single choice gives 0.
            SelectPanel.sizeDelta = new Vector2((_cond.Count - 1) * -50, SelectView.sizeDelta.y);
            foreach (var item in _cond)
            {
                // Each card is a copy of the SelectView template, named by its branch key so
                // Select can find it again by name.
                GameObject gameobj = Instantiate(SelectView.gameObject);
                gameobj.transform.SetParent(SelectPanel.transform, false);
                gameobj.name = item.Key;

                TextMeshProUGUI nick = gameobj.transform.FindChild("Panel/npc").GetComponent<TextMeshProUGUI>();
                if (nick != null)
                {
                    nick.text = _story.Characters[item.Value.NPC]["DEFAULT"].Name;
                }

                TextMeshProUGUI intimacy = gameobj.transform.FindChild("Panel/intimacy").GetComponent<TextMeshProUGUI>();
                if (intimacy != null)
                {
                    intimacy.text = "親密度 " + _story.Intimacy[item.Value.NPC].ToString();
                }

                Button btnSelect = gameobj.transform.FindChild("select").GetComponent<Button>();
                if (btnSelect != null)
                {
                    // Copied into a local so each listener passes its own card's key to Select.
                    string key = item.Key;
                    btnSelect.onClick.AddListener(() => Select(key));

                    TextMeshProUGUI text = gameobj.transform.FindChild("select/Text").GetComponent<TextMeshProUGUI>();
                    if (text != null)
                    {
                        int value = _story.Intimacy[item.Value.NPC];
                        // Need 0 marks a free choice that shows the intimacy gain; any other Need
                        // locks the button until the NPC's current intimacy reaches it, e.g. Need
                        // 30 with intimacy 25 leaves it non-interactable and labelled as
                        // insufficient.
                        if (item.Value.Need == 0)
                        {
                            btnSelect.transform.FindChild("bg").GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_4");
                            text.text = "親密度 +" + item.Value.Intimacy;
                        }
                        else
                        {
                            btnSelect.transform.FindChild("bg").GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_3");
                            btnSelect.interactable = value >= item.Value.Need;
                            text.text = btnSelect.IsInteractable() ? "決定" : "親密度 不足";
                        }
                    }
                }

                dSprite thumb = gameobj.transform.FindChild("Panel/picture").GetComponent<dSprite>();
                if (thumb != null)
                {
                    thumb.LoadNetImage(_story.Characters[item.Value.NPC]["DEFAULT"].Thumb);
                }

                Image panel = gameobj.transform.FindChild("Panel/disable").GetComponent<Image>();
                if (panel != null)
                {
                    panel.enabled = false;
                }

                // The button overlay mirrors the lock state, so only locked cards start greyed
                // out.
                panel = gameobj.transform.FindChild("select/disable").GetComponent<Image>();
                if (panel != null)
                {
                    panel.enabled = !btnSelect.IsInteractable();
                }
            }
        }
    }

    /// <summary>
    /// Order matters: animator parameter names are collected while Effect is still active, and
    /// RefreshData must fill _story before Opening reads its dialogues.
    /// </summary>
    void Start()
    {
        ButtonYes.gameObject.SetActive(false);
        ButtonNo.gameObject.SetActive(false);
        DecisionLight.enabled = false;
        SelectPanel.gameObject.SetActive(false);

        Desc.text = string.Empty;
        Name.text = string.Empty;

        _arrEffects = new List<string>();
        // Every animator parameter name is stored so nextStep only fires triggers that exist on
        // the Effect animator.
        foreach (var item in Effect.parameters)
        {
            _arrEffects.Add(item.name);
        }
        Effect.gameObject.SetActive(false);

        RefreshData(NDGameManager.Instance.GameStory.GetValue());
        Opening();
    }

    public void Opening()
    {
        _curDialogue = _story.Dialogues["0"];
        StartCoroutine(nextStep());
    }

    /// <summary>
    /// Shows the step at _curStep of _curDialogue; a change of Location swaps the additive scene,
    /// otherwise the current scene is restaged in place.
    /// </summary>
    IEnumerator nextStep()
    {
        _isNext = false;
        var nextDialogue = _curDialogue[_curStep];
        var nextLocation = nextDialogue.Prop.Location;
        if (_curLocation != nextLocation)
        {
            var newColor = Color.black;
            float opacity = 1.0f;
            while (opacity < 1.0f)
            {
                newColor.a = opacity;
                Curtain.color = newColor;
                opacity += Time.deltaTime * 0.5f;
                yield return new WaitForEndOfFrame();
            }
            // The old location scene is destroyed first, and the end-of-frame wait lets the
            // destruction finish so FindObjectOfType below returns the newly loaded scene's
            // manager.
            if (_curScene != null)
            {
                Destroy(_curScene.gameObject);
            }
            yield return new WaitForEndOfFrame();

            var _async = dSceneManager.LoadSceneAsync(nextLocation, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            // Yielding the async operation suspends until the additive load completes.
            yield return _async;
            yield return new WaitForFixedUpdate();

            _curScene = FindObjectOfType<NDStoryScene>();
            _curScene.SetStage(nextDialogue);

            // The time of day picks index 0, 1 or 2 in both LightColor and SKyboxColor, so each
            // array needs at least three entries; any other value leaves lighting as it was.
            var nextTime = nextDialogue.Prop.Time;
            if (nextTime == "day")
            {
                _curScene.WorldLight.color = LightColor[0];
                _Skybox.HueValue = SKyboxColor[0].h;
                _Skybox.SaturationValue = SKyboxColor[0].s;
                _Skybox.LightnessValue = SKyboxColor[0].b;
            }
            else if (nextTime == "evening")
            {
                _curScene.WorldLight.color = LightColor[1];
                _Skybox.HueValue = SKyboxColor[1].h;
                _Skybox.SaturationValue = SKyboxColor[1].s;
                _Skybox.LightnessValue = SKyboxColor[1].b;
            }
            else if (nextTime == "night")
            {
                _curScene.WorldLight.color = LightColor[2];
                _Skybox.HueValue = SKyboxColor[2].h;
                _Skybox.SaturationValue = SKyboxColor[2].s;
                _Skybox.LightnessValue = SKyboxColor[2].b;
            }
            yield return new WaitForFixedUpdate();

            // The curtain fades at 0.5 alpha per second, so going from 1 to 0 takes about two
            // seconds of frames.
            while (opacity > 0.0f)
            {
                Curtain.color = new Color(0, 0, 0, opacity);
                opacity -= Time.deltaTime * 0.5f;
                yield return new WaitForEndOfFrame();
            }
            // Recorded only after the fade so the next step with the same location takes the
            // cheaper restage path.
            _curLocation = nextLocation;
        }
        else
        {
            _curScene.SetStage(nextDialogue);

            var nextTime = nextDialogue.Prop.Time;
            if (nextTime == "day")
            {
                _curScene.WorldLight.color = LightColor[0];
                _Skybox.HueValue = SKyboxColor[0].h;
                _Skybox.SaturationValue = SKyboxColor[0].s;
                _Skybox.LightnessValue = SKyboxColor[0].b;
            }
            else if (nextTime == "evening")
            {
                _curScene.WorldLight.color = LightColor[1];
                _Skybox.HueValue = SKyboxColor[1].h;
                _Skybox.SaturationValue = SKyboxColor[1].s;
                _Skybox.LightnessValue = SKyboxColor[1].b;
            }
            else if (nextTime == "night")
            {
                _curScene.WorldLight.color = LightColor[2];
                _Skybox.HueValue = SKyboxColor[2].h;
                _Skybox.SaturationValue = SKyboxColor[2].s;
                _Skybox.LightnessValue = SKyboxColor[2].b;
            }
        }

        var nextBGM = nextDialogue.Prop.BGM;
        // Music restarts only when the clip differs, so consecutive steps with the same BGM keep
        // playing without a restart.
        if (nextBGM != null && _curBGM != nextBGM)
        {
            Source.clip = nextBGM;
            Source.Play();
            _curBGM = nextBGM;
        }

        var nextEffect = nextDialogue.Prop.SoundEffect;
        if (nextEffect != null)
        {
            Source.PlayOneShot(nextEffect);
        }

        // An empty or unknown particle name hides the effect; a known one moves it to the scene's
        // current zone and fires the matching animator trigger.
        var nextParticle = nextDialogue.Prop.Particle;
        if (string.IsNullOrEmpty(nextParticle))
        {
            Effect.gameObject.SetActive(false);
        }
        else if (_arrEffects.Contains(nextParticle))
        {
            Effect.gameObject.SetActive(true);
            Effect.transform.position = _curScene.CurrentZone.transform.position;
            Effect.transform.rotation = _curScene.CurrentZone.transform.rotation;
            Effect.SetTrigger(nextParticle);
        }
        else
        {
            Effect.gameObject.SetActive(false);
        }

        // A step without a Doll is spoken by the player: the account name, replaced by the
        // validated nickname when one exists, and "???" when both are empty.
        var dollname = nextDialogue.Doll == null ? NDAccountManager.Instance.MainUser.UserName : nextDialogue.Doll.Name;
        var username = NDAccountManager.Instance.MainUser.UserName;

        if (string.IsNullOrEmpty(dollname))
        {
            dollname = "???";
        }

        if (nextDialogue.Doll == null && !string.IsNullOrEmpty(_tmp))
        {
            dollname = _tmp;
        }

        if (string.IsNullOrEmpty(username))
        {
            username = _tmp;
        }

        // Writes back into the shared dialogue object, so the &&& placeholder is replaced once and
        // later visits see the finished text.
        nextDialogue.Text = nextDialogue.Text.Replace("&&&", username);
        Name.text = dollname;
        Desc.text = nextDialogue.Text;

        // Only now can Next advance, after every asset and text for the step is in place.
        _isNext = true;
    }

    delegate IEnumerator EventHandler();
    /// <summary>
    /// Plays the effect named by a step's Transition key, then calls next so the story moves on
    /// once the effect is done.
    /// </summary>
    IEnumerator transition(string key)
    {
        _isNext = false;
        // Any key containing fade_out uses the curtain; only the exact key fade_out_white picks
        // white, all others black. Touch input is disabled so taps cannot start a second advance
        // during the fade.
        if (key.Contains("fade_out"))
        {
            var touchEvent = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
            var newColor = key == "fade_out_white" ? Color.white : Color.black;
            touchEvent.enabled = false;
            float opacity = 1.0f;
            while (opacity < 1.0f)
            {
                newColor.a = opacity;
                Curtain.color = newColor;
                opacity += Time.deltaTime * 0.5f;
                yield return null;
            }
            // The nested next runs the following step under the curtain before the fade back out.
            yield return StartCoroutine(next());
            while (opacity > 0.0f)
            {
                newColor.a = opacity;
                Curtain.color = newColor;
                opacity -= Time.deltaTime * 0.5f;
                yield return null;
            }
            touchEvent.enabled = true;
        }
        else if (key == "sparkling")
        {
            // The scene camera is off for the three seconds the sparkling prefab plays, then
            // restored before advancing.
            _curScene.CurrentCamera.enabled = false;
            var sparkling = Instantiate(Resources.Load<GameObject>("Story/Transition/sparkling"));
            sparkling.transform.SetParent(_curScene.transform, false);
            sparkling.gameObject.SetActive(true);
            sparkling.transform.FindChild("Flash").GetComponent<EllipsoidParticleEmitter>().Emit(1);
            yield return new WaitForSeconds(3.0f);
            Destroy(sparkling);
            _curScene.CurrentCamera.enabled = true;
            yield return StartCoroutine(next());
        }
        else if (key == "head_butt")
        {
            // Plays the bump gesture, shakes the doll by 0.1 on x and y for one second after half
            // a second, then advances about 1.5 seconds after the trigger.
            var animator = _curScene.CurrentDoll.GetComponent<Animator>();
            animator.SetTrigger("406_body_gesture_bump_hit");
            yield return new WaitForSeconds(0.5f);
            iTween.ShakePosition(_curScene.CurrentDoll, iTween.Hash("x", 0.1f, "y", 0.1f, "time", 1.0f));
            yield return new WaitForSeconds(1.0f);
            yield return StartCoroutine(next());
        }
        else if (key == "input_name")
        {
            // Hides the choice panel and waits until input sets _isNext after the server accepts
            // the nickname; a rejected name keeps the field open.
            SelectPanel.gameObject.SetActive(false);
            var inputObj = Instantiate(Resources.Load<GameObject>("Story/Transition/input_name"));
            inputObj.transform.SetParent(_Canvas.transform, false);
            inputObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            var btn = inputObj.transform.FindChild("view/btnOk").GetComponent<Button>();
            btn.onClick.AddListener(() => input(inputObj.transform.FindChild("view/viewSub/Nick/editNick").GetComponent<InputField>()));
            while (!_isNext)
            {
                yield return null;
            }

            Destroy(inputObj);
            SelectPanel.gameObject.SetActive(true);
            yield return StartCoroutine(next());
        }
        _isNext = true;
    }

    /// <summary>
    /// Does nothing once _curStep is past the list. A pending transition is cleared before it runs,
    /// so when the transition calls next again the step advances instead of replaying it.
    /// </summary>
    IEnumerator next()
    {
        if (_curStep < _curDialogue.Count)
        {
            var nextTransition = _curDialogue[_curStep].Transition;
            if (!string.IsNullOrEmpty(nextTransition))
            {
                _curDialogue[_curStep].Transition = null;
                yield return StartCoroutine(transition(nextTransition));
            }
            else
            {
                // After the last step of the root list the branch choice opens if the story has a
                // selection; any other finished list ends the story.
                _curStep++;
                if (_curStep > _curDialogue.Count - 1)
                {
                    if (_state == "0" && _story.Selection != null)
                    {
                        Decision();
                    }
                    else
                    {
                        ending();
                    }
                }
                else
                {
                    yield return StartCoroutine(nextStep());
                }
            }
        }
    }

    /// <summary>
    /// Tap entry point; ignored while _isNext is false, so steps, transitions and the choice screen
    /// cannot be skipped or doubled.
    /// </summary>
    public void Next()
    {
        if (_isNext)
        {
            StartCoroutine(next());
        }
    }

    /// <summary>
    /// Dims the world to a grey skybox with lightness -60 and world light 0.3, lights the decision
    /// spot and keeps _isNext false so taps wait for a choice.
    /// </summary>
    void Decision()
    {
        _isNext = false;
        SelectPanel.gameObject.SetActive(true);

        _Skybox.HueValue = 0;
        _Skybox.SaturationValue = 0;
        _Skybox.LightnessValue = -60;

        DecisionLight.enabled = true;
        _curScene.WorldLight.intensity = 0.3f;

        _curScene.Decision();
    }

    /// <summary>
    /// Records the clicked branch in _state, greys out every other card and shows the branch text
    /// with Yes and No buttons for confirmation.
    /// </summary>
    public void Select(string key)
    {
        ButtonYes.gameObject.SetActive(true);
        ButtonNo.gameObject.SetActive(true);

        _state = key;
        for (var i = 0; i < SelectPanel.childCount; ++i)
        {
            var obj = SelectPanel.GetChild(i);
            var enabled = obj.name == _state;
            var panel = obj.FindChild("Panel/disable").GetComponent<Image>();
            if (panel != null)
            {
                panel.enabled = !enabled;
            }

            panel = obj.FindChild("select/disable").GetComponent<Image>();
            if (panel != null)
            {
                panel.enabled = !enabled;
            }
        }

        Name.text = NDAccountManager.Instance.MainUser.UserName;
        Desc.text = _story.Selection[_state].Text;
    }

    /// <summary>
    /// Yes restores the lighting and plays the chosen branch's dialogue list from step 0; No clears
    /// every overlay so another card can be picked.
    /// </summary>
    public void YesOrNo(bool yes)
    {
        ButtonYes.gameObject.SetActive(false);
        ButtonNo.gameObject.SetActive(false);

        if (yes)
        {
            DecisionLight.enabled = false;
            _curScene.WorldLight.intensity = 1f;
            SelectPanel.gameObject.SetActive(false);

            _curStep = 0;
            _curDialogue = _story.Dialogues[_state];
            StartCoroutine(nextStep());
        }
        else
        {
            for (var i = 0; i < SelectPanel.childCount; ++i)
            {
                var obj = SelectPanel.GetChild(i);
                var panel = obj.FindChild("Panel/disable").GetComponent<Image>();
                if (panel != null)
                {
                    panel.enabled = false;
                }

                panel = obj.FindChild("select/disable").GetComponent<Image>();
                if (panel != null)
                {
                    panel.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Picks one of three exits: a story with no episode, act 0 and no ending saves the nickname
    /// from input; a normal story reports completion; an ending story returns to the first scene.
    /// </summary>
    void ending()
    {
        _isNext = false;
		if( string.IsNullOrEmpty( _story.Episode ) && _story.Act == 0 && !_story.IsEnding )
		{
			// Only a status of 1 from the nickname change sends the tutorial event and loads the
			// main world.
			NDAccountManager.Instance.ChangeNick( _tmp, ( status, json ) =>
			{
				if( status == 1 )
				{
					NDTapjoyManager.Instance.SendEvent( NDTapjoy.Category.Tutorial, NDTapjoy.EventName.T_Nick );
					NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
					NDMainLoadingScene.LoadScene( true, _Skybox.SkyboxCamera, _curScene.CurrentCamera, UICamera );
				}
			} );
		}
		else if( _story.IsEnding == false )
        {
			// The server receives "ALL" when no branch was chosen, otherwise the chosen branch
			// key; the result screen loads only on status 1.
			NDGameManager.Instance.EndStory( _state == "0" ? "ALL" : _state, ( status, json ) =>
			{
				if( status == 1 )
				{
					NDApplication.Instance.WorldState = NDWorldManager.State.RESULT;
					NDMainLoadingScene.LoadScene( true, _Skybox.SkyboxCamera, _curScene.CurrentCamera, UICamera );
				}
			} );

            // Achievement progress is reported right away for signed-in players, matched by act
            // and episode, independently of the EndStory callback.
            if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                if (_story.Act == 1)
                {
                    if (_story.Episode == "7_2") NPBinding.GameServices.ReportProgressWithGlobalID("act1ending_1", 1.0f, null);
                    else if (_story.Episode == "11_3") NPBinding.GameServices.ReportProgressWithGlobalID("act1ending_2", 1.0f, null);
                    else if (_story.Episode == "17_3") NPBinding.GameServices.ReportProgressWithGlobalID("act1ending_3", 5.0f, null);
                    else if (_story.Episode == "19_4") NPBinding.GameServices.ReportProgressWithGlobalID("act1ending_4", 5.0f, null);
                    else if (_story.Episode == "25_1") NPBinding.GameServices.ReportProgressWithGlobalID("act1ending_5", 10.0f, null);
                    else if (_story.Episode == "25_2") NPBinding.GameServices.ReportProgressWithGlobalID("act1ending_6", 20.0f, null);
                    else if (_story.Episode == "25_3") NPBinding.GameServices.ReportProgressWithGlobalID("act1ending_7", 50.0f, null);
                }
                else if (_story.Act == 2)
                {
                    if (_story.Episode == "6_2") NPBinding.GameServices.ReportProgressWithGlobalID("act2ending_1", 1.0f, null);
                    else if (_story.Episode == "10_3") NPBinding.GameServices.ReportProgressWithGlobalID("act2ending_2", 1.0f, null);
                    else if (_story.Episode == "15_3") NPBinding.GameServices.ReportProgressWithGlobalID("act2ending_3", 5.0f, null);
                    else if (_story.Episode == "20_3") NPBinding.GameServices.ReportProgressWithGlobalID("act2ending_4", 5.0f, null);
                    else if (_story.Episode == "25_1") NPBinding.GameServices.ReportProgressWithGlobalID("act2ending_5", 10.0f, null);
                    else if (_story.Episode == "25_2") NPBinding.GameServices.ReportProgressWithGlobalID("act2ending_6", 20.0f, null);
                    else if (_story.Episode == "25_3") NPBinding.GameServices.ReportProgressWithGlobalID("act2ending_7", 50.0f, null);
                }
            }
        }
        else
        {
            // Scene index 0 is loaded in Single mode, replacing the story scenes, and the two
            // story_fail achievements are reported when signed in.
            NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
            dSceneManager.LoadScene(0, UnityEngine.SceneManagement.LoadSceneMode.Single);

            if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                NPBinding.GameServices.ReportProgressWithGlobalID("story_fail_1", 1.0f, null);
                NPBinding.GameServices.ReportProgressWithGlobalID("story_fail_10", 1.0f, null);
            }
        }
    }

    /// <summary>
    /// Sends the typed nickname for validation; only a status of 1 stores it in _tmp and releases
    /// the waiting input_name transition.
    /// </summary>
    private void input(InputField input)
    {
        JObject json = new JObject();
        json["nick"] = input.text;

        NDHttpPost.Post("validnick", json, (status, json2) =>
        {
            if (status == 1)
            {
                _tmp = input.text;
                _isNext = true;
            }
        });
    }
}
