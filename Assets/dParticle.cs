/*
 * On Start, puts the particle renderer on the named sorting layer and adds RenderQueue to its
 * material's queue. It falls back to the legacy ParticleRenderer when there is no ParticleSystem.
 */
using UnityEngine;

public class dParticle : MonoBehaviour
{
    public string LayerName;
    public int RenderQueue;

    void Start()
    {
        Renderer renderer = null;
        if (GetComponent<ParticleSystem>() != null)
        {
            renderer = GetComponent<ParticleSystem>().GetComponent<Renderer>();
        }
        else
        {
			renderer = GetComponent<ParticleRenderer>();
        }

        if (renderer != null)
        {
            renderer.sortingLayerName = LayerName;
            renderer.material.renderQueue += RenderQueue;
        }
    }
}
