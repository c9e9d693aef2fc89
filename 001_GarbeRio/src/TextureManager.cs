/*
 * Acts as a lazily created singleton that survives scene loads, maps material names to
 * MaterialData entries, and loads textures and font text assets from Resources folders named after
 * a resolution. Instance instantiates a prefab whose Awake fills the map from a MaterialDataStore
 * and sets the resolution, so lookups work as soon as Instance returns. Each resolution enum value
 * becomes a "WIDTHxHEIGHT" folder string, and the one-argument loaders use the string stored by
 * the last SetResolution call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextureManager : MonoBehaviour
{
    public enum RESOLUTION
    {
        _320X480  = 1,
        _640X960  = 2,
        _768X1024 = 3
    }

    private static TextureManager _instance;
    /// <summary>
    /// Folder string such as "640x960", set by SetResolution; because it is static it outlives any
    /// one instance, and the one-argument LoadTexture and LoadFont read it.
    /// </summary>
    static string TextureResolution;
    static int screenWidth;
    static int screenHeight;
    public static RESOLUTION selectedResolution;
    /// <summary>
    /// Lookups strip " (Instance)" from the name before searching, so only plain material names can
    /// match a key here.
    /// </summary>
    private Dictionary<string, MaterialData> mData = new Dictionary<string, MaterialData>();
    static private RESOLUTION CurrentResolution = RESOLUTION._320X480;

    public static TextureManager Instance
    {
        get
        {
            if(_instance == null)
            {
                // Instantiate runs the prefab's Awake before it returns, so the map and resolution
                // are ready by the time GetComponent hands back the instance.
                GameObject textureManagerGameObject = (GameObject)GameObject.Instantiate(Resources.Load("Support/_TextureManager"));
                _instance = textureManagerGameObject.GetComponent<TextureManager>();
            }
            return _instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        MaterialDataStore materialDataStore = (MaterialDataStore)GameObject.Instantiate(Resources.Load("Support/MaterialDataStore"));

        foreach(MaterialData materialData in materialDataStore.list)
        {
            // Add throws on a duplicate material name, which stops Awake before InitResolution
            // runs.
            mData.Add(materialData.material, materialData);
        }

        InitResolution();

    }

    void OnApplicationQuit()
    {
        // Clearing the static reference keeps Instance from handing out a destroyed object.
        _instance = null;
        GameObject.Destroy(this.gameObject);
    }

    private void InitResolution()
    {
        int width = Screen.width;
        int height = Screen.height;

        SetResolution(RESOLUTION._640X960);
        
    }

    public static void SetResolution(RESOLUTION res)
    {
        GetResolution(res, out TextureResolution, out screenWidth, out screenHeight);
        CurrentResolution = res;
    }

    public static void GetResolution(RESOLUTION resolution, out string resolutionString, out int width, out int height)
    {
        GetResolution(resolution, out width, out height);
        // For example, _640X960 gives width 640, height 960 and the string "640x960".
        resolutionString = width + "x" + height;
    }

    public static void GetResolution(RESOLUTION resolution, out int width, out int height)
    {
        switch(resolution)
        {
            case RESOLUTION._320X480:
                width = 320;
                height = 480;
                break;

            case RESOLUTION._640X960:
                width = 640;
                height = 960;
                break;
            case RESOLUTION._768X1024:
                width = 640;
                height = 960;
                break;
            // Values outside the enum fall back to 320x480.
            default:
                width = 320;
                height = 480;
                break;
        }
    }

    public static string GetResolution(RESOLUTION resolution)
    {
        int width = 0;
        int height = 0;

        GetResolution(resolution, out width, out height);

        return width + "x" + height;
    }

    public bool IsResolution(RESOLUTION res)
    {
        if (res == CurrentResolution)
        {
            return true;
        }
        return false;
    }

    public void LoadTextureForGameObject(GameObject go)
    {
        Renderer renderer = go.GetComponent<Renderer>();

        // Only a material with no texture gets one; since sharedMaterial is changed, every
        // renderer using that material sees the new texture.
        if (renderer != null && renderer.sharedMaterial.mainTexture == null)
        {
            renderer.sharedMaterial.mainTexture = LoadTexture(renderer.sharedMaterial.name);
        }
    }

    public void LoadTextureForMaterial(Material material)
    {
        material.mainTexture = LoadTexture(material.name);
    }

    public Texture2D LoadTexture(string material)
    {
        return LoadTexture(material, TextureResolution);
    }

    public Texture2D LoadTexture(string material, RESOLUTION resolution)
    {
        string resolutionString = GetResolution(resolution);

        return LoadTexture(material, resolutionString);
    }

    public Texture2D LoadTexture(string material, string resolution)
    {
        // Unity names cloned materials with a " (Instance)" suffix; removing it lets a clone find
        // its original's entry.
        material = material.Replace(" (Instance)", string.Empty);
        
        Texture2D texture = null;
        MaterialData data = null;
        
        if(mData.TryGetValue(material, out data))
        {
            // With resolution "640x960" and fixedTexturePath "ui/font" the path is
            // "Textures/640x960/ui/font"; an unknown material or a missing asset yields null.
            string path = "Textures/" + resolution + "/" + data.fixedTexturePath;
            texture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
        }

        return texture;

    }

    public TextAsset LoadFont(string material)
    {
        return LoadFont(material, TextureResolution);
    }

    public TextAsset LoadFont(string material, RESOLUTION resolution)
    {
        string resolutionString = GetResolution(resolution);

        return LoadFont(material, resolutionString);
    }

    public TextAsset LoadFont(string material, string resolution)
    {
        material = material.Replace(" (Instance)", string.Empty);

        TextAsset textAsset = null;
        MaterialData data = null;

        if (mData.TryGetValue(material, out data))
        {
            string path = "Textures/" + resolution + "/" + data.fixedTexturePath;
            // This is the same path as the texture, but the type filter makes Resources.Load pick
            // the text asset stored there; otherwise the as cast yields null.
            textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        }

        return textAsset;

    }
}
