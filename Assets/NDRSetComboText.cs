/*
 * Displays the running combo count on a pair of TextMeshPro texts and moves the holder between two
 * fixed positions, based on the latest judgement from MSJudgeManager. Start initialises the judge
 * manager, writes the current combo and shows both texts. Each FixedUpdate then takes one of two
 * routes. The instance whose EffectType equals the manager's current effect index updates the
 * number and shows or hides the texts, while every other instance only moves to pos2 or hides.
 * Miss and Good judgements hide the texts, and the number is rewritten only when the combo value
 * changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;

public class NDRSetComboText : MonoBehaviour
{
    // Judge Effect Ani. Index Distinction.
    public int EffectType;

    /// <summary>
    /// The number text; it is shown and hidden together with txtComboText.
    /// </summary>
    public TextMeshPro txtCombo;
    public TextMeshPro txtComboText;

    /// <summary>
    /// Last combo value written to the text. A frame whose combo equals it skips the rewrite, so
    /// the text is rebuilt only when the value changes.
    /// </summary>
    int prvVal;

    /// <summary>
    /// Reused buffer for the number text. It is cleared with Remove before each Append, and it is
    /// created only when txtCombo is assigned.
    /// </summary>
    private StringBuilder _sb;

    /// <summary>
    /// Latest combo value read from game data. The Miss and Good paths write whatever was stored on
    /// an earlier frame instead of rereading it.
    /// </summary>
    int curVal;
    string strCnt;

    /// <summary>
    /// Fixed world positions: pos1 for the instance showing a fresh combo, and pos2 for the other
    /// instances while the judgement is neither Miss nor Good.
    /// </summary>
    Vector3 pos1;
    Vector3 pos2;

    // Use this for initialization
    void Start()
    {
        // Runs before any judge state is read in FixedUpdate.
        MSJudgeManager.Instance.init();

        if( null != txtCombo )
        {
            // Shows the combo already held in game data before the first judgement arrives; for
            // example, 7 becomes the text 7.
            _sb = new StringBuilder(string.Empty);

            curVal = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO;
            strCnt = Convert.ToString(curVal);
            _sb.Append(strCnt);
            txtCombo.text = _sb.ToString();

            // Starting from 0 means the first positive combo, such as 1, always differs and is
            // written on the first qualifying frame.
            prvVal = 0;
        }
        else
        {
            // Do Nothing. -> txtCombo is NullState..
        }

        if( null != txtCombo )
        {
            txtCombo.gameObject.SetActive(true);
        }
        else
        {
            // Do Nothing. -> txtCombo NullState..
        }

        if( null != txtComboText )
        {
            txtComboText.gameObject.SetActive(true);
        }
        else
        {
            // Do Nothing. -> txtComboText NullState..
        }

        // Set here rather than in the inspector; the two positions differ by 0.13 in x and 0.5 in
        // z.
        pos1 = new Vector3(8.84f, -11f, 44.5f);
        pos2 = new Vector3(8.97f, -11f, 45.0f);
    }

    void FixedUpdate()
    {
        // Only the instance matching the manager's current effect index edits the text; the others
        // take the else branch and only reposition or hide.
        if( EffectType == MSJudgeManager.Instance.curJudgeEffectIdx )
        {
            // judge label operation behavior.
            if( null != txtCombo )
            {
                if( MSJudgeManager.Instance.CUR_JUDGE_TYPE != MSJudgeManager.JudgeType.JT_MISS )
                {
                    // Reached only for judgements other than Miss and Good, which are the only
                    // ones that read a new combo value.
                    if( MSJudgeManager.Instance.CUR_JUDGE_TYPE != MSJudgeManager.JudgeType.JT_GOOD )
                    {
                        curVal = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO;

                        if(curVal > 0)
                        {
                            // Example: prvVal 11 and combo 12 differ, so the holder moves to pos1,
                            // both texts are shown and the text becomes 12. Later frames with 12
                            // skip this block until the combo changes.
                            if(prvVal != curVal)
                            {
                                prvVal = curVal;

                                if(prvVal == 0)
                                {
                                    if(null != txtCombo)
                                    {
                                        txtCombo.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        // Do Nothing. -> txtCombo NullState..
                                    }

                                    if(null != txtComboText)
                                    {
                                        txtComboText.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        // Do Nothing. -> txtComboText NullState..
                                    }
                                }
                                else
                                {
                                    this.gameObject.transform.position = pos1;

                                    if(null != txtCombo)
                                    {
                                        txtCombo.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        // Do Nothing. -> txtCombo NullState..
                                    }
                                    
                                    if(null != txtComboText)
                                    {
                                        txtComboText.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        // Do Nothing. -> txtComboText NullState..
                                    }
                                    
                                    strCnt = Convert.ToString(curVal);
                                    // Clears the buffer so the new digits replace the old ones
                                    // instead of being appended after them.
                                    _sb.Remove(0, _sb.Length);
                                    _sb.Append(strCnt);
                                    txtCombo.text = _sb.ToString();
                                }
                            }
                            else
                            {
                                // UI update pass. -> not time.
                            }
                        }
                        else
                        {
                            // A combo of zero or less hides both texts, but the value is still
                            // written so the text is current when it is next shown.
                            if(null != txtCombo)
                            {
                                txtCombo.gameObject.SetActive(false);
                            }
                            else
                            {
                                // Do Nothing. -> txtCombo NullState..
                            }
                            
                            if(null != txtComboText)
                            {
                                txtComboText.gameObject.SetActive(false);
                            }
                            else
                            {
                                // Do Nothing. -> txtComboText NullState..
                            }

                            strCnt = Convert.ToString(curVal);
                            _sb.Remove(0, _sb.Length);
                            _sb.Append(strCnt);
                            txtCombo.text = _sb.ToString();
                        }
                    }
                    else
                    {
                        // display next combo state before pluse combo.. operation..
                        strCnt = Convert.ToString(curVal);
                        // A Good judgement writes the stored curVal, which is not refreshed on
                        // this path, and then hides both texts.
                        _sb.Remove(0, _sb.Length);
                        _sb.Append(strCnt);
                        txtCombo.text = _sb.ToString();

                        if(null != txtCombo)
                        {
                            txtCombo.gameObject.SetActive(false);
                        }
                        else
                        {
                            // Do Nothing. -> txtCombo NullState..
                        }

                        if(null != txtComboText)
                        {
                            txtComboText.gameObject.SetActive(false);
                        }
                        else
                        {
                            // Do Nothing. -> txtComboText NullState..
                        }
                    }
                }
                else
                {
                    // display next combo state before pluse combo.. operation..
                    strCnt = Convert.ToString(curVal);
                    // A Miss follows the same route as Good: the last value read is written and
                    // both texts are hidden.
                    _sb.Remove(0, _sb.Length);
                    _sb.Append(strCnt);
                    txtCombo.text = _sb.ToString();

                    if(null != txtCombo)
                    {
                        txtCombo.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Do Nothing. -> txtCombo NullState..
                    }

                    if(null != txtComboText)
                    {
                        txtComboText.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Do Nothing. -> txtComboText NullState..
                    }
                }
            }
            else
            {
                // Do Nothing. -> txtCombo is NullState..
            }
        }
        else
        {
            // judge text anchor move position operation target conteroll..
            if( MSJudgeManager.Instance.CUR_JUDGE_TYPE != MSJudgeManager.JudgeType.JT_MISS )
            {
                // Non-matching instances move to pos2 for judgements other than Miss and Good,
                // leaving text and visibility as they were.
                if( MSJudgeManager.Instance.CUR_JUDGE_TYPE != MSJudgeManager.JudgeType.JT_GOOD )
                {
                    this.gameObject.transform.position = pos2;
                }
                else
                {
                    // display next combo state before pluse combo.. operation..
                    strCnt = Convert.ToString(curVal);
                    // For Good and Miss, the non-matching instances also write their stored value
                    // and hide both texts.
                    _sb.Remove(0, _sb.Length);
                    _sb.Append(strCnt);
                    txtCombo.text = _sb.ToString();
                    
                    if(null != txtCombo)
                    {
                        txtCombo.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Do Nothing. -> txtCombo NullState..
                    }
                    
                    if(null != txtComboText)
                    {
                        txtComboText.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Do Nothing. -> txtComboText NullState..
                    }
                }
            }
            else
            {
                // display next combo state before pluse combo.. operation..
                strCnt = Convert.ToString(curVal);
                _sb.Remove(0, _sb.Length);
                _sb.Append(strCnt);
                txtCombo.text = _sb.ToString();
                
                if(null != txtCombo)
                {
                    txtCombo.gameObject.SetActive(false);
                }
                else
                {
                    // Do Nothing. -> txtCombo NullState..
                }
                
                if(null != txtComboText)
                {
                    txtComboText.gameObject.SetActive(false);
                }
                else
                {
                    // Do Nothing. -> txtComboText NullState..
                }
            }
        }
    }

    void OnDestroy()
    {
        // DestroyImmediate on the two TextMeshPro references removes those components, not their
        // GameObjects, and the fields are cleared afterwards.
        GameObject.DestroyImmediate(txtCombo);
        txtCombo = null;

        GameObject.DestroyImmediate(txtComboText);
        txtComboText = null;
    }
}
