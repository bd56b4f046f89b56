/*
 * Wraps SceneManager loading. Every Single-mode load, synchronous or async, first empties
 * dView.ViewStack, so no entry outlives a full scene switch. Additive loads leave the map
 * untouched.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class dSceneManager {
	
	public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
	{
		if (mode == LoadSceneMode.Single)
		{
            Dictionary<Transform, Stack<Transform>> viewStack = dView.ViewStack;
            viewStack.Clear();
		}
		
        SceneManager.LoadScene(sceneBuildIndex, mode);
	}
	
	public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
	{
		if (mode == LoadSceneMode.Single)
		{
			Dictionary<Transform, Stack<Transform>> viewStack = dView.ViewStack;
			viewStack.Clear();
		}
		
        SceneManager.LoadScene(sceneName, mode);
	}

	public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
	{
		if (mode == LoadSceneMode.Single)
		{
			// For async loads the map is emptied at call time, while the old scene is still active
			// and before the new one finishes loading.
			Dictionary<Transform, Stack<Transform>> viewStack = dView.ViewStack;
			viewStack.Clear();
		}
		return SceneManager.LoadSceneAsync(sceneBuildIndex, mode);
	}
	
	public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
	{
        if (mode == LoadSceneMode.Single)
        {
            Dictionary<Transform, Stack<Transform>> viewStack = dView.ViewStack;
            viewStack.Clear();
        }
        return SceneManager.LoadSceneAsync(sceneName, mode);
	}
	
    /// <summary>
    /// Unloading a scene leaves the view stack as it is.
    /// </summary>
    public static void UnloadScene(string sceneName)
    {
        SceneManager.UnloadScene(sceneName);
    }
}
