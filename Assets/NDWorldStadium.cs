/*
 * Fireworks for the last stage of a set. WorkFire turns on when the current stage equals the stage
 * count. While it is on, Update keeps FireworkCount firework coroutines running. _cur counts the
 * live ones: each coroutine raises it first and lowers it after its effect is destroyed.
 */
using UnityEngine;
using System.Collections;

public class NDWorldStadium : NDWorld
{
    [Space(10)]
    public GameObject[] Firework;
    public AudioClip Sound;

    public int FireworkCount = 5;
    public float FireworkStart = 2.0f;
    public float FireworkEnd = 6.0f;
    [Space(10)]
    public bool WorkFire;

    int _cur = 0;
    int _effCnt = 0;

    AudioSource _source;

    void Start()
    {
        var stage = NDApplication.Instance.CurrentStage;

        WorkFire = stage.First == stage.Second;
    }

    void Update()
    {
        if (WorkFire == true)
        {
            // The loop ends because firework() raises _cur before its first yield, within the
            // StartCoroutine call.
            while (_cur < FireworkCount)
            {
                StartCoroutine(firework());
            }
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    IEnumerator firework()
    {
        _cur++;

        if (_source == null)
        {
            _source = FindObjectOfType<AudioSource>();
        }

        float sec = Random.Range(FireworkStart, FireworkEnd);
        // _effCnt cycles from 0 to 4, so the sound plays for one firework in five, and only when
        // the delay is longer than the clip. The wait is split so the sound ends as the firework
        // appears: a 5 s delay with a 2 s clip waits 3 s, plays, then waits 2 s.
        if (sec > Sound.length)
        {
            if (_effCnt == 0)
            {
                yield return new WaitForSeconds(sec - Sound.length);

                _source.PlayOneShot(Sound);

                sec = Sound.length;
            }

            _effCnt++;

            if (_effCnt > 4)
            {
                _effCnt = 0;
            }
        }

        yield return new WaitForSeconds(sec);

        GameObject firework = Instantiate(Firework[Random.Range(0, Firework.Length)])as GameObject;
        firework.transform.SetParent(this.transform, false);

        // Random offset inside an 80 x 30 x 30 box, shifted by a fixed center.
        Vector3 pos = new Vector3(Random.Range(-40.0f, 40.0f), Random.Range(-15.0f, 15.0f), Random.Range(-15.0f, 15.0f));
        pos.x -= 0.9f;
        pos.y -= 19.8f;
        pos.z += 65.3f;

        firework.transform.localPosition = pos;

        ParticleSystem particle = firework.GetComponent<ParticleSystem>();
        particle.Emit(1);

        yield return new WaitForSeconds(3);
        Destroy(firework);

        _cur--;
    }
}
