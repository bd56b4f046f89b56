/*
 * Runs a story intro as one coroutine that activates five scene objects in turn and plays named
 * clips on the matching Animation entry. Scenes and DefaultAnimation need at least five entries
 * and BGMs at least two. Each step waits for the flag that NextAnimation sets, so each call moves
 * the sequence forward by one clip. At the end it loads the story scene if the game manager holds
 * a story; otherwise it sets the main world state and loads build index 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VacuumShaders.CurvedWorld;
using UnityEngine.SceneManagement;

public class NDStoryIntro : MonoBehaviour {
    public Animation[] DefaultAnimation;
    public GameObject[] Scenes;
    public AudioClip[] BGMs;
	public skybox _Skybox;
    public AudioSource Source;

    /// <summary>
    /// NextAnimation sets this flag and Start clears it after each wait. A call made before a wait
    /// begins is kept and ends that wait, but several calls between two polls move the sequence
    /// forward by only one step.
    /// </summary>
    private bool _trigger = false;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine. Every scene is hidden first, so only the
    /// scene activated next is visible.
    /// </summary>
    private IEnumerator Start() {
        foreach (GameObject scene in Scenes) {
            scene.SetActive(false);
        }
        _trigger = false;
        Source.clip = BGMs[0];
        Source.Play();
        Scenes[0].SetActive(true);
        CurvedWorld_Controller curved = Scenes[0].AddComponent<CurvedWorld_Controller>();
        // GameObject.Find only finds active objects, so this lookup must come after Scenes[0] is
        // activated.
        curved.pivotPoint = GameObject.Find("Scene_1/stadium002").transform;
        curved._V_CW_Bend_X = 1;
        curved._V_CW_Bias_X = 10;
        GameObject.Find("Scene_1/Camera 1").GetComponent<CurvedWorld_EagleEye>().fieldOfView = 60;
        yield return new WaitForEndOfFrame();
        DefaultAnimation[0].Play("intro_scene_1", PlayMode.StopAll);

        // This loop polls once per frame until the flag is set, then clears it; the same
        // wait-and-clear pattern separates every later clip.
        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        Scenes[0].SetActive(false);
        Scenes[1].SetActive(true);
        yield return new WaitForEndOfFrame();
        DefaultAnimation[1].Play("intro_scene_2_dance_pre1", PlayMode.StopAll);
        Source.clip = BGMs[1];
        Source.Play();
        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        DefaultAnimation[1].Play("intro_scene_2_dance_pre2", PlayMode.StopAll);
        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        DefaultAnimation[1].Play("intro_scene_2_dance_pre3", PlayMode.StopAll);

        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        DefaultAnimation[1].Play("intro_scene_2_dance_zoomout", PlayMode.StopAll);

        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        DefaultAnimation[1].Play("intro_scene_2_dance_sidecam", PlayMode.StopAll);

        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        DefaultAnimation[1].Play("intro_scene_2_dance_end01", PlayMode.StopAll);

        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        Scenes[1].SetActive(false);
        Scenes[2].SetActive(true);
        yield return new WaitForEndOfFrame();

        DefaultAnimation[2].Play("intro_scene_1_out", PlayMode.StopAll);
        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        // The first scene's bend controller is removed before Scene_4 gets its own.
        Destroy(curved);

        Scenes[2].SetActive(false);
        Scenes[3].SetActive(true);
        yield return new WaitForEndOfFrame();
        DefaultAnimation[3].Play("intro_scene_3_open_door", PlayMode.StopAll);

        while (!_trigger) {
            yield return null;
        }
        _trigger = false;

        DefaultAnimation[3].Play("intro_scene_3_look_door", PlayMode.StopAll);

        // The fade runs alongside the next wait: it starts two seconds after this line and reaches
        // full black 1.5 seconds later.
        Coroutine next = StartCoroutine(nextStep());

        while (!_trigger) {
            yield return null;
        }
        _trigger = false;

		yield return new WaitForSeconds (1);
		_Skybox.HueValue = 0.0f;
		_Skybox.SaturationValue = 0.0f;
		_Skybox.LightnessValue = 0.0f;


		// Stops the fade if it is still running, so it no longer writes to the overlay material
		// after the scene switch.
		StopCoroutine (next);
        Scenes[3].SetActive(false);
        Scenes[4].SetActive(true);
        curved = Scenes[4].AddComponent<CurvedWorld_Controller>();
        curved.pivotPoint = GameObject.Find("Scene_4/User").transform;
        curved._V_CW_Bend_X = -2.5f;
        curved._V_CW_Bend_Z = -20;
        curved._V_CW_Bias_Z = 2;
        yield return new WaitForEndOfFrame();
        // The logo is found while it is still active and kept in a local, because GameObject.Find
        // cannot reach it once hidden; it is shown again for the last clip.
        GameObject logo = GameObject.Find("Scene_4/logo");
        
        logo.SetActive(false);
        DefaultAnimation[4].Play("intro_scene_4_parkcam_pre", PlayMode.StopAll);
        while (!_trigger) {
            yield return null;
        }
        _trigger = false;

        DefaultAnimation[4].Play("intro_scene_4_parkcam01", PlayMode.StopAll);
        while (!_trigger) {
            yield return null;
        }
        _trigger = false;

        DefaultAnimation[4].Play("intro_scene_4_parkcam02", PlayMode.StopAll);
        // With worldPositionStays false, the animated object keeps its local transform and follows
        // Scene_4/User; it goes back under Scene_4 for the final clip.
        DefaultAnimation[4].transform.SetParent(GameObject.Find("Scene_4/User").transform, false);
        while (!_trigger) {
            yield return null;
        }
        _trigger = false;

        logo.SetActive(true);
        DefaultAnimation[4].Play("intro_scene_4_parkcam03", PlayMode.StopAll);
        DefaultAnimation[4].transform.SetParent(GameObject.Find("Scene_4").transform, false);
        while (!_trigger) {
            yield return null;
        }
        _trigger = false;
        dLog.Debug("START");
		if( NDGameManager.Instance.GameStory != null )
		{
   			dSceneManager.LoadScene( "NDStoryScene", LoadSceneMode.Single );
		}
		else
		{
			NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
			dSceneManager.LoadScene( 0, LoadSceneMode.Single );
		}
    }

    public void NextAnimation() {
        _trigger = true;
    }

    /// <summary>
    /// Waits two seconds, then raises the alpha of _Color on the black_out material from 0 toward 1
    /// over 1.5 seconds of frame time. For example, after 0.75 seconds the alpha is 0.5.
    /// </summary>
    private IEnumerator nextStep() {
        GameObject black = GameObject.Find("Scene_3/black_out");
        Material mat = black.GetComponent<MeshRenderer>().material;
        Color color = Color.black;
        yield return new WaitForSeconds(2);
        float time = 0;
        while (time < 1.5f) {
            time += Time.deltaTime;
            color.a = time / 1.5f;
            mat.SetColor("_Color", color);

            yield return null;
        }
    }
}
