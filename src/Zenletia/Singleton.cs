namespace Zenletia
{
    /// <summary>
    /// One lazily made instance of a plain (non-component) class.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = new T();
                return instance;
            }
        }
    }
}
