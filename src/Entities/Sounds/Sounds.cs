/*
 * Keeps a static table of game sounds read from XML and plays them through an AudioSource.
 * Initialize must run before Play: it takes the mute setting from Cache and registers each snd
 * child. Play loads the clip by its path on every call and applies the shared volume.
 * MisslePrepare may start only while no source has been recorded for it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using Bravelio.Utils;

namespace Bravelio.Entities.Sounds
{
	public class Sounds
	{
		/// <summary>
		/// The source that started MisslePrepare; while it is set, further MisslePrepare requests
		/// are skipped.
		/// </summary>
		private static AudioSource annoyingAudioSource = null;

		private static Dictionary<Sound,SoundInfo> sounds = new Dictionary<Sound,SoundInfo>();
		private static bool mute_sounds = false;
		private static float volume = 0.5f;

		public static bool MuteSounds
		{
			get	{ return mute_sounds; }
			set	{ mute_sounds = value; }
		}

		public static float Volume
		{
			get	{ return volume; }
			set	{ volume = value; }
		}

        public static void Initialize( XmlNode inNode )
		{
			mute_sounds = Cache.Instance.MuteSounds;

            XmlParser.ParseXmlNode( inNode, "snd", initializeSound );
		}

		public static void Play( Bravelio.Entities.Sounds.Sounds.Sound inSound )
		{
			// Uses the main camera's AudioSource; if the camera has none, nothing plays.
			Play( inSound, Camera.mainCamera.audio );
		}

		public static void Play( Bravelio.Entities.Sounds.Sounds.Sound inSound, AudioSource audioSource )
		{
            // None and sounds missing from the table fall through to the warning. A registered
            // sound is ignored without a warning while sounds are muted.
            if( inSound != Sound.None && sounds.ContainsKey( inSound ) )
            {
                if( !mute_sounds )
				{
					if( annoyingAudioSource == null && inSound == Sound.MisslePrepare || 
						inSound != Sound.MisslePrepare )
					{
	                    AudioClip clip = ( Resources.Load( sounds[ inSound].Src ) as AudioClip );
						
	                    if( audioSource != null )
	                    {
	                        audioSource.clip = clip;
							audioSource.volume = volume;
	                        audioSource.Play();
	
							if( inSound == Sound.MisslePrepare )
							{
								annoyingAudioSource = audioSource;
							}
	                    }
					}
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning( "No sound: " + inSound );
            }
        }

		private static void initializeSound( XmlNode inNode )
		{
			SoundInfo info = new SoundInfo( inNode );

			// A later entry for a sound already in the table is dropped, so the first one in the
			// XML wins.
			if( !sounds.ContainsKey( info.Sound ) )
			{
				sounds.Add( info.Sound, info );
			}
		}

		/// <summary>
		/// Data stores these as integers (a unit animation's snd attribute is cast to this enum),
		/// so the numbers tie data to sounds.
		/// </summary>
		public enum Sound
		{
			None					= -1,
			RedAlert  				= 0,
			COD			 			= 1,
			JhikhadArmy 			= 2,
			Gunshot      			= 3,
			Sniper      			= 4,
			Machinegun      		= 5,
			Suicide      			= 6,
			Heavygun      			= 7,
			Tank      				= 8,
			RPGLaunch      			= 9,
			MissleLaunch     		= 10,
			MisslePrepare			= 12,
			Explode      			= 13,
			SpeedUp     			= 14,
			BarbwireDestroyed     	= 16,
			Gas      				= 17,
			PowerDown     			= 18,
			Flamethrower			= 19,
			Click					= 100,
			WhooshHit				= 101
		};
	}
}
