/*
 * Drives one doll character in a Unity scene: it dresses and undresses body slots, swaps face
 * textures, forwards animation requests to the Animator, orbits a camera around it and moves the
 * doll around the world. Public camera values such as CameraDistance, CameraHeight, CameraFocus
 * and FieldOfView are targets. Each LateUpdate places the camera from the live _cache* copies, and
 * it starts a short tween whenever a target drifts from the _ori* copy last tweened toward.
 * Clothing arrives either as an asset load that ends in notifyRefresh or as a direct
 * ChangeCloth(part) call. That call grafts the part's bones onto the Bones hierarchy and records
 * any cloned bones so StripCloth can remove them later. Animator state callbacks from
 * NDDollStateMachine pick face textures, and NPC dolls respawn themselves at random points and
 * walk sideways without end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityChan;

/// <summary>
/// Needs Face and the five body-slot parts assigned before Awake, because Awake reads Face's
/// SkinnedMeshRenderer without a null check and the cloth methods enable or disable the slots'
/// renderers directly.
/// </summary>
public class NDDoll : dComponent
{
    #region Parts
    [Header("Parts")]
    public NDDollBody       Body;
    public NDDollFeet       Feet;
    public NDDollHands      Hands;
    public NDDollLegs       Legs;
    public NDDollHead       Head;
    public NDDollFace       Face;
    #endregion

    #region Bones
    [Header("Bones")]
    public GameObject Bones;
    #endregion

    #region Camera
    [Header("Camera")]
    public Camera   MainCamera;         //main Camera
    /// <summary>
    /// Its localPosition is overwritten every LateUpdate from _cacheFocus, and the camera looks at
    /// it.
    /// </summary>
    public GameObject CameraCenter;       //center point
    /// <summary>
    /// Target focus in CameraCenter's local space; Start seeds it from CameraCenter, and LateUpdate
    /// tweens toward it whenever it differs from _oriFocus.
    /// </summary>
    public Vector3  CameraFocus;        //focus point
    #endregion

    [Header("Values")]
    public float    CameraDistance = 4.85f;         //distance between main Camera and doll
    public float    CameraHeight = 2.1f;            //camera's height
    /// <summary>
    /// Orbit angle in degrees around the doll, measured in the XZ plane; LateUpdate turns it into
    /// the camera's x and z offsets.
    /// </summary>
    public float    CameraAngle = 180f;            //camera's angle to Doll
    public float    CameraSpeed = 0.5f;            //camera's moving speed
    public float    CharacterSpeed = 3f;            //character's moving speed
    /// <summary>
    /// Target field of view; only moveCharacter(Vector3) writes it, resetting it to the value
    /// captured in Start.
    /// </summary>
    private float    FieldOfView = 90f;              //main Camera's field of view
    /// <summary>
    /// Fallback face texture name. Emotion replaces it with any requested name containing
    /// "face_eyespack", and the timed sequences return to it.
    /// </summary>
    public string   DefaultEmotion = "face_eyespack_001_m";

    /// <summary>
    /// NPC dolls ignore touch input and instead respawn themselves when too far from the main doll
    /// or when touched by another raised doll.
    /// </summary>
    public bool IsNPC = false;

    private Animator    _baseAnimation;         //doll's base animator
    private NDDollStateMachine _baseStateMachine;
    private Coroutine   _moveCoroutine;         //move coroutine
    private Coroutine   _rotateCoroutine;       //rotate coroutine
    private Coroutine   _cameraCoroutine;       //camera's coroutine
    private Coroutine   _focusCoroutine;        //focusing coroutine
    private Coroutine   _fovCoroutine;          //fov coroutine
    private Coroutine   _arrangeCoroutine;      //arrange character
    private Coroutine   _emotionCoroutine;      //emotion coroutine
    /// <summary>
    /// Set when an animator state picked a face directly; the next state exit resets the face to
    /// DefaultEmotion and clears it.
    /// </summary>
    private bool        _runAnim = false;
    private bool        _isRotate;
    /// <summary>
    /// The integer values are not used as angles; every switch below maps RIGHT to 90, LEFT to 270,
    /// FORWARD to 180 and BACK to 0 degrees.
    /// </summary>
    public enum LookAt
    {
        LEFT        = 1,
        RIGHT       = 3,
        FORWARD     = 0,
        BACK        = 2
    }
    /// <summary>
    /// Turning rotation off snaps the doll's local yaw back to _cacheAngle, undoing any touch-drag
    /// spin done while it was on.
    /// </summary>
    public bool IsRotate
    {
        get { return _isRotate; }
        set
        {
            if (!value)
            {
                transform.localRotation = Quaternion.Euler(new Vector3(0, _cacheAngle, 0));
            }
            _isRotate = value;
        }
    }
    public Animator BaseAnimator
    {
        get { return _baseAnimation; }
    }
    /// <summary>
    /// Updated as soon as a Look rotation starts, so repeating the same Look while it is still
    /// turning does nothing.
    /// </summary>
    private NDDoll.LookAt _curLook = LookAt.FORWARD;
    public NDDoll.LookAt CurLook
    {
        get { return _curLook;  }
    }

    /// <summary>
    /// Screen position of the last tap that hit the doll; Vector2.zero means no such tap, and drag
    /// rotation is then ignored.
    /// </summary>
    private Vector2 _lastTouchPos = Vector2.zero;

    #region cache values
    private float   _cacheAngle = 0;
    /// <summary>
    /// The _first* values hold the camera settings captured in Start; moveCharacter(Vector3)
    /// restores the targets to them.
    /// </summary>
    private float   _firstDistance;
    private float   _firstHeight;
    private Vector3 _firstFocus;
    private float   _firstFov;
    /// <summary>
    /// The _ori* values hold the target each tween was last started toward; LateUpdate compares the
    /// public targets against them to decide whether to start a new tween.
    /// </summary>
    private float   _oriDistance;
    private float   _oriHeight;
    private Vector3 _oriFocus;
    private float   _oriFov;
    /// <summary>
    /// The _cache* values are the live, interpolated camera values that LateUpdate actually
    /// applies.
    /// </summary>
    private float   _cacheDistance;
    private float   _cacheHeight;
    private Vector3 _cacheFocus;
    private float   _cacheFov;
    private Vector3 _cameraPos;
    /// <summary>
    /// Per-doll copy of the face material, so setting its texture does not change other renderers
    /// that share the original material.
    /// </summary>
    private Material _cacheFace;
    /// <summary>
    /// Bone lookups keyed by name only, whatever parent was searched; only found bones are stored,
    /// and StripCloth clears it after destroying cloned bones.
    /// </summary>
    private Dictionary<string, Transform> _cacheBone = new Dictionary<string, Transform>();
    #endregion

    /// <summary>
    /// Static, so every doll shares one emotion-texture table that is filled once by the first doll
    /// to wake.
    /// </summary>
    private static Dictionary<string, Texture> _faceTexture = null;
    protected override void Awake()
    {
        base.Awake();

        // Loads every Texture under the Resources path and keys it by asset name; if two textures
        // share a name, the later one wins.
        if (_faceTexture == null)
        {
            _faceTexture = new Dictionary<string, Texture>();
            var textures = Resources.LoadAll<Texture>("Doll/Textures/Emotion");
            foreach (var maps in textures)
            {
                _faceTexture[maps.name] = maps;
            }
        }
        var face_mesh = Face.GetComponent<SkinnedMeshRenderer>();
        // The material is instantiated before any Emotion call, so every SetTexture lands on this
        // doll's private copy.
        _cacheFace = Instantiate(face_mesh.material);
        face_mesh.material = _cacheFace;

        _baseAnimation = GetComponent<Animator>();
        if (_baseAnimation != null)
        {
            // The state-machine behaviour is optional; without it, onAnimStateEnter/Exit never run
            // and no animation-driven faces appear.
            _baseStateMachine = _baseAnimation.GetBehaviour<NDDollStateMachine>();
        }
        if (_baseStateMachine != null)
        {
            _baseStateMachine.OnAnimStateEnter += onAnimStateEnter;
            _baseStateMachine.OnAnimStateExit += onAnimStateExit;
        }
        // Applies DefaultEmotion immediately, so a missing DefaultEmotion key would fail here
        // during Awake.
        Emotion(DefaultEmotion);
    }

    protected override void Start()
    {
        base.Start();

        // The camera's x and z are recomputed every LateUpdate, so only y needs seeding here.
        _cameraPos = Vector3.zero;
        _cameraPos.y = CameraHeight;

        _cacheAngle = CameraAngle;
        // Setting the first, original and cache copies to the same value means LateUpdate sees no
        // difference and starts no tween on the first frame.
        _firstDistance = _oriDistance = _cacheDistance = CameraDistance;
        _firstHeight = _oriHeight = _cacheHeight = CameraHeight;
        _firstFov = _oriFov = _cacheFov = FieldOfView;
        _curLook = LookAt.FORWARD;

        if (CameraCenter != null)
        {
            // The focus is captured only when CameraCenter exists; otherwise the focus caches stay
            // Vector3.zero.
            _firstFocus = _oriFocus = _cacheFocus = CameraFocus = CameraCenter.transform.localPosition;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_baseStateMachine != null)
        {
            _baseStateMachine.OnAnimStateEnter -= onAnimStateEnter;
            _baseStateMachine.OnAnimStateExit -= onAnimStateExit;
        }
    }

    void OnDisable()
    {
        // Clears the handle left by a coroutine that can no longer finish, so TryEmotion is not
        // blocked forever once the doll is active again.
        _emotionCoroutine = null;
    }

    public void TryEmotion(string face_name, float time)
    {
        // Only starts a timed face when no other timed face is running, unlike Emotion(name,
        // time), which interrupts the current one.
        if (_emotionCoroutine == null)
        {
            Emotion(face_name, time);
        }
    }
    public void Emotion(string face_name, float time)
    {
        // Coroutines cannot start on an inactive object, so the request is dropped when the doll
        // is inactive.
        if (gameObject.activeSelf == false) return;
        if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
        _emotionCoroutine = StartCoroutine(changeEmotion(face_name, time));
    }
    public void Emotion(string face_name)
    {
        // Looks the name up in the shared texture table; an unknown name logs a warning and shows
        // DefaultEmotion's texture, and DefaultEmotion itself stays unchanged.
        if (Face == null) return;

        Texture p_texture;
        if (_faceTexture.TryGetValue(face_name, out p_texture) == false)
        {
            dLog.Warning("[NDDoll] Emotion not found. \n" + face_name);
            p_texture = _faceTexture[DefaultEmotion];
        }
        // Only "face_eyespack" textures become the resting face; emotion faces such as
        // "face_emotion_happy" are shown without changing it.
        if (face_name.Contains("face_eyespack")) DefaultEmotion = face_name;
        _cacheFace.SetTexture("_MainTex", p_texture);
    }

    public void StripCloth(Type type)
    {
        foreach (var part in GetComponentsInChildren<NDDollPart>())
        {
            // Parts whose name contains "base" are the doll's own body slots and are never
            // stripped.
            if (part.name.Contains("base")) continue;
            // Exact type match, so a subclass of the requested part type is not treated as that
            // type; only the first match found is removed.
            if (part.GetType() == type)
            {
                // A worn part may carry several NDDollPart components, one per slot it covers, so
                // each covered slot's base mesh is shown again.
                foreach (var inner in part.GetComponents<NDDollPart>())
                {
                    if (inner.GetType() == typeof(NDDollBody))
                        Body.GetComponent<SkinnedMeshRenderer>().enabled = true;
                    else if (inner.GetType() == typeof(NDDollHead))
                        Head.GetComponent<SkinnedMeshRenderer>().enabled = true;
                    else if (inner.GetType() == typeof(NDDollLegs))
                        Legs.GetComponent<SkinnedMeshRenderer>().enabled = true;
                    else if (inner.GetType() == typeof(NDDollHands))
                        Hands.GetComponent<SkinnedMeshRenderer>().enabled = true;
                    else if (inner.GetType() == typeof(NDDollFeet))
                        Feet.GetComponent<SkinnedMeshRenderer>().enabled = true;
                }

                // Destroys the bones that ChangeCloth cloned into the Bones hierarchy and recorded
                // on an NDDollInstance of this part.
                var instance = part.GetComponent<NDDollInstance>();
                if (instance != null)
                {
                    foreach (var bone in instance.CloneBones)
                        DestroyImmediate(bone.gameObject);
                }
                // Cached transforms may now point at destroyed bones, so the whole name cache is
                // dropped and rebuilt by later FindBone calls.
                _cacheBone.Clear();
                DestroyImmediate(part.gameObject);
                break;
            }
        }
    }

    public void ChangeCloth(NDCostume costume)
    {
        if (costume != null)
        {
            // The matching decrement is in notifyRefresh, which dresses the doll from the loaded
            // dAsset<GameObject>.
            ++RetainCount;
            costume.Costume.LoadAsync(this);
        }
    }

    public void ChangeCloth(NDDollPart part)
    {
        dLog.Debug("Change Cloth : " + part.name);
        GameObject go = part.gameObject;
        GameObject p_parent = null;
        // Picks the slot whose base mesh the new part sits under, by exact type; a part whose slot
        // field is null, or of any other type, leaves p_parent null and nothing is worn.
        if (part.GetType() == typeof(NDDollBody) && Body != null)
        {
            p_parent = Body.gameObject;
        }
        else if (part.GetType() == typeof(NDDollFeet) && Feet != null)
        {
            p_parent = Feet.gameObject;
        }
        else if (part.GetType() == typeof(NDDollHands) && Hands != null)
        {
            p_parent = Hands.gameObject;
        }
        else if (part.GetType() == typeof(NDDollHead) && Head != null)
        {
            p_parent = Head.gameObject;
        }
        else if (part.GetType() == typeof(NDDollLegs) && Legs != null)
        {
            p_parent = Legs.gameObject;
        }
        else if (part.GetType() == typeof(NDDollFace))
        {
            // Face parts only log a warning; faces change through Emotion's texture swap instead.
            dLog.Warning("Emotion is using Emotion");
        }
        
        // Every part type on the prefab first strips whatever that slot currently wears and hides
        // the slot's base mesh before the new copy is made.
        if (go != null && p_parent != null)
        {
            //stripe
            foreach (var inner in go.GetComponents<NDDollPart>())
            {
                // Removes the previously worn part of this type, which also shows its base mesh
                // again, before the next lines hide that mesh for the incoming part.
                StripCloth(inner.GetType());

                if (inner.GetType() == typeof(NDDollBody))
                    Body.GetComponent<SkinnedMeshRenderer>().enabled = false;
                else if (inner.GetType() == typeof(NDDollFeet))
                    Feet.GetComponent<SkinnedMeshRenderer>().enabled = false;
                else if (inner.GetType() == typeof(NDDollHands))
                    Hands.GetComponent<SkinnedMeshRenderer>().enabled = false;
                else if (inner.GetType() == typeof(NDDollHead))
                    Head.GetComponent<SkinnedMeshRenderer>().enabled = false;
                else if (inner.GetType() == typeof(NDDollLegs))
                    Legs.GetComponent<SkinnedMeshRenderer>().enabled = false;
            }
            //part instaniate
            go = Instantiate(go);
            // The copy takes the slot's layer and is parented without keeping world position, so
            // its local transform stays as authored in the prefab.
            go.layer = p_parent.layer;
            go.transform.SetParent(p_parent.transform, false);
            var toSMR = p_parent.GetComponent<SkinnedMeshRenderer>();
            toSMR.enabled = false;

            // Every renderer in the new part is rebound to the slot's root bone and to bones found
            // in the doll's own skeleton, so it animates with the doll.
            var root_bone = toSMR.rootBone;
            var doll_bones = go.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var smr in doll_bones)
            {
                // partial_bones keeps the renderer's bone order, which the mesh's bone weights
                // index into; newBoneList pairs a source bone with its clone for bones the
                // skeleton lacks.
                List<Transform> partial_bones = new List<Transform>();
                List<Pair<Transform,Transform>> newBoneList = new List<Pair<Transform, Transform>>();
                smr.gameObject.layer = p_parent.layer;
                foreach (var bone in smr.bones)
                {
                    // A bone already in the doll's skeleton with the same name is reused; only
                    // bones the skeleton lacks are cloned.
                    Transform newBone = FindBone(bone.name, Bones.transform);
                    if (newBone == null)
                    {
                        newBone = Instantiate(bone.gameObject).transform;
                        // Drops the last 7 characters, which is the "(Clone)" suffix Unity
                        // appends, so the clone keeps the source bone's name and later name
                        // lookups find it.
                        newBone.name = newBone.name.Substring(0, newBone.name.Length - 7);
                        var spring = newBone.GetComponent<SpringBone>();
                        // Strips the clone's children unless it is a SpringBone whose child
                        // transform has no children of its own.
                        if (spring == null || spring.child.childCount != 0)
                        {
                            for (int cc = newBone.childCount - 1; cc >= 0; --cc)
                                DestroyImmediate(newBone.GetChild(cc).gameObject);
                        }
                        // Spring colliders are remapped by name to colliders in the doll's
                        // skeleton; any collider not found there is dropped from the list.
                        if (spring != null)
                        {
                            var colls = new List<SpringCollider>();
                            for (int kk = 0; kk < spring.colliders.Count; ++kk)
                            {
                                var spring_collider = FindBone(spring.colliders[kk].name, Bones.transform);
                                if (spring_collider != null)
                                {
                                    colls.Add(spring_collider.GetComponent<SpringCollider>());
                                }
                            }
                            spring.colliders = colls;
                        }
                        newBoneList.Add(new Pair<Transform, Transform>(bone.transform, newBone));
                    }
                    partial_bones.Add(newBone);
                }
                // Replacing the whole array keeps the original index order, so bone weights still
                // match.
                smr.bones = partial_bones.ToArray();
                smr.rootBone = root_bone;
                
                if (newBoneList.Count > 0)
                {
                    var dollInst = smr.gameObject.AddComponent<NDDollInstance>();
                    // Each pass parents the first pending clone whose source parent's name is
                    // found in the skeleton, then restarts, because the list cannot change during
                    // a foreach. A clone whose parent is another pending clone gets placed once
                    // that parent has been attached.
                    while (newBoneList.Count > 0)
                    {
                        // A pass that removes nothing means the remaining clones have no findable
                        // parent, and they stay unparented.
                        int remaining = newBoneList.Count;
                        foreach (var newBone in newBoneList)
                        {
                            var p = FindBone(newBone.First.parent.name, Bones.transform);
                            if (p != null)
                            {
                                newBone.Second.SetParent(p, false);
                                newBoneList.Remove(newBone);
                                dollInst.CloneBones.Add(newBone.Second);
                                break;
                            }
                        }
                        if (remaining == newBoneList.Count) break;
                    }
                    // Prunes CloneBones down to clones whose parent is not itself a recorded
                    // clone, since destroying a top clone in StripCloth also destroys the clones
                    // beneath it.
                    if (dollInst.CloneBones.Count > 0)
                    {
                        while (true)
                        {
                            int count = 0;
                            for (int kk = 0; kk < dollInst.CloneBones.Count; ++kk)
                            {
                                ++count;
                                for (int mm = 0; mm < dollInst.CloneBones.Count; ++mm)
                                {
                                    if (dollInst.CloneBones[mm].parent.name == dollInst.CloneBones[kk].name)
                                    {
                                        dollInst.CloneBones.RemoveAt(mm);
                                        break;
                                    }
                                }
                            }

                            if (count == dollInst.CloneBones.Count)
                                break;
                        }
                    }
                }
            }
        }
    }

    public void SetAnimatorValue(string trigger, object value)
    {
        if (_baseAnimation == null) return;

        for (int i = 0; i < _baseAnimation.parameterCount; ++i)
        {
            // The parameter is only set if the Animator has one with that exact name; boxed values
            // other than int or bool are ignored.
            if (_baseAnimation.GetParameter(i).name == trigger)
            {
                if (value.GetType() == typeof(int))
                {
                    _baseAnimation.SetInteger(trigger, (int)value);
                }
                else if (value.GetType() == typeof(bool))
                {
                    _baseAnimation.SetBool(trigger, (bool)value);
                }
            }
        }
    }

    public Transform FindBone(string name, Transform parent)
    {
        Transform p_trans = null;
        // A cache hit returns the cached transform even if it lies outside the given parent.
        if (_cacheBone.TryGetValue(name, out p_trans) == false)
        {
            p_trans = parent.FindChildByName(name) as Transform;
            if (p_trans != null)
            {
                _cacheBone[name] = p_trans;
            }
        }
        return p_trans;
    }

    public void RunAnimation(string trigger, string param, object value)
    {
        if (_baseAnimation != null)
        {
            // A true "Lock" parameter blocks every request except one that sets "State".
            bool isLock = _baseAnimation.GetBool("Lock");
            // Setting "State" also sets Lock to State != 0, so value must be a boxed int. For
            // example, ("Move","State",1) locks and triggers Move, and a later
            // ("Touch","Action",5) is then ignored until ("Move","State",0) unlocks.
            if (param == "State")
            {
                isLock = false;
                _baseAnimation.SetBool("Lock", ((int)value != 0));
            }

            // The parameter is written before the trigger fires, so transitions taken on the
            // trigger already see the new value.
            if (isLock == false)
            {
                if (string.IsNullOrEmpty(param) == false)
                {
                    if (value.GetType() == typeof(int))
                    {
                        _baseAnimation.SetInteger(param, (int)value);
                    }
                    else if (value.GetType() == typeof(bool))
                    {
                        _baseAnimation.SetBool(param, (bool)value);
                    }
                }
                if (string.IsNullOrEmpty(trigger) == false)
                {
                    _baseAnimation.SetTrigger(trigger);
                }
            }
        }
    }

    public void Look(LookAt _lookAt, float speed = 0.4f)
    {
        // Restarts the turn from the current CameraAngle if one is in progress.
        if (_lookAt != _curLook)
        {
            if (_rotateCoroutine != null) StopCoroutine(_rotateCoroutine);
            _rotateCoroutine = StartCoroutine(rotateCamera(_lookAt, speed));
        }
    }

    void LateUpdate()
    {
        // Worked example: with CameraAngle 180 and distance 4.85, x = 4.85 * sin(180°) = 0 and z =
        // 4.85 * cos(180°) = -4.85, so the camera sits at (0, 2.1, -4.85). At 90° it sits at
        // (4.85, 2.1, 0).
        if (MainCamera != null && CameraCenter != null)
        {
            var focus = CameraCenter.transform as Transform;
            focus.localPosition = _cacheFocus;
            MainCamera.transform.LookAt(focus);

            _cameraPos.x = _cacheDistance * Mathf.Sin(CameraAngle * Mathf.Deg2Rad);
            _cameraPos.z = _cacheDistance * Mathf.Cos(CameraAngle * Mathf.Deg2Rad);
            _cameraPos.y = _cacheHeight;
            MainCamera.transform.localPosition = _cameraPos;
            MainCamera.fieldOfView = _cacheFov;

            // Each tween sets its _ori* value to the target right away, so one change in a target
            // starts exactly one tween instead of one per frame. A 0.01 tolerance is used for
            // distance and height.
            if (Mathf.Abs(_oriDistance - CameraDistance) > 0.01f || Mathf.Abs(_oriHeight - CameraHeight) > 0.01f)
            {
                if (_cameraCoroutine != null) StopCoroutine(_cameraCoroutine);
                _cameraCoroutine = StartCoroutine(moveCamera(CameraDistance, CameraHeight, CameraSpeed));
            }
            if (CameraFocus != _oriFocus)
            {
                if (_focusCoroutine != null) StopCoroutine(_focusCoroutine);
                _focusCoroutine = StartCoroutine(focusCamera(CameraFocus, CameraSpeed));
            }
            if (FieldOfView != _oriFov)
            {
                if (_fovCoroutine != null) StopCoroutine(_fovCoroutine);
                _fovCoroutine = StartCoroutine(fovCamera(FieldOfView, CameraSpeed));
            }
        }

        // Player dolls react to a single-finger touch, and only when the EventSystem has no
        // selected UI object.
        if (IsNPC == false)
        {
            if (MainCamera != null && Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    EventSystem eventSystem = EventSystem.current;
                    if (eventSystem != null && eventSystem.currentSelectedGameObject == null)
                    {
                        // Casts through every collider under the touch and acts only on hits
                        // against the doll's parent object.
                        Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit[] hitresults = Physics.RaycastAll(ray);

                        foreach (RaycastHit hit in hitresults)
                        {
                            if (hit.collider.gameObject == transform.parent.gameObject)
                            {
                                // Int Random.Range excludes its maximum, so more than 9 taps picks
                                // Action 2–4 and fewer picks Action 5–13. RunAnimation drops
                                // either one while Lock is set.
                                if (Input.GetTouch(0).tapCount > 9)
                                {
                                    RunAnimation("Touch", "Action", UnityEngine.Random.Range(2, 5));
                                }
                                else
                                {
                                    RunAnimation("Touch", "Action", UnityEngine.Random.Range(5, 14));
                                }
                                _lastTouchPos = Input.GetTouch(0).position;
                            }
                        }
                    }
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved && _isRotate == true)
                {
                    EventSystem eventSystem = EventSystem.current;
                    if (eventSystem != null && eventSystem.currentSelectedGameObject == null)
                    {
                        // Drag rotation turns the doll 10 degrees per moved frame, in the
                        // direction of the finger's horizontal movement. It only happens after a
                        // tap that hit the doll.
                        if (_lastTouchPos != Vector2.zero)
                        {
                            if (Input.GetTouch(0).deltaPosition.x < 0)
                            {
                                transform.Rotate(Vector3.up, 10f);
                            }
                            else if (Input.GetTouch(0).deltaPosition.x > 0)
                            {
                                transform.Rotate(Vector3.down, 10f);
                            }
                        }
                    }
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    EventSystem eventSystem = EventSystem.current;
                    if (eventSystem != null && eventSystem.currentSelectedGameObject == null)
                    {
                        // Ending the touch clears the tap marker, so a later drag that did not
                        // start on the doll cannot rotate it.
                        _lastTouchPos = Vector2.zero;
                    }
                }
            }
        }
        else
        {
            // An NPC that is not already respawning and is more than 30 units from the main doll
            // starts a respawn.
            if (_arrangeCoroutine == null)
            {
                var goal = NDDataManager<NDWorldManager>.Instance.MainDoll.transform.position;
                var dir = transform.position;
                var vector = (goal - dir).normalized;
                var distance = Vector3.Distance(goal, dir);
                if (distance > 30)
                {
                    if (_arrangeCoroutine != null) StopCoroutine(_arrangeCoroutine);
                    _arrangeCoroutine = StartCoroutine(arrangeCharacter());
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform != transform && IsNPC == true)
        {
            // Reacts only to another NDDoll whose parent sits above y = 0; a respawning doll has
            // its parent at y = -5, so it causes no respawns.
            if (other.transform.parent.localPosition.y > 0 && other.GetComponent<NDDoll>() != null)
            {
                if (_arrangeCoroutine != null) StopCoroutine(_arrangeCoroutine);
                _arrangeCoroutine = StartCoroutine(arrangeCharacter());
            }
        }
    }

    #region BEHAVIOURS
    #region Move
    private IEnumerator moveCamera(float distance, float height, float speed)
    {
        float startTime = 0;
        // Tweens from the current live values, so an interrupted tween continues smoothly from
        // where it stopped.
        float oriDistance = _cacheDistance;
        float oriHeight = _cacheHeight;
        _oriDistance = CameraDistance;
        _oriHeight = CameraHeight;

        // Lerps over speed seconds using Time.smoothDeltaTime, then snaps to the current targets
        // rather than to the arguments, in case a target changed mid-tween.
        while (startTime < speed)
        {
            float dis = Mathf.Lerp(oriDistance, distance, startTime / speed);
            _cacheDistance = dis;
            float hei = Mathf.Lerp(oriHeight, height, startTime / speed);
            _cacheHeight = hei;
            startTime += Time.smoothDeltaTime;
            yield return null;
        }
        _cacheDistance = CameraDistance;
        _cacheHeight = CameraHeight;

        _cameraCoroutine = null;
    }
    private IEnumerator rotateCamera(LookAt look, float speed)
    {
        // Sets both the reported look and _cacheAngle at once; _cacheAngle is also the yaw that
        // Stop, IsRotate and moveCharacter restore on the doll.
        _curLook = look;
        float startTime = 0;
        // Lerps from the current angle without wrapping, so turning from LEFT (270) to BACK (0)
        // sweeps back through 180 instead of stepping 90 degrees forward.
        float startAngle = CameraAngle;

        switch (look)
        {
            case LookAt.RIGHT:
                _cacheAngle = 90;
                break;
            case LookAt.LEFT:
                _cacheAngle = 270;
                break;
            case LookAt.FORWARD:
                _cacheAngle = 180;
                break;
            case LookAt.BACK:
                _cacheAngle = 0;
                break;
        }
        while (startTime < speed)
        {
            CameraAngle = Mathf.Lerp(startAngle, _cacheAngle, startTime / speed);
            startTime += Time.smoothDeltaTime;
            yield return null;
        }
        CameraAngle = _cacheAngle;

        _rotateCoroutine = null;
    }
    public void Stand(LookAt lookAt, Vector3 location)
    {
        float angle = 180;
        switch (lookAt)
        {
            case LookAt.RIGHT:
                angle = 90;
                break;
            case LookAt.LEFT:
                angle = 270;
                break;
            case LookAt.FORWARD:
                angle = 180;
                break;
            case LookAt.BACK:
                angle = 0;
                break;
        }

        // Sets the orbit angle instantly with no tween and leaves _cacheAngle and CurLook
        // unchanged.
        CameraAngle = angle;
        // Positions are applied to the parent, which is the object the move and respawn code
        // translate; the doll itself only gets its local yaw reset.
        transform.parent.transform.position = location;
        transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
    }
    public void Move(Vector3 location, Action<NDDoll> action = null)
    {
        if (_moveCoroutine != null) StopCoroutine(_moveCoroutine);
        _moveCoroutine = StartCoroutine(moveCharacter(location, action));
    }
    public void Move(LookAt look)
    {
        if (_moveCoroutine != null) StopCoroutine(_moveCoroutine);
        _moveCoroutine = StartCoroutine(moveCharacter(look));
    }
    public void Stop()
    {
        if (_moveCoroutine != null) StopCoroutine(_moveCoroutine);

        // Faces the doll back toward _cacheAngle and sets State 0, which also clears the animation
        // Lock.
        transform.localRotation = Quaternion.Euler(new Vector3(0, _cacheAngle, 0));
        RunAnimation("Move", "State", 0);
        _moveCoroutine = null;
    }

    private IEnumerator moveCharacter(Vector3 location, Action<NDDoll> action)
    {
        //focus doll : focus on doll
        CameraFocus = _firstFocus;
        // Resets the camera targets to the Start values, which LateUpdate then tweens toward.
        CameraDistance = _firstDistance;
        CameraHeight = _firstHeight;
        FieldOfView = _firstFov;

        // Turns the doll toward the destination; State is 1 when the stage pair's two values
        // differ and 2 when they match.
        var dir = (location - transform.position).normalized;
        var rot = Quaternion.LookRotation(dir);
        transform.localRotation = rot;
        var curStage = NDApplication.Instance.CurrentStage;
        RunAnimation("Move", "State", curStage.First != curStage.Second ? 1 : 2);

        var parent = transform.parent as Transform;
        var myPos = parent.transform.position;
        var distance = Vector3.Distance(location, myPos);
        float startTime = 0;
        // Travel time is 0.6 seconds per unit; for example, 5 units takes 3 seconds. A zero
        // distance skips the loop and snaps at once.
        float speed = 0.6f * distance;
        Vector3 curPos = myPos;
        while (startTime < speed)
        {
            var lerp = Vector3.Lerp(myPos, location, startTime / speed);
            parent.transform.position = lerp;
            startTime += Time.smoothDeltaTime;
            yield return null;
        }
        parent.transform.position = location;
        // The callback runs after the handle is cleared, so it may start another Move right away.
        transform.localRotation = Quaternion.Euler(new Vector3(0, _cacheAngle, 0));
        RunAnimation("Move", "State", 0);

        _moveCoroutine = null;
        if (action != null) action(this);
    }
    private IEnumerator moveCharacter(LookAt look)
    {
        float speed = CharacterSpeed;
        // Walks along the parent's local back axis, or its forward axis for BACK, after turning
        // the parent to the matching angle.
        Vector3 dir = Vector3.back;
        if (look == LookAt.BACK) dir = Vector3.forward;

        float angle = 180;
        switch (look)
        {
            case LookAt.RIGHT:
                angle = 90;
                break;
            case LookAt.LEFT:
                angle = 270;
                break;
            case LookAt.FORWARD:
                angle = 180;
                break;
            case LookAt.BACK:
                angle = 0;
                break;
        }
        var parent = transform.parent as Transform;
        parent.transform.localRotation = Quaternion.Euler(new Vector3(0, angle, 0));

        var curStage = NDApplication.Instance.CurrentStage;
        RunAnimation("Move", "State", curStage.First != curStage.Second ? 1 : 2);

        // This coroutine never ends by itself; only Stop, another Move or ArrangeCharacter stops
        // it. The walk only advances while the UI layer is current.
        while (true)
        {
            if (NDApplication.Instance.CurrentLayer == NDUIManager.Layer.UI)
            {
                parent.transform.Translate(dir * Time.smoothDeltaTime * CharacterSpeed);
            }
            yield return null;
        }
    }

    private IEnumerator focusCamera(Vector3 newPos, float speed)
    {
        float startTime = 0;
        // Starts from the live focus and records the target as handled before the first frame.
        Vector3 oriFocus = _cacheFocus;
        _oriFocus = CameraFocus;

        while (startTime < speed)
        {
            _cacheFocus = Vector3.Lerp(oriFocus, newPos, startTime / speed);
            startTime += Time.smoothDeltaTime;
            yield return null;
        }
        // Snaps to the current CameraFocus rather than newPos, in case the target changed during
        // the tween.
        _cacheFocus = CameraFocus;

        _focusCoroutine = null;
    }
    private IEnumerator fovCamera(float newFov, float speed)
    {
        float startTime = 0;
        float oriFov = _cacheFov;
        // Same pattern as the other tweens: it starts from the live value, marks the target as
        // handled, then snaps to FieldOfView at the end.
        _oriFov = FieldOfView;

        while (startTime < speed)
        {
            _cacheFov = Mathf.Lerp(oriFov, newFov, startTime / speed);
            startTime += Time.smoothDeltaTime;
            yield return null;
        }
        _cacheFov = FieldOfView;

        _fovCoroutine = null;
    }
    #endregion
    #region ArrangedCharacter
    public void ArrangeCharacter()
    {
        // Switches the doll to NPC mode permanently and cancels any move before it respawns.
        IsNPC = true;
        if (_moveCoroutine != null)
        {
            StopCoroutine(_moveCoroutine);
            _moveCoroutine = null;
        }
        if (_arrangeCoroutine != null) StopCoroutine(_arrangeCoroutine);
        _arrangeCoroutine = StartCoroutine(arrangeCharacter());
    }
    private IEnumerator arrangeCharacter()
    {
        // Hides the doll below the floor, which also marks it for OnTriggerEnter checks, for a
        // random wait of 2–5 seconds.
        transform.parent.localPosition = new Vector3(0, -5, 0);

        yield return new WaitForSeconds(UnityEngine.Random.Range(2.0f, 5.0f));

        var respawn = NDDataManager<NDWorldManager>.Instance.RespawnPosition;
        var trans = respawn[UnityEngine.Random.Range(0, respawn.Length)] as Transform;
        // The respawn point's local x becomes the z offset, with its sign chosen by whether the
        // point's parent is turned past 180 degrees.
        var pos = new Vector3(0, 0, trans.parent.localRotation.eulerAngles.y > 180 ? trans.localPosition.x : -trans.localPosition.x);
        // Adds up local positions up the hierarchy until it reaches a transform whose name
        // contains "WorldManager", which gives the position in that object's space.
        while (trans.name.Contains("WorldManager") == false)
        {
            pos += trans.localPosition;
            trans = trans.parent;
        }

        var parent = transform.parent as Transform;
        // Reparents under the world manager without keeping world position, so the summed local
        // position applies directly.
        parent.SetParent(NDDataManager<NDWorldManager>.Instance.transform, false);
        parent.localPosition = pos;
        var dir = (parent.position - MainCamera.transform.position).normalized;
        // Walks away from the camera side the doll appeared on: LEFT if it is left of the camera
        // in world x, otherwise RIGHT.
        if (dir.x < 0) Move(LookAt.LEFT);
        else Move(LookAt.RIGHT);
        // The handle is cleared last, so LateUpdate's distance check can start the next respawn
        // only after this one finishes.
        _arrangeCoroutine = null;
    }
    #endregion
    #endregion
    protected override void notifyRefresh(object source)
    {
        // Only GameObject assets are worn; RetainCount is decremented for any source, which pairs
        // it with ChangeCloth(NDCostume).
        if (source != null && source.GetType() == typeof(dAsset<GameObject>))
        {
            dAsset<GameObject> asset = source as dAsset<GameObject>;
            var prefab = asset.Bundle;
            if (prefab != null)
            {
                // Starts from the first NDDollPart anywhere in the prefab, then lets any
                // NDDollPart on a direct child replace it, so the last one found wins.
                var part = prefab.GetComponentInChildren<NDDollPart>();
                foreach (var child in prefab.transform)
                {
                    var childChild = (child as Transform).gameObject;
                    var childComps = childChild.GetComponents<MonoBehaviour>();
                    foreach (var childComp in childComps)
                    {
                        part = childComp as NDDollPart ?? part;
                    }
                }
                ChangeCloth(part);
            }
        }
        --RetainCount;
    }

    void onAnimStateEnter(Animator animator, AnimatorStateInfo stateInfo)
    {
        // Matches the state's full path hash against hashes of named states. Some states set a
        // face directly and set _runAnim so the next state exit restores the default. Others start
        // a timed face sequence that replaces any running one.
        if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Touch Action.306_hand_gesture_yelling_1"))
        {
            Emotion("face_emotion_angry");
            _runAnim = true;
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Touch Action.309_hand_gesture_backoff"))
        {
            if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
            _emotionCoroutine = StartCoroutine(changeEmotion("backoff", 2.0f));
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Idle.314_hand_gesture_stretching_2"))
        {
            if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
            _emotionCoroutine = StartCoroutine(changeEmotion("stretching2", 2.0f));
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Touch Action.411_body_gesture_dance_running_man"))
        {
            if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
            _emotionCoroutine = StartCoroutine(changeEmotion("running", 2.0f));
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Idle.403_body_gesture_bored_1"))
        {
            if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
            _emotionCoroutine = StartCoroutine(changeEmotion("bored", 2.0f));
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Touch Action.409_body_gesture_dance_hokey_pokey"))
        {
            if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
            _emotionCoroutine = StartCoroutine(changeEmotion("hokeypokey", 2.0f));
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Chance Cloth.427_body_gesture_spin"))
        {
            Emotion("face_emotion_happy");
            _runAnim = true;
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Touch Action.407_body_gesture_dance_chicken"))
        {
            Emotion("face_emotion_happy");
            _runAnim = true;
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Idle.313_hand_gesture_stretching_1"))
        {
            if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
            _emotionCoroutine = StartCoroutine(changeEmotion("stretching1", 2.0f));
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Touch Action.413_body_gesture_dance_excited"))
        {
            if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
            _emotionCoroutine = StartCoroutine(changeEmotion("excited", 2.0f));
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Touch Action.205_head_gesture_annoyed"))
        {
            Emotion("face_emotion_impassivity");
            _runAnim = true;
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Touch Action.410_body_gesture_dance_innout") ||
            stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Change Cloth.410_body_gesture_dance_innout") ||
            stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Change Cloth.311_hand_gesture_waving"))
        {
            Emotion("face_emotion_smile");
            _runAnim = true;
        }
    }
    private IEnumerator changeEmotion(string anim, float time = 2.0f)
    {
        // Each named sequence waits and swaps faces at fixed offsets, then returns to
        // DefaultEmotion. The handle is cleared only when the whole sequence ends.
        if (anim == "backoff")
        {
            Emotion("face_emotion_badtaste");
            yield return new WaitForSeconds(2.2f);
            Emotion(DefaultEmotion);
        }
        else if (anim == "stretching2")
        {
            yield return new WaitForSeconds(1.15f);
            Emotion("face_emotion_happy");
            yield return new WaitForSeconds(3.9f);
            Emotion(DefaultEmotion);
        }
        else if (anim == "running")
        {
            yield return new WaitForSeconds(2.1f);
            Emotion("face_emotion_happy");
            yield return new WaitForSeconds(5.2f);
            Emotion(DefaultEmotion);
        }
        else if (anim == "bored")
        {
            yield return new WaitForSeconds(3.3f);
            Emotion("face_emotion_smile");
            yield return new WaitForSeconds(2.0f);
            Emotion(DefaultEmotion);
            yield return new WaitForSeconds(-0.6f);
            Emotion("face_emotion_happy");
        }
        //409_body_gesture_dance_hokey_pokey
        else if (anim == "hokeypokey")
        {
            yield return new WaitForSeconds(4.3f);
            Emotion("face_emotion_happy");
            yield return new WaitForSeconds(1.74f);
            Emotion(DefaultEmotion);
            yield return new WaitForSeconds(-1.24f);
            Emotion("face_emotion_smile");
        }
        else if (anim == "stretching1")
        {
            Emotion("face_emotion_smile");
            yield return new WaitForSeconds(2.1f);
            Emotion(DefaultEmotion);
        }
        else if (anim == "excited")
        {
            Emotion("face_emotion_happy");
            yield return new WaitForSeconds(4.15f);
            Emotion(DefaultEmotion);
        }
        else
        {
            // Any other name is shown as a face for time seconds and then reset; for example,
            // ("face_emotion_happy", 3) shows happy for 3 seconds.
            Emotion(anim);
            yield return new WaitForSeconds(time);
            Emotion(DefaultEmotion);
        }

        _emotionCoroutine = null;
    }
    void onAnimStateExit(Animator animator, AnimatorStateInfo stateInfo)
    {
        // Restores the default face when the next state exits, whichever state that is.
        if (_runAnim == true)
        {
            Emotion(DefaultEmotion);
            _runAnim = false;
        }
    }
}
