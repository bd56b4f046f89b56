using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = dLog;

[Serializable]
public class NDStoryZone
{
    public GameObject Camera;
    public GameObject Zone;
}


/// <summary>
/// Manages the zones for the story player.
/// </summary>
public class NDStoryScene : MonoBehaviour
{
    /// <summary>
    /// Array of zones to be displayed.
    /// </summary>
    public NDStoryZone[] Zones;

    public Light WorldLight;

    // The camera (and it's zone) currently used.
    private NDStoryZone _curZone = null;

    // The doll (and its model) currently displayed.
    private GameObject _curDoll = null;

    // MY user doll.
    private GameObject _userDoll = null;

    // The doll animator controller.
    private RuntimeAnimatorController _ctrl;

    // The player user position.
    private Int32 _userPos = 0;



    /// <summary>
    /// Static so the texture set by LoadLevel outlives the single-mode load, which unloads the
    /// calling scene and its instances.
    /// </summary>
    static private RenderTexture _tex = null;
    public static void LoadLevel (Boolean blur, params Camera[] cameras)
    {
        // Grabs the screenshot.
        LoadLevel(dUtils.GetScreenShot(blur, cameras));
    }

    /// <summary>
    /// Loads this scene with the given RenderTexture.
    /// </summary>
    public static void LoadLevel (RenderTexture tex)
    {
        _tex = tex;
        dSceneManager.LoadScene("NDStoryScene", LoadSceneMode.Single);
    }


    // Returns the current camera.
    public Camera CurrentCamera { get { return _curZone.Camera.GetComponent<Camera>(); } }

    // Returns the current zone.
    public GameObject CurrentZone { get { return _curZone.Zone; } }

    // Returns the current doll.
    public GameObject CurrentDoll { get { return _curDoll; } }
    

    /// <summary>
    /// Setups the initial conditions.
    /// </summary>
    private void Start ()
    {
        // Turns off the doll zones.
        for (var i = 0; i < Zones.Length; i++)
        {
            var zone = Zones[i];
            // Only direct children are hidden. Dolls parented later in SetStage are added after
            // this, so they stay active.
            for (var j = 0; j < zone.Zone.transform.childCount; j++)
                zone.Zone.transform.GetChild(j).gameObject.SetActive(false);
        }

        // Both assets are loaded only here, so calling SetStage or Decision before Start leaves
        // the controller and user doll prefab null.
        _ctrl = Resources.Load<RuntimeAnimatorController>("Doll/Animations/story_anim");
        _userDoll = Resources.Load<GameObject>("Doll/Prefabs/1112_costume_base");
    }

    /// <summary>
    /// Instantiates the character into the scene.
    /// </summary>
    public void SetStage (NDStory.Dialogue dialogue)
    {
        // Clears the environment and character.
        if (_curZone != null)
            _curZone.Camera.SetActive(false);

        // Destroy is deferred to the end of the frame, so the old doll still exists alongside the
        // new one until then.
        if (_curDoll != null)
            Destroy(_curDoll);

        // Position is one-based: Position 1 selects Zones[0]. Zero or a value above Zones.Length
        // throws.
        var prop = dialogue.Prop;
        var character = dialogue.Doll;

        // Instantiates character and sets the environment.
        _curZone = Zones[prop.Position - 1];

        var gender = -1; // Defaults to none
        // A null Doll marks the player's own line. _userPos keeps its zone index so Decision can
        // return there.
        if (character == null)
        {
            // Instantiates the user character.
            _userPos = prop.Position - 1;

            _curDoll = Instantiate(_userDoll);
            gender = NDAccountManager.Instance.MainUser.MainUnit.IsFemale ? 1 : 0;

            var emotion = dialogue.Emotion;

            // Any emotion name containing "default" is swapped for this fixed face.
            if (emotion.Contains("default"))
                emotion = "face_eyespack_001_m";
            
            var doll = _curDoll.GetComponent<NDDoll>();
            
            NDInventoryManager.Instance.ChangeCostume(doll, NDAccountManager.Instance.MainUser.MainUnit);
            
            doll.Emotion(emotion);
        }
        else
        {
            // Instantiates the story character.
            gender = character.IsFemale ? 1 : 0;

            _curDoll = Instantiate(character.Prefab);
            _curDoll.GetComponent<NDDollNPC>().Emotion(dialogue.Emotion);
        }

        // With worldPositionStays false, the prefab's local offset is kept relative to the zone.
        _curDoll.transform.SetParent(_curZone.Zone.transform, false);
        _curDoll.transform.localRotation = Quaternion.identity;

        // Sets animation for the doll.
        var animator = _curDoll.GetComponent<Animator>();
        // The controller must be assigned before its parameters and triggers are set. Gender_Story
        // gets 1 for female and 0 for male.
        animator.runtimeAnimatorController = _ctrl;
        animator.SetInteger("Gender_Story", gender);
        animator.SetTrigger(dialogue.Anim);

        _curZone.Camera.SetActive(true);
    }


    /// <summary>
    /// User has completed the choices. Shows the user doll thinking.
    /// </summary>
    public void Decision()
    {
        // Just changes the user doll's emotion.
        var doll = _curDoll.GetComponent<NDDoll>();
        // No NDDoll means the current doll is an NPC. It is replaced by the user doll in the zone
        // of the last user line, or Zones[0] if there was none.
        if (doll == null)
        {
            // Cleans the current zone.
            if (_curZone != null)
                _curZone.Camera.SetActive(false);
            if (_curDoll != null)
                Destroy(_curDoll);

            _curZone = Zones[_userPos];
            _curDoll = Instantiate(_userDoll);

            _curDoll.transform.SetParent(_curZone.Zone.transform, false);
            _curDoll.transform.localRotation = Quaternion.identity;

            doll = _curDoll.GetComponent<NDDoll>();
            _curZone.Camera.SetActive(true);
        }

        NDInventoryManager.Instance.ChangeCostume(doll, NDAccountManager.Instance.MainUser.MainUnit);

        var animator = _curDoll.GetComponent<Animator>();
        animator.runtimeAnimatorController = _ctrl;
        animator.SetTrigger("202_head_gesture_thinking_yes");
        doll.Emotion("default");
    }
}
