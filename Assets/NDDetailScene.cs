/*
 * Runs a detail view that swaps the UI's doll camera for its own camera, points the curved-world
 * pivot at a mannequin, dresses the mannequin and lets the player spin it by touch. Start saves
 * the previous doll camera and pivot and OnDestroy puts them back, so the two work as a pair;
 * EnableCamera and DisableCamera repeat the same camera swap while the scene is alive. The costume
 * overload of Detail shows only the covered body parts, frames the camera, and picks a brand
 * background and grade texture. Update spins the mannequin slowly until a touch that hits a
 * collider is held, then turns it by swipes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VacuumShaders.CurvedWorld;

public class NDDetailScene : dComponent
{
    #region [Public Properties]
    public Camera       Detail_Camera;
    public NDDoll       Mannequin;
    public Renderer     Background;

    /// <summary>
    /// Indexed by brand in Detail: CASUAL, GORGEOUS, MODE, PREMIUM and STREET map to 0 through 4,
    /// so the array needs at least five entries.
    /// </summary>
    public Material[]   Brands;
    /// <summary>
    /// Indexed by costume grade minus one, so grade 1 uses element 0. A grade of 0, or one above
    /// the array length, throws.
    /// </summary>
    public Texture[]    Grades;
    #endregion

    #region [Private Properties]
    /// <summary>
    /// Set when a touch begins over a collider and cleared when it ends. While it is set, the idle
    /// spin in Update stops.
    /// </summary>
    private bool                        _isTouch;
    private Vector3                     _lastTouchPos;

    /// <summary>
    /// The doll camera that was active before this scene. It is kept so DisableCamera and OnDestroy
    /// can restore it.
    /// </summary>
    private Camera                      _dollCamera;

    private Transform                      _cachePivot;
    private CurvedWorld_Controller         _curved_controller;
    #endregion


    protected override void Start()
    {
        base.Start();

        _curved_controller = NDDataManager<NDWorldManager>.Instance.GetComponent<CurvedWorld_Controller>();
        _cachePivot = _curved_controller.pivotPoint;

        _dollCamera = NDUIManager.Instance.Doll_Camera;
        // The old camera is disabled before the shared reference is replaced, so the two cameras
        // do not both render.
        _dollCamera.enabled = false;
        NDUIManager.Instance.Doll_Camera = Detail_Camera;

        _curved_controller.pivotPoint = Mannequin.transform;
    }

    protected override void OnDestroy()
    {
        // Restoring only happens when Start captured a camera. Otherwise the UI manager's
        // reference is left alone.
        if (_dollCamera != null)
        {
            _dollCamera.enabled = true;
            NDUIManager.Instance.Doll_Camera = _dollCamera;
        }

        if (_cachePivot != null)
        {
            // _curved_controller is not checked separately because Start assigns it together with
            // _cachePivot.
            _curved_controller.pivotPoint = _cachePivot;
        }

        Detail_Camera   = null;
        Mannequin       = null;
        Background      = null;
        for (int i = 0; i < Brands.Length; ++i)
        {
            Brands[i] = null;
        }

        for (int i = 0; i < Grades.Length; ++i)
        {
            Grades[i] = null;
        }
    }

    /// <summary>
    /// EnableCamera relies on Start having run, because _dollCamera is used without a null check.
    /// </summary>
    public void EnableCamera()
    {
        _dollCamera.enabled = false;
        NDUIManager.Instance.Doll_Camera = Detail_Camera;

        Detail_Camera.gameObject.SetActive(true);
    }

    public void DisableCamera()
    {
        Detail_Camera.gameObject.SetActive(false);

        _dollCamera.enabled = true;
        NDUIManager.Instance.Doll_Camera = _dollCamera;
    }

    /// <summary>
    /// Activates the scene and places it at the origin. A null unit leaves the mannequin's current
    /// outfit as it is.
    /// </summary>
    public void Detail(NDUnit unit)
    {
        gameObject.SetActive(true);
        transform.position      = new Vector3(0f, 0f, 0f);

        if (unit != null)
        {
            NDInventoryManager.Instance.ChangeCostume(Mannequin, unit);
        }
    }

    public void Detail(NDCostume costume)
    {
        // Unlike the unit overload, this one moves the scene to y 100 without activating its
        // GameObject.
        transform.position      = new Vector3(0f, 100f, 0f);

        // All six parts are hidden first. The loop below turns back on only those that the
        // costume's parts call for.
        Mannequin.Head.gameObject.SetActive(false);
        Mannequin.Face.gameObject.SetActive(false);
        Mannequin.Body.gameObject.SetActive(false);
        Mannequin.Hands.gameObject.SetActive(false);
        Mannequin.Feet.gameObject.SetActive(false);
        Mannequin.Legs.gameObject.SetActive(false);

        bool                        _isHead     = false;
        var                         _part       = costume.Part;
        Vector3                     _pos        = Vector3.zero;
        for (int i = 0; i < _part.Count; ++i)
        {
            // HEAD shows only the head and face. TOP, BOTTOM, GLOVE and SHOES each show the same
            // four body parts together, so a costume with any one of them shows the full body.
            if (_part[i] == NDInventoryManager.PART.HEAD)
            {
                _isHead = true;
                Vector3         _center = Mannequin.Head.GetComponent<SkinnedMeshRenderer>().bounds.center;
                if (_pos == Vector3.zero)
                {
                    _pos = _center;
                }
                else
                {
                    _pos = (_pos + _center) / 2f;
                }
                Mannequin.Head.gameObject.SetActive(true);
                Mannequin.Face.gameObject.SetActive(true);
            }
            else if (_part[i] == NDInventoryManager.PART.TOP)
            {
                Vector3         _center = Mannequin.Body.GetComponent<SkinnedMeshRenderer>().bounds.center;
                if (_pos == Vector3.zero)
                {
                    _pos = _center;
                }
                else
                {
                    _pos = (_pos + _center) / 2f;
                }
                Mannequin.Body.gameObject.SetActive(true);
                Mannequin.Legs.gameObject.SetActive(true);
                Mannequin.Hands.gameObject.SetActive(true);
                Mannequin.Feet.gameObject.SetActive(true);
            }
            else if (_part[i] == NDInventoryManager.PART.BOTTOM)
            {
                Vector3         _center = Mannequin.Legs.GetComponent<SkinnedMeshRenderer>().bounds.center;
                if (_pos == Vector3.zero)
                {
                    _pos = _center;
                }
                else
                {
                    _pos = (_pos + _center) / 2f;
                }
                Mannequin.Body.gameObject.SetActive(true);
                Mannequin.Legs.gameObject.SetActive(true);
                Mannequin.Hands.gameObject.SetActive(true);
                Mannequin.Feet.gameObject.SetActive(true);
            }
            else if (_part[i] == NDInventoryManager.PART.GLOVE)
            {
                Vector3         _center = Mannequin.Hands.GetComponent<SkinnedMeshRenderer>().bounds.center;
                if (_pos == Vector3.zero)
                {
                    _pos = _center;
                }
                else
                {
                    _pos = (_pos + _center) / 2f;
                }
                Mannequin.Body.gameObject.SetActive(true);
                Mannequin.Legs.gameObject.SetActive(true);
                Mannequin.Hands.gameObject.SetActive(true);
                Mannequin.Feet.gameObject.SetActive(true);
            }
            else if (_part[i] == NDInventoryManager.PART.SHOES)
            {
                Vector3         _center = Mannequin.Feet.GetComponent<SkinnedMeshRenderer>().bounds.center;
                if (_pos == Vector3.zero)
                {
                    _pos = _center;
                }
                else
                {
                    _pos = (_pos + _center) / 2f;
                }
                Mannequin.Body.gameObject.SetActive(true);
                Mannequin.Legs.gameObject.SetActive(true);
                Mannequin.Hands.gameObject.SetActive(true);
                Mannequin.Feet.gameObject.SetActive(true);
            }
        }

        // The framing depends only on whether any part was HEAD. A head item puts the camera at
        // local height 2, anything else at 0.59, both at z -6.65.
        if (_isHead)
        {
            _pos.x = 0f;
            _pos.y = 2f;
            _pos.z = -6.65f;
        }
        else
        {
            _pos.x = 0f;
            _pos.y = 0.59f;
            _pos.z = -6.65f;
        }

        Detail_Camera.transform.localPosition = _pos;

        // ChangeCloth runs after visibility is set, so the costume is applied to the parts that
        // have been turned back on.
        Mannequin.ChangeCloth(costume);

        // Only the first brand picks the background. A brand outside these five cases keeps the
        // previous material.
        switch (costume.Brand.First)
        {
        case NDInventoryManager.BRAND.CASUAL:
            Background.material = Brands[0];
            break;
        case NDInventoryManager.BRAND.GORGEOUS:
            Background.material = Brands[1];
            break;
        case NDInventoryManager.BRAND.MODE:
            Background.material = Brands[2];
            break;
        case NDInventoryManager.BRAND.PREMIUM:
            Background.material = Brands[3];
            break;
        case NDInventoryManager.BRAND.STREET:
            Background.material = Brands[4];
            break;
        }

        // For example, a grade 3 costume puts Grades[2] into the background material's _MainTex.
        Background.material.SetTexture("_MainTex", Grades[costume.Grade - 1]);
    }

    private void Update()
    {
        // OnDestroy clears Background, so this check stops touch handling once the references are
        // released.
        if (Background == null)
        {
            return;
        }

        if (!_isTouch)
        {
            // Turns 2 degrees each frame, so the idle spin speed depends on the frame rate.
            Mannequin.transform.Rotate(Vector3.up, 2f);
        }

        // Only a single-finger touch is handled. Two or more fingers are ignored entirely.
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                EventSystem     _current    = EventSystem.current;
                if (_current != null)
                {
                    // A touch counts only when no UI element is selected, so taps on the UI do not
                    // start rotation.
                    if (_current.currentSelectedGameObject == null)
                    {
                        Ray         _ray = Detail_Camera.ScreenPointToRay(Input.GetTouch(0).position);
                        RaycastHit  _hit;
                        // Any collider under the touch starts a hold, not just the mannequin.
                        if (Physics.Raycast(_ray, out _hit))
                        {
                            _isTouch = true;
                        }
                    }
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                EventSystem     _current    = EventSystem.current;
                if (_current != null)
                {
                    if (_current.currentSelectedGameObject == null)
                    {
                        // Each moved frame turns a fixed 10 degrees whatever the swipe distance. A
                        // leftward swipe turns around up and a rightward swipe around down, the
                        // opposite direction.
                        if (Input.GetTouch(0).deltaPosition.x < 0f)
                        {
                            Mannequin.transform.Rotate(Vector3.up, 10f);
                        }
                        else if (Input.GetTouch(0).deltaPosition.x > 0f)
                        {
                            Mannequin.transform.Rotate(Vector3.down, 10f);
                        }
                    }
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                EventSystem _current = EventSystem.current;
                if (_current != null)
                {
                    // If a UI element is selected when the touch ends, _isTouch stays set and the
                    // idle spin does not resume.
                    if (_current.currentSelectedGameObject == null)
                    {
                        _isTouch = false;
                    }
                }
            }
        }
    }
}
