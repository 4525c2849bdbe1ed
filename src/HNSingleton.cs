/// <summary>
/// Base of the game's plain singletons (PersonalInfo, ResourceLoader): Instance is made on first use.
/// </summary>
public class HNSingleton<T> where T : class, new()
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

    /// <summary>
    /// Drops the instance, so the next use of Instance starts afresh.
    /// </summary>
    public static void Reset()
    {
        instance = null;
    }
}
