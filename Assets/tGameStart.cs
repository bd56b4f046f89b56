using UnityEngine;
using UnityEngine.SceneManagement;

public class tGameStart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Clears singleton state left from a previous game before a new one loads.
        NDRGameDataManager.Instance.Release();
        NDRGameObjectManager.Instance.Release();
        NDRPreLoadNoteManager.Instance.Release();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void onGameStart()
    {
        dSceneManager.LoadScene("NDRGameLoading", LoadSceneMode.Single);
    }
}
