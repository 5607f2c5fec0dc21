using UnityEngine;

/// <summary>
/// Base of the scene singletons: instance finds the scene's object of type T, or creates one on
/// first use.
/// </summary>
public class SinglentonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
