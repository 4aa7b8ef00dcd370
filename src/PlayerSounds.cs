/*
 * Exposes the run-sound AudioSource that the movement code switches on while running.
 */
using UnityEngine;

public class PlayerSounds : MonoBehaviour {
    public AudioSource Run;
}
