namespace TelmeVan.Utils
{
    /// <summary>
    /// The framework's log: hands on to Unity's console.
    /// </summary>
    public static class Debug
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}

// The framework's debugging and web namespaces: the game imports them, and uses nothing from them.
namespace TelmeVan.Debugging { }
namespace TelmeVan.Web { }
