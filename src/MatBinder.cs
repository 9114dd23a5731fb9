/*
 * Component that assigns a material from ObjectCache to its object's renderer. It uses either the
 * shared object, or one made by CreateObject that is kept in clone and freed in OnDestroy. The
 * static Decorate overloads add at most one binder per object and bind only when they add it.
 */
using UnityEngine;

public class MatBinder : DecorateBehaviour
{
    private Material clone = null;

	public static MatBinder Decorate(GameObject owner, string matFullName, bool isShared = true)
    {
		MatBinder v = owner.GetComponent<MatBinder>();
		// An existing binder is returned unchanged; matFullName and isShared are not applied to
		// it.
		if(v != null) return v;

        v = DecorateBehaviour.Decorate<MatBinder>(owner);
        // Shared binding sets sharedMaterial and leaves clone null. Otherwise the created material
        // goes to renderer.material and is tracked in clone.
        if (isShared)
        {
            v.BindShared(matFullName);
        }
        else
        {
            v.Bind(matFullName);
        }
		return v;
	}

    public static MatBinder Decorate(GameObject owner, string matFullname, string texFullName)
    {
        MatBinder v = owner.GetComponent<MatBinder>();
        if (v != null)
        {
            Debug.LogWarning("GameObject " + owner.name + " has been attached a MatBinder.");
            return v;
        }

        v = DecorateBehaviour.Decorate<MatBinder>(owner);
        v.BindWithTex(matFullname, texFullName);
        return v;
    }

    void BindShared(string matFullName)
    {
        Material mat = SingletonBehaviour<ObjectCache>.instance.SharedObject(matFullName) as Material;
        if (mat != null)
        {
            this.gameObject.renderer.sharedMaterial = mat;
        }        
    }

    void Bind(string matFullName)
    {
        // A binder holds one created material only, so a second bind logs and keeps the first.
        if (clone != null)
        {
            Debug.LogError("material has been binded.");
            return;
        }
        
        clone = SingletonBehaviour<ObjectCache>.instance.CreateObject(matFullName, false) as Material;
        if (clone != null)
        {
            this.gameObject.renderer.material = clone;
        }        
    }

    void BindWithTex(string matFullName, string texFullName)
    {
        if (clone != null)
        {
            Debug.LogError("material has been binded.");
            return;
        }

        clone = SingletonBehaviour<ObjectCache>.instance.CreateObject(matFullName, false) as Material;
        if (clone != null)
        {
            // The texture is looked up as a shared object and set on clone before clone is
            // assigned; a failed lookup leaves mainTexture null.
            clone.mainTexture = SingletonBehaviour<ObjectCache>.instance.SharedObject(texFullName) as Texture2D;
            this.gameObject.renderer.material = clone;
        }
    }

    protected override void OnDestroy()
    {
        // Only clone is freed here, not a shared material.
        LocalUtils.Utils.Free(clone);
        base.OnDestroy();
    }

    /// <summary>
    /// Null when the binder was bound shared or when creation failed.
    /// </summary>
    public Material cloned
    {
        get { return clone; }
    }
}
