// Stand-in for the DeltaDNA SDK's Singleton<T>: one shared instance of T, made on first use.
namespace DeltaDNA
{
    public class Singleton<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
