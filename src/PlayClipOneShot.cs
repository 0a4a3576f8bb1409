/*
 * Plays the serialized clip as a one-shot, using this object's AudioSource when none is assigned.
 */
using UnityEngine;

public class PlayClipOneShot : MonoBehaviour {

    [SerializeField]
    private AudioClip clip;

    [SerializeField]
    private AudioSource _audioSource;

	// Use this for initialization
	void Start () {
        if (_audioSource == null)
        {
            _audioSource = GetComponent<AudioSource>();
        }
	}
	
	public void Play()
    {
        _audioSource.PlayOneShot(clip);
    }
}
