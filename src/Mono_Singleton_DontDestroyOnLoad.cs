using UnityEngine;

public class Mono_Singleton_DontDestroyOnLoad<T> : MonoBehaviour where T : Mono_Singleton_DontDestroyOnLoad<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                var go = GameObject.Find(typeof(T).Name);
                instance = go != null ? go.GetComponent<T>() : null;
            }
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}
