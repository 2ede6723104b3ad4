using UnityEngine;

/// <summary> The live instance of a scene component, made on first use. </summary>
public static class Singleton<T> where T : MonoBehaviour, new()
{
    static T s_instance;

    public static bool Exists
    {
        get { return s_instance != null; }
    }

    public static T Instance
    {
        get
        {
            if( s_instance == null )
            {
                s_instance = new GameObject( typeof( T ).Name ).AddComponent<T>();
            }
            return s_instance;
        }
    }
}
