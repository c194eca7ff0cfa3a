// Stand-in for the engine's Java bridge: there is no device, so calls are logged and answer the default of their type.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("[AndroidJavaObject] new " + className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("[AndroidJavaObject] " + className + "." + methodName + "(" + args.Length + " args)");
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("[AndroidJavaObject] get " + className + "." + fieldName);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
