/*
 * Keeps one process-wide store of untyped values in named contexts, each a dictionary from keys to
 * objects, created on the first GetInstance call. SetData creates a context on its first write.
 * GetData reads without checks, so callers cast the object themselves and can use ContainsData to
 * guard against missing entries.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Context
{
    /// <summary> Named contexts of keyed data, such as the settings ("mdsettingsctx"). </summary>
    public class Context
    {
        static Context s_instance;

        readonly Dictionary<string, Dictionary<string, object>> m_contexts = new Dictionary<string, Dictionary<string, object>>();

        public static Context GetInstance()
        {
            if( s_instance == null )
            {
                s_instance = new Context();
            }
            return s_instance;
        }

        public bool ContainsData( string context, string key )
        {
            return m_contexts.ContainsKey( context ) && m_contexts[context].ContainsKey( key );
        }

        public object GetData( string context, string key )
        {
            // Throws KeyNotFoundException when either the context or the key is absent.
            return m_contexts[context][key];
        }

        public void SetData( string context, string key, object value )
        {
            if( !m_contexts.ContainsKey( context ) )
            {
                m_contexts[context] = new Dictionary<string, object>();
            }
            m_contexts[context][key] = value;
        }
    }
}
