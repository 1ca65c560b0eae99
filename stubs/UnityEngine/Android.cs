// Stand-in for UnityEngine.AndroidJavaClass and AndroidJavaObject: there is no Java VM here, so each
// call is written to the log (a vibration shows as "Android: vibrator.vibrate(50)").
using System;
using System.Linq;

namespace UnityEngine {
    public class AndroidJavaObject : IDisposable {
        readonly string javaName;

        public AndroidJavaObject(string className, params object[] args) { javaName = className; }

        public void Call(string methodName, params object[] args) { Log(methodName, args); }

        public T Call<T>(string methodName, params object[] args) {
            Log(methodName, args);
            return Result<T>(args.Length > 0 ? args[0] + "" : methodName);
        }

        public T GetStatic<T>(string fieldName) { return Result<T>(fieldName); }

        public void Dispose() { }

        void Log(string methodName, object[] args) {
            Debug.Log("Android: " + javaName + "." + methodName + "(" + string.Join(", ", args.Select(a => a + "")) + ")");
        }

        // A Java object that the call returns stands in under the given name; other results are empty.
        static T Result<T>(string name) {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T) (object) new AndroidJavaObject(name);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
