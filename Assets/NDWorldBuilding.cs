/*
 * Hides the renderers of this object's direct children while a collider named "Doll Camera" is
 * inside its trigger, and shows them again when it leaves. TurnLight moves the optional window
 * between the "World Environment" and "World" layers. The renderer list is filled only once, in
 * Start, so children added later are never toggled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Used for decorations in the maze.
/// </summary>
public class NDWorldBuilding : NDWorld
{
    public GameObject Window;

    private List<Renderer> _renderer = new List<Renderer>();

    private void Start()
    {
        // Only direct children count; grandchildren and this object's own renderer are skipped.
        for (var i = 0; i < transform.childCount; i++)
        {
            var artwork = transform.GetChild(i).GetComponent<Renderer>();
            if (artwork != null)
                _renderer.Add(artwork);
        }
    }

    /// <summary>
    /// Turn light on or off.
    /// </summary>
    public void TurnLight (Boolean isOn)
    {
        if (Window != null)
            Window.layer = LayerMask.NameToLayer((isOn ? "World Environment" : "World"));
    }

    private void OnEnable()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "Doll Camera")
        {
            foreach (var artwork in _renderer)
            {
                artwork.enabled = false;
            }
        }
    }
    private void OnTriggerExit (Collider other)
    {
        if (other.name == "Doll Camera")
        {
            foreach (var artwork in _renderer)
            {
                artwork.enabled = true;
            }
        }
    }
}
