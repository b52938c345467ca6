/// <summary>
/// One lazily created instance per type; OnCreate runs once, right after the constructor.
/// </summary>
public class Singleton<T> where T : Singleton<T>, new()
{
    static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new T();
                m_Instance.OnCreate();
            }
            return m_Instance;
        }
    }

    protected virtual void OnCreate()
    {
    }
}
