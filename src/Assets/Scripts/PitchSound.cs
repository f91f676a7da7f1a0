/*
 * On start, the script sets this object's AudioSource to a random pitch between pitchMin and
 * pitchMax, so repeated sounds vary.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class PitchSound : MonoBehaviour {
    private AudioSource audioSource;
    public float pitchMin = 0.85f;
    public float pitchMax = 1.15f;

    private void Start() {
        audioSource = GetComponent<AudioSource>();
        audioSource.pitch = Utils.RandomRange(pitchMin, pitchMax);
    }
}
