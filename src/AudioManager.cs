using UnityEngine;

/// <summary>
/// Plays the menu sounds through the AudioSource on its object.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public AudioClip MenuBack;
	public AudioClip MenuForward;
	public AudioClip ShopUpgrade;

	static AudioManager s_Instance;

	void Awake()
	{
		s_Instance = this;
	}

	public static void PlayMenuBack()
	{
		Play(s_Instance.MenuBack);
	}

	public static void PlayMenuForward()
	{
		Play(s_Instance.MenuForward);
	}

	public static void PlayShopUpgrade()
	{
		Play(s_Instance.ShopUpgrade);
	}

	static void Play(AudioClip clip)
	{
		s_Instance.GetComponent<AudioSource>().PlayOneShot(clip);
	}
}
