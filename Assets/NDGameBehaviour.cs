/*
 * Base component for the rhythm mini-games. It holds inspector-tuned values for time, fever, life,
 * healing, miss penalties, scoring and item drop rates, along with running Score, Combo and
 * Continue values. It also keeps two tallies: countScore counts judgements per score multiplier,
 * countItem counts collected special notes, and countInit clears both. Awake publishes the
 * component through the static Instance, and NDGameBonusCounter polls Combo every frame.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ND.APIList;
using ND.Scenes.Airport;

public class NDGameBehaviour : MonoBehaviour
{
    /// <summary>
    /// Each value is offset from NoteGageType.MAX (4), giving COIN 3, GIFT 4 and HEAL 5. These are
    /// cast to int and used as keys of _itemCount.
    /// </summary>
    protected enum SpecialNote
    {
        GIFT = (int)NDGame.NoteGageType.MAX,
        COIN = (int)NDGame.NoteGageType.MAX - 1,
        HEAL = (int)NDGame.NoteGageType.MAX + 1
    }

    /// <summary>
    /// Inside this class and its subclasses, the name Debug resolves to this field, so logging
    /// calls need the full UnityEngine.Debug name.
    /// </summary>
    public bool Debug;   //debug
    public bool Tutorial; //tutorial lock

    [Space(10.0f)]

    public AudioClip IntroEffectSound;     //Sound Datas
    public AudioClip FeverEffectSound;
    public AudioClip SuccessEffectSound;
    public AudioClip FailEffectSound;
    public AudioClip GetCoinEffectSound;
    public AudioClip GetGiftEffectSound;
    public AudioClip NoteEffectSound;
    public AudioClip LongNoteEffectSound;

    protected bool _isFever;

    [Header("Values")]

    public float GameRemainTime = -1.0f;
    public float RemainTime = 10.0f;
    public float FeverMaxCount = 20.0f;

    public float FeverCount;

    public float FeverAmount = 1.0f;
    public float FeverTime = 10.0f;

    public float LifeMax = -1.0f;  //Life Percent
    public float Life = 100.0f;

    [Space(10.0f)]

    public float PerfectScore = 2.0f; //Perfect = 2%
    [Space(10.0f)]
    public float PerfectHeal = 3.0f;

    public float Score;
    public int   Combo;
    public int   Continue;

    public float GreatHeal = 2.4f;
    public float GoodHeal = 1.0f;

    [Space(10.0f)]

    public float MistakeGreatValue = 0.5f;
    public float MistakeGoodValue = 3.8f;
    public float MistakeMissValue = 5.8f;

    [Space(10.0f)]

    public int   GiftMaxCount = 8;
    public int   CoinMaxCount = 10;
    public int   HealMaxCount = 2;

    public float GiftRate = 0.05f;
    public float CoinRate = 0.1f;
    public float HealRate = 0.08f;

    /// <summary>
    /// Keyed by the multiplier's ToString text, which follows the current culture's number format.
    /// Each value is a JObject mapping judgement names to counts. For example, countScore(PERFECT,
    /// 1.5f) called twice gives {"1.5": {"PERFECT": 2}}.
    /// </summary>
    protected Dictionary<string, JObject> _scoreCount = new Dictionary<string, JObject>();
    protected Dictionary<int, int> _itemCount = new Dictionary<int, int>();

    //Score Values
    public float GreatScore;
    public float GoodScore;


    /// <summary>
    /// Awake overwrites this field, so if several instances exist it refers to the one that woke
    /// most recently.
    /// </summary>
    private static NDGameBehaviour _instance = null; //instance
    public  static NDGameBehaviour Instance { get { return _instance; } }
    public  bool                   IsFever  { get { return _isFever; } }

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        IntroEffectSound = null;     //Sound Datas
        FeverEffectSound = null;
        SuccessEffectSound = null;
        FailEffectSound = null;
        GetCoinEffectSound = null;
        GetGiftEffectSound = null;
        NoteEffectSound = null;
        LongNoteEffectSound = null;
    }

    protected void countScore(NDGame.NoteGageType difficulty, float mul)
    {
        // Looks up the multiplier's cell, creating an empty one on first use, and then increments
        // the count for the judgement's enum name.
        JObject cell = null;

        if (!_scoreCount.TryGetValue(mul.ToString(), out cell))
        {
            cell = new JObject();
            _scoreCount[mul.ToString()] = cell;
        }
        JToken arr;
        if (!cell.TryGetValue(difficulty.ToString(), out arr))
        {
            // Seeds the count with 0 so the increment below always reads an int.
            cell[difficulty.ToString()] = 0;
        }
        cell[difficulty.ToString()] = cell[difficulty.ToString()].Value<int>() + 1;
    }

    protected void countItem(SpecialNote item)
    {
        int count = 0;

        // The key is the SpecialNote value cast to int, and a missing key is first seeded with 0
        // so the increment always finds an entry.
        if (!_itemCount.TryGetValue((int)item, out count))
        {
            _itemCount[(int)item] = 0;
        }
        _itemCount[(int)item] = _itemCount[(int)item] + 1;
    }

    /// <summary>
    /// Empties both tallies, so call it before a new run of counting begins.
    /// </summary>
    protected void countInit()
    {
        _scoreCount.Clear();
        _itemCount.Clear();
    }
}
