using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class DynamicTexture
    : MonoBehaviour
{
    public string textureName;
    public bool shared;

    public DynamicTexture()
    {
        textureName = "textureName";
    }

    public virtual void Awake()
    {
        Renderer _renderer = null;
        _renderer = (Renderer)((Component)this).gameObject.GetComponent("Renderer");
        // Both branches load the same texture, so screen width currently has no effect on the
        // result.
        if (UnityEngine.Screen.width > 500)
        {
            // Setting sharedMaterial changes every renderer using that material; material gives
            // this object its own copy.
            if (shared)
            {
                _renderer.sharedMaterial.mainTexture = (Texture)UnityEngine.Resources.Load(RuntimeServices.op_Addition("DynamicTextures/", textureName));
            }
            else
            {
                _renderer.material.mainTexture = (Texture)UnityEngine.Resources.Load(RuntimeServices.op_Addition("DynamicTextures/", textureName));
            }
        }
        else
        {
            if (shared)
            {
                _renderer.sharedMaterial.mainTexture = (Texture)UnityEngine.Resources.Load(RuntimeServices.op_Addition("DynamicTextures/", textureName));
            }
            else
            {
                _renderer.material.mainTexture = (Texture)UnityEngine.Resources.Load(RuntimeServices.op_Addition("DynamicTextures/", textureName));
            }
        }
        // The renderer is only enabled after the texture is assigned.
        _renderer.enabled = true;
        // Removes only this component, so Awake does this work once per object.
        GameObject.Destroy(this);
    }

    public virtual void Main()
    {
    }
}
