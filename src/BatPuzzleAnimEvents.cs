/*
 * Plays a bat flee or squeak sound that follows one of the bats' transforms, picked at random.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class BatPuzzleAnimEvents : MonoBehaviour 
{
    public Transform[] bats;
    
    private void PlayFleeSound()
    {
        // The integer Range excludes its upper bound, so whichBat is 0 or 1; with a single bat, a
        // roll of 1 plays nothing.
        int whichBat = UnityEngine.Random.Range(0, 2);
        if(whichBat < bats.Length)
            MasterAudio.PlaySound3DFollowTransform("cave_bat_flee", bats[whichBat]);
    }

    private void PlaySqueakSound()
    {
        int whichBat = UnityEngine.Random.Range(0, 2);
        if(whichBat < bats.Length)
            MasterAudio.PlaySound3DFollowTransform("cave_bat_squeak", bats[whichBat], 0.5f);
    }

}
