/*
 * Loads a texture from the Resources path "DynamicTextures/" plus textureName onto the attached
 * renderer's material on Awake, then shows the renderer and removes this component.
 */
using UnityEngine;

[System.Serializable]
public class DynamicTexture
    : MonoBehaviour
{
    public string textureName;
    /// <summary>
    /// When true the texture goes on sharedMaterial and reaches every renderer using it; when
    /// false, material gives this renderer its own copy.
    /// </summary>
    public bool shared;

    public DynamicTexture()
    {
        textureName = "textureName";
    }

    public virtual void Awake()
    {
        Renderer myRenderer = (Renderer)gameObject.GetComponent("Renderer");
        if (Screen.width > 500)
        {
            if (shared)
            {
                myRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("DynamicTextures/" + textureName);
            }
            else
            {
                myRenderer.material.mainTexture = (Texture)Resources.Load("DynamicTextures/" + textureName);
            }
        }
        else
        {
            if (shared)
            {
                myRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("DynamicTextures/" + textureName);
            }
            else
            {
                myRenderer.material.mainTexture = (Texture)Resources.Load("DynamicTextures/" + textureName);
            }
        }
        myRenderer.enabled = true;
        // Only this component is destroyed; the GameObject and its loaded texture remain.
        GameObject.Destroy(this);
    }
}
