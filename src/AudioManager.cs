/*
 * Loads three sound effects from Resources when the object wakes, then plays any clip through the
 * single AudioSource it adds to the same object. Play depends on Awake having run first, because
 * the source is created there.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioClip SFX_ShowNeedChalices;
    public AudioClip SFX_RefillEnergy;
    public AudioClip SFX_PremiumPurchased;

    AudioSource m_source;

    void Awake()
    {
        m_source = gameObject.AddComponent<AudioSource>();
        SFX_ShowNeedChalices = Resources.Load<AudioClip>( "Audio/SFX_ShowNeedChalices" );
        SFX_RefillEnergy = Resources.Load<AudioClip>( "Audio/SFX_RefillEnergy" );
        SFX_PremiumPurchased = Resources.Load<AudioClip>( "Audio/SFX_PremiumPurchased" );
    }

    public void Play( AudioClip clip, float volume = 1f )
    {
        m_source.PlayOneShot( clip, volume );
    }
}
