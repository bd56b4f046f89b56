/*
 * Drives the main world scene: it places the main doll on the road held in ColliderLastObject,
 * clones it once per friend as NPCs, and sets stadium scale, skybox and light colour for the
 * current stage. StartMain is the entry point. On the first load, or after StartMainImmediate
 * resets state, it runs a coroutine that dresses the doll, collects the child roads, walks the
 * doll, applies the stage lighting, connects chat and spawns friends. Later calls either stand the
 * doll or walk it home. ReturnHome and StandHome choose the same destination and building index;
 * the first animates a move, the second places the doll directly.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reached through NDDataManager&lt;NDWorldManager&gt;.Instance, as startmain does to fetch
/// MainDoll.
/// </summary>
public class NDWorldManager : NDDataManager<NDWorldManager>
{
    /// <summary>
    /// Stored in NDApplication.Instance.WorldState. ReturnHome and StandHome set MAIN, StartGame
    /// sets WORLD, and StartMain checks for Gacha.
    /// </summary>
    public enum State
    {
        LOGO,
        MAIN,
        WORLD,
        RESULT,
        Gacha,		// ガチャ
        GAME
    }

    // ビルドのシーン番号
    public enum SCENE
    {
        LOGO = 0,
    }

    /// <summary>
    /// MainDoll is also the template cloned for every friend NPC, and its camera holds the skybox
    /// component that the time methods tint.
    /// </summary>
    [Header("Objects")]
    public NDDoll MainDoll;
    public Light WorldLight;
    public Transform Stadium;

    [Header("Values")]
    public GameObject LoopLastObject;
    /// <summary>
    /// Its LeftBuilding and RightBuilding arrays supply every walk destination. The forward start
    /// reads LeftBuilding[0], so that array must not be empty.
    /// </summary>
    public NDWorldRoad ColliderLastObject;
    /// <summary>
    /// Indexed 0 to 2 by changeTime() and by time - 1 in ChangeTime, so LightColor and SkyboxColor
    /// each need at least three entries.
    /// </summary>
    public Color[] LightColor;
    public HSBColor[] SkyboxColor;
    public Transform[] RespawnPosition;
    public System.Action CharacterMoveFinish;

    /// <summary>
    /// Last requested selfie mode, so a repeated identical request does not rotate the buildings
    /// again.
    /// </summary>
    private bool _isSelfie;
    /// <summary>
    /// Stays true until the startmain coroutine is launched; StartMainImmediate sets it back to
    /// true.
    /// </summary>
    private bool _firstLoaded = true;

    private List<NDDoll> _arrNpcs = new List<NDDoll>();
    private List<NDWorldRoad> _arrRoads = new List<NDWorldRoad>();

    public override void RefreshData(JObject json)
    {
    }

    public override bool SetValue(JObject json)
    {
        if (base.SetValue(json) == true)
		{
			return true;
		}
        return false;
    }

	private void Start()
	{
	}

    /// <summary>
    /// The flag is updated before the coroutine starts, so a same-mode call during the delay is
    /// ignored.
    /// </summary>
    public void SelfPortrait(bool isSelfie, float speed = 0.4f)
    {
        if (MainDoll == null || isSelfie == _isSelfie)
		{
			return;
		}

		_isSelfie = isSelfie;
		StartCoroutine(selfPortrait(isSelfie, speed));
    }
    IEnumerator selfPortrait(bool isSelfie, float speed)
    {
        // Rotation waits half of speed: the default 0.4 waits 0.2 s. Only roads already in
        // _arrRoads rotate, and startmain fills that list.
        yield return new WaitForSeconds(speed / 2.0f);

        foreach (NDWorldRoad road in _arrRoads)
		{
			road.RotateBuilding(isSelfie);
		}
    }

    /// <summary>
    /// Destroys each NPC's parent holder, which arrangeFriends created, then reruns the full
    /// first-load path facing forward.
    /// </summary>
    public void StartMainImmediate()
    {
        _firstLoaded = true;
        // Clearing here stops startmain from appending the same roads a second time.
        _arrRoads.Clear();
        foreach (NDDoll npc in _arrNpcs)
        {
            Destroy(npc.transform.parent.gameObject);
        }
        _arrNpcs.Clear();
        StartMain();
    }

    public void StartMain(NDDoll.LookAt look = NDDoll.LookAt.FORWARD, System.Action<NDDoll> action = null)
    {
        if (_firstLoaded == true)
        {
            StartCoroutine (startmain (look, action));
            // The flag is cleared as soon as the coroutine starts, so calls made while it waits go
            // to the other branches.
            _firstLoaded = false;
        }
        else if (NDApplication.Instance.WorldState == NDWorldManager.State.Gacha) {
            StandHome(look);

        } else {
            // The walk home runs at step 0 or at any step that is not a multiple of 10. For
            // example, step 23 walks and step 20 does not. The same test appears in startmain.
            if (NDAccountManager.Instance.MainUser.TutorialStep == 0 || NDAccountManager.Instance.MainUser.TutorialStep % 10 != 0)
            {
                ReturnHome(look, null);
            }
        }
    }
    IEnumerator startmain(NDDoll.LookAt look, System.Action<NDDoll> action)
    {
        yield return new WaitForEndOfFrame();

        // 캐릭터 의상 입히기
        NDInventoryManager.Instance.ChangeCostume(NDDataManager<NDWorldManager>.Instance.MainDoll, NDAccountManager.Instance.MainUser.MainUnit);

        yield return new WaitForEndOfFrame();

        // Appends without clearing, so it relies on StartMainImmediate to empty the list before a
        // rerun.
        NDWorldRoad[] roads = transform.GetComponentsInChildren<NDWorldRoad>();
        foreach (NDWorldRoad road in roads)
        {
            _arrRoads.Add(road);
        }

        if (look == NDDoll.LookAt.FORWARD)
        {
            // The target is the first left building with x set to 0, a point on the centre line at
            // that building's depth. A distance of 5 gives a turn speed of 2.0.
            Vector3 pos = ColliderLastObject.LeftBuilding[0].position;
            pos.x = 0;

            float distance = Vector3.Distance(pos, MainDoll.transform.position);
            float speed = 0.4f * distance;
            MainDoll.Look(NDDoll.LookAt.FORWARD, speed);

            if (NDAccountManager.Instance.MainUser.TutorialStep == 0 || NDAccountManager.Instance.MainUser.TutorialStep%10 != 0)
            {
                MainDoll.Move(pos, action);
            }
        }
        else
        {
            ReturnHome(look, action);
        }
        // The parameterless overload applies the stage lighting at once, with no blend.
        changeTime();

        // 채팅서버 연결
        ConnectChat();
        // 프렌드 등장
        ArrangeFriends();
    }

    /// <summary>
    /// On a two-way road: LEFT goes to RightBuilding[0], RIGHT to LeftBuilding[0], and FORWARD to
    /// the road's origin, with index left at 0. On any other road, RIGHT searches LeftBuilding for
    /// the nearest building, and every other look searches RightBuilding.
    /// </summary>
    public void ReturnHome(NDDoll.LookAt lookAt, System.Action<NDDoll> action = null)
	{
		NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;

		Vector3 destPos = Vector3.zero;
		float lastDist = 1.0f;
		int index = 0;
		if (ColliderLastObject.ThisWay == NDWorldRoad.Way.TWO)
		{
			if (lookAt != NDDoll.LookAt.FORWARD)
			{
				destPos = lookAt == NDDoll.LookAt.LEFT ? ColliderLastObject.RightBuilding[0].position : ColliderLastObject.LeftBuilding[0].position;
			}
			else
			{
				destPos = ColliderLastObject.transform.position;
			}
			lastDist = Vector3.Distance(destPos, MainDoll.transform.position);
		}
		else
		{
			// Starting from MaxValue means the first building always wins, and the strict > keeps
			// the earliest of equal distances. With an empty array, destPos stays Vector3.zero and
			// index stays 0.
			lastDist = float.MaxValue;
			if (lookAt == NDDoll.LookAt.RIGHT)
			{
				for (int i = 0; i < ColliderLastObject.LeftBuilding.Length; ++i)
				{
					float dist = Vector3.Distance(ColliderLastObject.LeftBuilding[i].position, MainDoll.transform.position);
					if (lastDist > dist)
					{
						lastDist = dist;
						destPos = ColliderLastObject.LeftBuilding[i].position;
						index = i;
					}
				}
			}
			else
			{
				for (int i = 0; i < ColliderLastObject.RightBuilding.Length; ++i)
				{
					float dist = Vector3.Distance(ColliderLastObject.RightBuilding[i].position, MainDoll.transform.position);
					if (lastDist > dist)
					{
						lastDist = dist;
						destPos = ColliderLastObject.RightBuilding[i].position;
						index = i;
					}
				}
				if (lookAt == NDDoll.LookAt.FORWARD)
				{
					// A nearest building at (3,0,10) becomes (0,0,10). The distance is then
					// recomputed, so the turn speed matches the shorter path.
					destPos.x = 0;
					lastDist = Vector3.Distance(MainDoll.transform.position, destPos);
				}
			}
		}

		float speed = 0.4f * lastDist;
		MainDoll.Look(lookAt, speed);
		MainDoll.Move(destPos, action);

		// Receives the index of the chosen building, or 0 on a two-way road.
		ColliderLastObject.ReverseBuilding(lookAt, index);
    }

    /// <summary>
    /// Chooses the destination and index exactly as ReturnHome does, but places the doll with Stand
    /// and takes no completion callback.
    /// </summary>
    public void StandHome(NDDoll.LookAt lookAt)
    {
        NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;

        Vector3 destPos = Vector3.zero;
        float lastDist = 1.0f;
        int index = 0;

        if (ColliderLastObject.ThisWay == NDWorldRoad.Way.TWO)
        {
            if (lookAt != NDDoll.LookAt.FORWARD)
            {
                destPos = lookAt == NDDoll.LookAt.LEFT ? ColliderLastObject.RightBuilding[0].position : ColliderLastObject.LeftBuilding[0].position;
            }
            else
            {
                destPos = ColliderLastObject.transform.position;
            }
            lastDist = Vector3.Distance(destPos, MainDoll.transform.position);
        }
        else
        {
            lastDist = System.Single.MaxValue;
            if (lookAt == NDDoll.LookAt.RIGHT)
            {
                for (int i = 0; i < ColliderLastObject.LeftBuilding.Length; ++i)
                {
                    float dist = Vector3.Distance(ColliderLastObject.LeftBuilding[i].position, MainDoll.transform.position);
                    if (lastDist > dist)
                    {
                        lastDist = dist;
                        destPos = ColliderLastObject.LeftBuilding[i].position;
                        index = i;
                    }
                }
            }
            else
            {
                for (int i = 0; i < ColliderLastObject.RightBuilding.Length; ++i)
                {
                    float dist = Vector3.Distance(ColliderLastObject.RightBuilding[i].position, MainDoll.transform.position);
                    if (lastDist > dist)
                    {
                        lastDist = dist;
                        destPos = ColliderLastObject.RightBuilding[i].position;
                        index = i;
                    }
                }
                if (lookAt == NDDoll.LookAt.FORWARD)
                {
                    destPos.x = 0;
                    lastDist = Vector3.Distance(MainDoll.transform.position, destPos);
                }
            }
        }

        ColliderLastObject.ReverseBuilding(lookAt, index);
        MainDoll.Stand(lookAt, destPos);
    }

    /// <summary>
    /// A coroutine, so callers must run it with StartCoroutine. If the doll is not facing forward,
    /// it first walks one unit ahead to the centre line and waits for that move to finish.
    /// </summary>
    public IEnumerator StartGame()
    {
        NDApplication.Instance.WorldState = NDWorldManager.State.WORLD;

        MainDoll.CameraDistance = 4.0f;

        if (MainDoll.CurLook != NDDoll.LookAt.FORWARD)
        {
            Vector3 pos = MainDoll.transform.position;
            pos.x = 0;
            // A doll at (2,0,5) targets (0,0,6). The distance is about 2.24, so the speed is about
            // 0.89.
            pos.z += 1;

            NDDoll.LookAt look = NDDoll.LookAt.FORWARD;
            float distance = Vector3.Distance(MainDoll.transform.position, pos);
            float speed = 0.4f * distance;
            bool aniFinished = false;

            MainDoll.Look(look, speed);
            MainDoll.Move(pos, (doll) =>
            {
				aniFinished = true;
			});

            // Polls once per frame until the Move callback fires. If the callback never fires, the
            // coroutine never continues.
            while (aniFinished == false)
            {
                yield return null;
            }
        }

        dLog.Debug("startGame");

        // The y component is zeroed after normalising, so the doll turns only about the vertical
        // axis, facing away from the camera.
        Vector3 dir = (MainDoll.transform.position - MainDoll.MainCamera.transform.position).normalized;
        dir.y = 0;
        Quaternion rot = Quaternion.LookRotation(dir);
        MainDoll.transform.localRotation = rot;
        MainDoll.Move(NDDoll.LookAt.BACK);
    }

    public void ConnectChat()
    {
        NDSocketManager.Instance.Connect();
    }

    /// <summary>
    /// A max count of 0 means the friend list has not been loaded. The list is then requested, and
    /// on success the method calls itself again. The coroutine at the end starts on every call,
    /// both before the reply arrives and again from that recursive call.
    /// </summary>
    public void ArrangeFriends()
    {
        if (NDAccountManager.Instance.FriendMaxCur.First == 0)
        {
            JObject json = new JObject();
            json["background"] = true;

            NDHttpPost.Post("getfriendlist", json, (int status, JObject body) =>
                {
                    List<NDFriend> friends = NDAccountManager.Instance.Friends;

                    // Only status 1 fills the counts and the list; any other status leaves them
                    // unchanged.
                    if (status == 1)
                    {
                        NDAccountManager.Instance.FriendMaxCur.First = body["cnt"]["max"].Value<int>();
                        NDAccountManager.Instance.FriendMaxCur.Second = body["cnt"]["current"].Value<int>();

                        JToken friendList = null;
                        if (body.TryGetValue("friendList", out friendList) && friendList.Type == JTokenType.Object)
                        {
                            foreach (KeyValuePair<string, JToken> friend in friendList.Value<JObject>())
                            {
                                NDFriend _friend = new NDFriend();
                                // Copies each entry's dictionary key into the entry as
                                // "friendlistuid" before Init reads it.
                                friend.Value.Value<JObject>()["friendlistuid"] = friend.Key;
                                _friend.Init(friend.Value.Value<JObject>());
                                friends.Add(_friend);
                            }
                        }

                        ArrangeFriends();
                    }
                });
        }

        StartCoroutine(arrangeFriends());
    }
    /// <summary>
    /// For each friend, creates an empty holder named by UserNameWithTag, then parents a MainDoll
    /// clone under it, turned 180° about y, keeping its local transform.
    /// </summary>
    IEnumerator arrangeFriends()
    {
        foreach (NDFriend friend in NDAccountManager.Instance.Friends)
        {
            GameObject npc = new GameObject();
            npc.name = friend.UserNameWithTag;

            GameObject obj = Instantiate(MainDoll.gameObject) as GameObject;
            obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            obj.transform.SetParent(npc.transform, false);

            NDUnit unit = friend.MainUnit;

            NDDoll doll = obj.GetComponent<NDDoll>();
            doll.ArrangeCharacter();
            doll.CameraCenter = null;

            // Adds a 1×1×4 trigger box raised 1.5 units. The kinematic Rigidbody lets trigger
            // events fire without physics moving the clone.
            BoxCollider box = obj.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1.5f, 0);
            box.size = new Vector3(1, 1, 4);
            box.isTrigger = true;

            Rigidbody rigid = obj.AddComponent<Rigidbody>();
            rigid.isKinematic = true;

            NDInventoryManager.Instance.ChangeCostume(doll, unit);

            _arrNpcs.Add(doll);

            // Spawns are spaced by a random 2 to 5 seconds, so friends appear one by one.
            yield return new WaitForSeconds(Random.Range(2.0f, 5.0f));
        }

    }
    /// <summary>
    /// time is 1-based and selects colour entries at time - 1.
    /// </summary>
    public void ChangeTime(int time, float speed = 1.0f)
    {
        StartCoroutine(changeTime(time, speed));
    }
    IEnumerator changeTime(int time, float speed)
    {
        float startTime = 0;

        Vector3 curScale = Stadium.localScale;
        // Scale is 0.5 + 0.25 × time: time 1 gives 0.75, 2 gives 1.0, and 3 gives 1.25.
        Vector3 nextScale = Vector3.one * (-0.25f * (3 - time - 1) + 1);

        skybox _skybox = MainDoll.MainCamera.GetComponent<skybox>();
        float oriHue = _skybox.HueValue;
        float oriSatu = _skybox.SaturationValue;
        float oriBright = _skybox.LightnessValue;

        Color oriLight = WorldLight.color;

        // Blends over speed seconds using Time.smoothDeltaTime, applying one step per frame.
        while (startTime < speed)
        {
            Stadium.localScale = Vector3.Lerp(curScale, nextScale, startTime / speed);
            _skybox.HueValue = Mathf.Lerp(oriHue, SkyboxColor[time - 1].h, startTime / speed);
            _skybox.SaturationValue = Mathf.Lerp(oriSatu, SkyboxColor[time - 1].s, startTime / speed);
            _skybox.LightnessValue = Mathf.Lerp(oriBright, SkyboxColor[time - 1].b, startTime / speed);
            WorldLight.color = Color.Lerp(oriLight, LightColor[time - 1], startTime / speed);

            startTime += Time.smoothDeltaTime;

            yield return null;
        }

        NDWorldRoad[] roads = transform.GetComponentsInChildren<NDWorldRoad>();

        for (int i = 0; i < roads.Length; ++i)
        {
            // Passes true only when time is 2.
            roads[i].TurnLightBuilding(time == 2);
        }
    }

    /// <summary>
    /// CurrentStage holds time in Third, the current stage in First and the stage count in Second.
    /// </summary>
    void changeTime()
    {
        int time = NDApplication.Instance.CurrentStage.Third;
        int current = NDApplication.Instance.CurrentStage.First;
        int cmax = NDApplication.Instance.CurrentStage.Second;

        // 스테이지 아산
        if (Stadium.childCount == 0)
        {
            // The prefab is picked by time % 4 + 1, so Third = 5 loads "stadium002". Loading
            // happens only when the Stadium is empty, so later calls keep the first prefab.
            GameObject obj = Instantiate(Resources.Load<GameObject>("World/Prefabs/stadium00" + (time%4 + 1).ToString()));
			obj.transform.SetParent(Stadium, false);
        }

        // Fewer stages left gives a larger stadium: 2 left gives 0.5, 1 left gives 0.75, and 0
        // left gives 1.0. With 3 or more left, the existing scale is kept.
        if (cmax - current < 3)
        {
            float scale = -0.25f * (cmax - current) + 1;
            Stadium.localScale = Vector3.one * scale;
        }

        // Maps the stage position to a lighting index from 0 to 2. For example, with cmax 7,
        // current 5 gives 0 and current 6 gives 1. Any cmax other than 3, 5, 7 or 10 stays at 0.
        int timeValue = 0;
        if (cmax == 3)
        {
            timeValue = current - 1;
        }
        else if (cmax == 5)
        {
            if (current < 3)
            {
                timeValue = 0;
            }
            else if (current < 5)
            {
                timeValue = 1;
            }
            else
            {
                timeValue = 2;
            }
        }
        else if (cmax == 7)
        {
            if (current == 1 || current == 4 || current == 5)
            {
                timeValue = 0;
            }
            else if (current == 2 || current == 6)
            {
                timeValue = 1;
            }
            else
            {
                timeValue = 2;
            }
        }
        else if (cmax == 10)
        {
            if (current == 1 || current == 4 || current == 7 || current == 8)
            {
                timeValue = 0;
            }
            else if (current == 2 || current == 5 || current == 9)
            {
                timeValue = 1;
            }
            else
            {
                timeValue = 2;
            }
        }

        // Sets the skybox directly, without the blend that ChangeTime uses.
        MainDoll.MainCamera.GetComponent<skybox>().HueValue = SkyboxColor[timeValue].h;
        MainDoll.MainCamera.GetComponent<skybox>().SaturationValue = SkyboxColor[timeValue].s;
        MainDoll.MainCamera.GetComponent<skybox>().LightnessValue = SkyboxColor[timeValue].b;

        NDWorldRoad[] roads = transform.GetComponentsInChildren<NDWorldRoad>();

        for (int i = 0; i < roads.Length; ++i)
        {
            // Passes true only for index 2, the last of the three lighting entries.
            roads[i].TurnLightBuilding(timeValue == 2);
        }

        WorldLight.color = LightColor[timeValue];
    }

    private void OnGUI()
    {
    }
}
