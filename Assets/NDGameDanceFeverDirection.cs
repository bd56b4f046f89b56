/*
 * Switches the scene between the normal dance stage and the fever disco. ActiveDirection and
 * InactiveDirection each run a coroutine that fades MainLight out over about half a second, swaps
 * World and Disco, moves the camera and dolls, and invokes the caller's callback while the light
 * is dark. The coroutine then fades the light back in. _isActive is set at the swap point and
 * makes Update spin the light and the ball every frame. StopDirection halts any transition still
 * running and leaves lights and objects in whatever state they had reached.
 */
using System.Collections;
using UnityEngine;

public class NDGameDanceFeverDirection : MonoBehaviour
{
    // 変数 ==============================

    // プライベート ------------

    bool _isActive;

    // シリアライズ ------------

    public Camera MainCamera;
    public Light MainLight;
    public GameObject World;
    public GameObject Disco;
    public GameObject Ball;
    [Space(10.0f)]
    public GameObject UserDoll;
    public GameObject NPCDoll;
    public GameObject FriendDoll;


    // メソッド ==============================

    public void ActiveDirection(System.Action _event)
    {
        // A second call while a transition is running starts another coroutine alongside the
        // first. StopDirection cancels all of them.
        StartCoroutine(activeDirection(_event));
    }

    public void InactiveDirection(System.Action _event)
    {
        StartCoroutine(inactiveDirection(_event));
    }

    public void StopDirection()
    {
        StopAllCoroutines();
    }


    // イベント ==============================

    // 基本

    public void Start()
    {
        World.SetActive(true);
        Disco.SetActive(false);
        NPCDoll.transform.localPosition = new Vector3(3.15f, 0.0f, 1.92f);
        NPCDoll.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 200.0f, 0.0f));
        UserDoll.transform.localPosition = new Vector3(0.39f, 0.0f, -2.69f);
        UserDoll.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 392.21f, 0.0f));
        FriendDoll.SetActive(false);
        MainCamera.transform.localPosition = new Vector3(0.65f, 1.7f, -2.09f);
        MainCamera.transform.localRotation = Quaternion.Euler(new Vector3(9.79f, 30.0f, 0.0f));
        MainLight.transform.localRotation = Quaternion.Euler(new Vector3(45.0f, 0.0f, 0.0f));
    }

    void OnDestory()
    {
		MainCamera = null;
		MainLight = null;
		World = null;
		Disco = null;
		Ball = null;
		UserDoll = null;
		NPCDoll = null;
        FriendDoll = null;
	}

    IEnumerator activeDirection(System.Action _event)
    {
        float time = 0.0f;
        // Intensity goes from 1 to 0 over about 0.5 s of smoothed frame time. The last step can
        // push time/0.5 past 1, which Mathf.Lerp clamps.
        while(time < 0.5f)
        {
            time += Time.smoothDeltaTime;

            MainLight.intensity = Mathf.Lerp(1.0f, 0.0f, time / 0.5f);

            yield return null;
        }

        NPCDoll.transform.localPosition = new Vector3(2.32f, 0.0f, 2.87f);
        UserDoll.transform.localPosition = new Vector3(-1.13f, 0.0f, 1.89f);
        UserDoll.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 101f, 0.0f));
        FriendDoll.transform.localPosition = new Vector3(0.96f, 0.0f, -0.68f);
        FriendDoll.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 345f, 0.0f));
        FriendDoll.SetActive(true);
        MainCamera.transform.localPosition = new Vector3(9.83f, 2.02f, -1.42f);
        MainCamera.transform.localRotation = Quaternion.Euler(new Vector3(4.54f, -74.71f, 0.0f));
        World.SetActive(false);
        Disco.SetActive(true);
        _isActive = true;

        // The callback runs right after the swap while the light is at zero, so anything it
        // changes appears as the light fades back in.
        if (_event != null)
        {
            _event();
        }
        
        NPCDoll.GetComponentInChildren<Animator>().SetTrigger("minigame_fever_flip");
        FriendDoll.GetComponentInChildren<Animator>().SetTrigger("minigame_fever_flip");
        // MoveFrom places each doll at the given x and z and tweens it back over 0.5 s to the
        // position set above. This is the same length as the wait below.
        iTween.MoveFrom(FriendDoll, iTween.Hash("x", 5.18f, "z", -0.9f, "time", 0.5f));
        iTween.MoveFrom(NPCDoll, iTween.Hash("x", -1.32f, "z", 1.3f, "time", 0.5f));

        yield return new WaitForSeconds(0.5f);

        time = 0.0f;
        while (time < 0.5f)
        {
            time += Time.smoothDeltaTime;

            MainLight.intensity = Mathf.Lerp(0.0f, 1.0f, time / 0.5f);

            yield return null;
        }

        MainLight.GetComponent<Animation>().Play("minigame_dance_light", PlayMode.StopAll);
    }

    IEnumerator inactiveDirection(System.Action _event)
    {
        MainLight.GetComponent<Animation>().Stop("minigame_dance_light");
        // Keeps the current color so the fade can blend from whatever color the light has now back
        // to white.
        Color prevColor = MainLight.color;

        float time = 0.0f;
        while (time < 0.5f)
        {
            time += Time.smoothDeltaTime;

            MainLight.intensity = Mathf.Lerp(1.0f, 0.0f, time / 0.5f);
            MainLight.color = Color.Lerp(prevColor, Color.white, time / 0.5f);

            yield return null;
        }

        World.SetActive(true);
        Disco.SetActive(false);
        // The NPC doll, camera and light return to Start's values, but UserDoll gets a different
        // position and heading.
        UserDoll.transform.localPosition = new Vector3(-1.4f, 0.0f, 2.01f);
        NPCDoll.transform.localPosition = new Vector3(3.15f, 0.0f, 1.92f);
        UserDoll.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 140.0f, 0.0f));
        FriendDoll.SetActive(false);
        MainCamera.transform.localPosition = new Vector3(0.65f, 1.7f, -2.09f);
        MainCamera.transform.localRotation = Quaternion.Euler(new Vector3(9.79f, 30.0f, 0.0f));
        MainLight.transform.localRotation = Quaternion.Euler(new Vector3(45.0f, 0.0f, 0.0f));
        _isActive = false;

        if (_event != null)
        {
            _event();
        }

        time = 0.0f;
        while (time < 0.5f)
        {
            time += Time.smoothDeltaTime;

            MainLight.intensity = Mathf.Lerp(0.0f, 1.0f, time / 0.5f);

            yield return null;
        }
    }

    void Update()
    {
        // Turns are fixed degrees per frame, so spin speed follows frame rate: at 60 fps the light
        // turns 300° and the ball 150° per second.
        if(_isActive == true)
        {
            MainLight.transform.Rotate(Vector3.up, 5.0f);
            Ball.transform.Rotate(Vector3.up, 2.5f);
        }
    }
}
