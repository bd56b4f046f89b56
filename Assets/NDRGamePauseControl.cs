/*
 * Public click handler that forwards to NDRGameScript.EnterOption.
 */
using UnityEngine;



public class NDRGamePauseControl : MonoBehaviour {


	public void onClickPause ()
	{
		NDRGameScript.Instance.EnterOption();
	}
}
