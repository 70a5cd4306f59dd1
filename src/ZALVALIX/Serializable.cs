using System.IO;
using UnityEngine;

namespace ZALVALIX
{
    /// <summary>
    /// Saved data: instance is loaded from its JSON file in Application.persistentDataPath, or made new, and is
    /// saved when the application quits.
    /// </summary>
    public class Serializable<T> where T : Serializable<T>, new()
    {
        static T _instance;

        static string path => Path.Combine(Application.persistentDataPath, typeof(T).FullName + ".json");

        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = File.Exists(path) ? JsonUtility.FromJson<T>(File.ReadAllText(path)) : new T();
                    Application.quitting += Save;
                }

                return _instance;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(path, JsonUtility.ToJson(_instance));
            Application.quitting -= Save;
            _instance = null;
        }
    }
}
