// Stand-in for the game engine (UnityEngine): the Android Java bridge. There is no Android runtime here:
// every call is logged and returns the type's default.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T GetStatic<T>(string fieldName) { Debug.Log("AndroidJavaObject(" + className + ").GetStatic(" + fieldName + "): no Android runtime"); return default(T); }
        public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJavaObject(" + className + ")." + methodName + "(): no Android runtime"); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
