// Stand-in for the Unity engine's Android bridge (AndroidJavaClass, AndroidJavaObject) and the
// device behind it, as far as SettingsPanel walks it: the activity's package manager lists the
// installed packages, which start empty (a test may install one).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static List<string> installedPackages = new List<string>();
        readonly object value;

        public AndroidJavaObject(object value) { this.value = value; }

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(fieldName);
        public T Get<T>(string fieldName) => (T)value;
        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getInstalledPackages": return (T)(object)new AndroidJavaObject(installedPackages);
                case "size": return (T)(object)installedPackages.Count;
                case "get": return (T)(object)new AndroidJavaObject(installedPackages[(int)args[0]]);
                default: return (T)(object)new AndroidJavaObject(methodName);
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
