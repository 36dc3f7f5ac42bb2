using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Scripts
{
    public interface IScriptContext
    {
        void SetParameter(string name, object value);
    }

    public interface IScriptEngine
    {
        /// <summary>
        /// Runs the script with the context's parameters and returns its completion value.
        /// </summary>
        object Run(IScriptContext context, string script);
    }

    /// <summary>
    /// The parameters that a script sees as globals.
    /// </summary>
    class ScriptContext : Dictionary<string, object>, IScriptContext
    {
        public void SetParameter(string name, object value)
        {
            this[name] = value;
        }
    }

    /// <summary>
    /// Runs JavaScript with Jint, each run in a new Jint engine.
    /// </summary>
    class JintScriptEngine : IScriptEngine
    {
        public object Run(IScriptContext context, string script)
        {
            Jint.Engine engine = new Jint.Engine();
            foreach (KeyValuePair<string, object> parameter in (ScriptContext)context)
            {
                engine.SetValue(parameter.Key, parameter.Value);
            }
            return engine.Evaluate(script).ToObject();
        }
    }

    public class ScriptEngineManager
    {
        public static ScriptEngineManager Manager { get; } = new ScriptEngineManager();

        private ConcurrentDictionary<string, IScriptEngine> _engines = new ConcurrentDictionary<string, IScriptEngine>();

        /// <summary>
        /// The engine of that name; a missing one is made when create is true, else null.
        /// </summary>
        public IScriptEngine GetScriptEngine(string name, bool create)
        {
            if (create)
            {
                return this._engines.GetOrAdd(name, key => new JintScriptEngine());
            }
            IScriptEngine engine;
            this._engines.TryGetValue(name, out engine);
            return engine;
        }

        public IScriptContext CreateContext()
        {
            return new ScriptContext();
        }
    }
}
