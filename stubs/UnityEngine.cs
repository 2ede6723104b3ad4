// Stand-in for the Unity engine (UnityEngine). Unity can't be had here: this holds only what the
// game's scripts call, so that they run on plain .NET. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        bool m_destroyed;

        //================================================
        public static void Destroy( Object obj )
        {
            // Takes effect at once, so the object equals null straight away; Unity destroys it
            // only after the current frame's updates.
            obj.m_destroyed = true;
            if( obj is GameObject go )
            {
                foreach( Component component in go.m_components )
                {
                    component.m_destroyed = true;
                }
            }
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==( Object a, Object b )
        {
            bool aIsNull = (object)a == null || a.m_destroyed;
            bool bIsNull = (object)b == null || b.m_destroyed;
            return ( aIsNull || bIsNull ) ? aIsNull == bIsNull : ReferenceEquals( a, b );
        }
        public static bool operator !=( Object a, Object b ) { return !( a == b ); }
        public override bool Equals( object other ) { return this == other as Object; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    //================================================
    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject() : this( "New Game Object" ) { }
        public GameObject( string name ) { this.name = name; }

        // Like the engine, runs the new component's Awake.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.name = name;
            component.gameObject = this;
            m_components.Add( component );
            Call( component, "Awake" );
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach( Component component in m_components )
            {
                if( component is T found ) { return found; }
            }
            return null;
        }

        /// <summary>
        /// Only sets the flag; Unity's SetActive also calls OnEnable or OnDisable on the
        /// components.
        /// </summary>
        public void SetActive( bool value ) { activeSelf = value; }

        // Calls the named method on every component of this object, as the engine does each frame.
        public void SendMessage( string methodName )
        {
            // A method that no component has is skipped silently; Unity's SendMessage logs an
            // error by default when no component receives the message.
            foreach( Component component in m_components.ToArray() )
            {
                Call( component, methodName );
            }
        }

        static void Call( Component component, string methodName )
        {
            MethodInfo method = component.GetType().GetMethod( methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes );
            if( method != null )
            {
                method.Invoke( component, BindingFlags.DoNotWrapExceptions, null, null, null );
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component { }

    //================================================
    public struct Color
    {
        public float r, g, b, a;
        public Color( float r, float g, float b, float a ) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }
    }

    //================================================
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log( object message ) { Write( LogType.Log, message ); }
        public static void LogFormat( string format, params object[] args ) { Write( LogType.Log, string.Format( format, args ) ); }
        public static void LogError( object message ) { Write( LogType.Error, message ); }
        public static void LogException( Exception exception ) { Write( LogType.Exception, exception ); }

        static void Write( LogType type, object message )
        {
            string text = message == null ? "Null" : message.ToString();
            ( type == LogType.Log ? Console.Out : Console.Error ).WriteLine( text );
            Application.logMessageReceived?.Invoke( text, string.Empty, type );
        }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        public delegate void LogCallback( string condition, string stackTrace, LogType type );
        public static LogCallback logMessageReceived;

        // The device decides the platform; a host or test may set it.
        public static RuntimePlatform platform = OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath = Path.Combine( Path.GetTempPath(), "persistent-data" );
    }

    //================================================
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public class Camera : MonoBehaviour
    {
        public float orthographicSize = 5f;

        // An orthographic camera at the origin: the screen's centre is world (0, 0).
        public Vector3 ScreenToWorldPoint( Vector3 position )
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            return new Vector3( ( position.x - Screen.width / 2f ) * unitsPerPixel, ( position.y - Screen.height / 2f ) * unitsPerPixel, position.z );
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : MonoBehaviour
    {
        public void PlayOneShot( AudioClip clip, float volumeScale ) { Debug.Log( "Sound: " + clip.name + " at " + volumeScale ); }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    //================================================
    public static class Resources
    {
        // Text comes from the files under the output's Resources folder. Art and sound aren't
        // shipped: they load as blank placeholders named as asked.
        public static T Load<T>( string path ) where T : Object, new()
        {
            // Never gives null for art or sound: a new blank object comes back for any path, where
            // Unity returns null when no asset is there.
            if( typeof( T ) != typeof( TextAsset ) )
            {
                return new T { name = Path.GetFileName( path ) };
            }

            string folder = Path.Combine( AppContext.BaseDirectory, "Resources", Path.GetDirectoryName( path ) );
            string[] files = Directory.Exists( folder ) ? Directory.GetFiles( folder, Path.GetFileName( path ) + ".*" ) : new string[0];
            if( files.Length == 0 )
            {
                return null;
            }
            return new TextAsset { name = Path.GetFileName( path ), text = File.ReadAllText( files[0] ) } as T;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>( string json ) { return JsonSerializer.Deserialize<T>( json, s_options ); }
        /// <summary>
        /// System.Text.Json also writes public properties, get-only ones included; Unity's
        /// JsonUtility writes serializable fields only, never properties.
        /// </summary>
        public static string ToJson( object obj ) { return JsonSerializer.Serialize( obj, obj.GetType(), s_options ); }
    }
}
