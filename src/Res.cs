/*
 * Wraps a Resources path in a struct that loads assets on demand. It returns either the stored
 * asset or a new instance when IsInstantiated is set. Strings convert implicitly to Res, and Res
 * converts implicitly to many Unity asset types. Each conversion calls Load<T> again, so nothing
 * is cached. Reses adds string extension methods that build a Res, plus a localization lookup.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public struct Res
{
    #region Members

    public string Path { get; set; }

    #endregion

    #region Constructors

    public Res(string resPath, bool isInstantiated = false)
    {
        Path = resPath;
        IsInstantiated = isInstantiated;
    }

    #endregion

    #region Properties
    public UnityEngine.Object Object
    {
        get
        {
            return Load<UnityEngine.Object>();
        }
    }
    private bool IsInstantiated { get; set; }

    #endregion

    #region Public Functions

    public Res Instantiate()
    {
        // Returns a copy on which every later Load clones the asset. The value it was called on is
        // unchanged, because Res is a struct.
        return new Res { Path = Path, IsInstantiated = true };
    }

    /// <summary>
    /// Only Instantiate UnityEngine.Object
    /// </summary>
    public T Instantiate<T>() where T : UnityEngine.Object
    {
        // Load<T> already clones when IsInstantiated is set, so in that case the result here is a
        // clone of that clone.
        return UnityEngine.Object.Instantiate(Load<T>());
    }

    public UnityEngine.Object Load()
    {
        return Load<UnityEngine.Object>();
    }
    public T Load<T>() where T : UnityEngine.Object
    {
        if (IsInstantiated)
        {
            // If Resources.Load finds nothing, Object.Instantiate gets null and throws. The
            // uninstantiated path returns null instead.
            return UnityEngine.Object.Instantiate(Resources.Load<T>(Path));
        }

        return Resources.Load<T>(Path);
    }
    #endregion

    public bool IsEmpty
    {
        get
        {
            // True for a null, empty or whitespace path, which includes a default Res.
            return string.IsNullOrWhiteSpace(Path);
        }
    }

    #region Overrides

    /// <summary>
    /// Lets string literals be assigned wherever a Res is expected, as in R and Theme.Load.
    /// IsInstantiated is false.
    /// </summary>
    public static implicit operator Res(string respath) { return new Res(respath); }

    /// <summary>
    /// Every conversion loads again; with IsInstantiated set, each use creates a new clone.
    /// </summary>
    public static implicit operator UnityEngine.Object(Res res) { return res.Load<UnityEngine.Object>(); }
    public static implicit operator GameObject(Res res) { return res.Load<GameObject>(); }
    public static implicit operator Transform(Res res) { return res.Load<Transform>(); }
    public static implicit operator Sprite(Res res) { return res.Load<Sprite>(); }
    public static implicit operator ParticleSystem(Res res) { return res.Load<ParticleSystem>(); }
    public static implicit operator Material(Res res) { return res.Load<Material>(); }
    public static implicit operator Texture(Res res) { return res.Load<Texture>(); }
    public static implicit operator Texture2D(Res res) { return res.Load<Texture2D>(); }

    public static implicit operator RuntimeAnimatorController(Res res) { return res.Load<RuntimeAnimatorController>(); }
    public static implicit operator Spine.Unity.SkeletonDataAsset(Res res) { return res.Load<Spine.Unity.SkeletonDataAsset>(); }
    public static implicit operator PhysicMaterial(Res res) { return res.Load<PhysicMaterial>(); }
    public static implicit operator TextAsset(Res res) { return res.Load<TextAsset>(); }
    public static implicit operator AudioClip(Res res) { return res.Load<AudioClip>(); }

    #endregion
}

public static class Reses
{
    public static Res Load(this string resPath)
    {
        // Only wraps the path; nothing is loaded until Load or a conversion is used.
        return new Res(resPath);
    }
    public static T Load<T>(this string resPath) where T : UnityEngine.Object
    {
        return new Res(resPath).Load<T>();
    }
    public static Res Instantiate(this string resPath)
    {
        return new Res(resPath).Instantiate();
    }
    public static T Instantiate<T>(this string resPath) where T : UnityEngine.Object
    {
        return new Res(resPath).Instantiate<T>();
    }

    public static string LocalString(this string key)
    {
        return Localization.Get(key);
    }
}
