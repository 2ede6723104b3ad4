using System.Collections.Generic;

//================================================
/// <summary> A Dictionary that knows its name and the file that owns it, so that a missing key
/// says where to look. </summary>
public class UberDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public readonly string m_name;
    public readonly string m_file;

    public UberDictionary( string name, string file )
    {
        m_name = name;
        m_file = file;
    }

    public new TValue this[TKey key]
    {
        get
        {
            TValue value;
            if( !TryGetValue( key, out value ) )
            {
                throw new KeyNotFoundException( "Key '" + key + "' is not in " + m_name + " (" + m_file + ")" );
            }
            return value;
        }
        set { base[key] = value; }
    }
}
