/// <summary>
/// One shared instance of T for the whole app, made on first use.
/// </summary>
public static class SingletonStore<T> where T : new()
{
    private static T instance;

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
