using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// There are materials that can be shared amount different surface renderers instead of creating new copies for each one.
/// Materials are stored by key.
/// </summary>
public class SharedMaterialsLibrary
{
    /// <summary>
    /// Always throws, so the class is used only through its static members.
    /// </summary>
    public SharedMaterialsLibrary()
    {
        // Empty, pure static staff
        throw new Exception("Can't create the instance of this class");
    }

    private static Dictionary<string, Material> _sharedMaterials;
    static Dictionary<string, Material> sharedMaterials
    {
        get
        {
            // The dictionary is created on first use, so lookups work before anything is shared.
            if (_sharedMaterials == null)
            {
                _sharedMaterials = new Dictionary<string, Material>();
            }
            return _sharedMaterials;
        }
    }

    public static Material GetMaterial(string inKey)
    {
        if (sharedMaterials.ContainsKey(inKey))
        {
            return sharedMaterials[inKey];
        }

        // An unknown key gives null rather than throwing, so callers must check the result.
        return null;
    }

    public static void ShareMaterial(string inKey, Material inMaterial)
    {
        // A repeated key replaces the stored material, but materials already handed out by
        // GetMaterial stay as they were.
        if (sharedMaterials.ContainsKey(inKey))
        {
            sharedMaterials[inKey] = inMaterial;
        }
        else
        {
            sharedMaterials.Add(inKey,inMaterial);
        }
    }


}
