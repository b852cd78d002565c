using System.Collections.Generic;

/// <summary>
/// The game's script state: GlobalContext holds its named global variables.
/// </summary>
public static class PosScript
{
    public static readonly Context GlobalContext = new Context();

    public class Context
    {
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        // An unset variable reads as the type's default.
        public T Get<T>(string name)
        {
            object value;
            return variables.TryGetValue(name, out value) ? (T)value : default(T);
        }

        public void Set(string name, object value)
        {
            variables[name] = value;
        }
    }
}
