/*
 * Changes an NPC doll's expression by swapping the main texture on a private copy of the face
 * material. A timed expression reverts to DefaultEmotion when it ends, and the Animator is cached
 * in Awake.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ストーリー・ミニゲームのNPCドール：表情とAnimator（着せ替えはしない）
/// </summary>
public class NDDollNPC : MonoBehaviour
{
    public NDDollFace Face;
    public string DefaultEmotion = "face_eyespack_001_m";

    private Animator _baseAnimation;
    private Material _cacheFace;
    private Coroutine _emotionCoroutine;

    public Animator BaseAnimator
    {
        get { return _baseAnimation; }
    }

    void Awake()
    {
        _baseAnimation = GetComponent<Animator>();
        var face_mesh = Face != null ? Face.GetComponent<SkinnedMeshRenderer>() : null;
        if (face_mesh != null)
        {
            // The copy keeps texture swaps from reaching other renderers that share the original
            // material.
            _cacheFace = Instantiate(face_mesh.material);
            face_mesh.material = _cacheFace;
        }
    }

    void OnDisable()
    {
        // Deactivating the object stops its coroutines, so clearing the handle keeps TryEmotion
        // from being blocked afterwards.
        _emotionCoroutine = null;
    }

    /// <summary>
    /// Does nothing while a timed expression is running, so it never cuts one short.
    /// </summary>
    public void TryEmotion(string face_name, float time)
    {
        if (_emotionCoroutine == null)
            Emotion(face_name, time);
    }

    public void Emotion(string face_name, float time)
    {
        if (gameObject.activeSelf == false) return;
        // Stopping the earlier coroutine first keeps its timer from resetting the new face early.
        if (_emotionCoroutine != null) StopCoroutine(_emotionCoroutine);
        _emotionCoroutine = StartCoroutine(changeEmotion(face_name, time));
    }

    public void Emotion(string face_name)
    {
        if (_cacheFace == null) return;
        _cacheFace.SetTexture("_MainTex", Resources.Load<Texture>("Doll/Textures/Emotion/" + face_name));
    }

    private IEnumerator changeEmotion(string face_name, float time)
    {
        Emotion(face_name);
        yield return new WaitForSeconds(time);
        Emotion(DefaultEmotion);
        _emotionCoroutine = null;
    }
}
