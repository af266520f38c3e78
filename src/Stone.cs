/*
 * Counts each Play call and fires an animator trigger only on the 1st and 5th calls
 * ("Interaction") and the 9th call ("Play"); every other call does nothing.
 */
using UnityEngine;

public class Stone : InteractionObj 
{
    private int playCount=0;

    public override void Play()
    {
        playCount++;
        switch (playCount)
        {
            case 1:
                anim.SetTrigger("Interaction");
                break;
            case 5:
                anim.SetTrigger("Interaction");
                break;
            case 9:
                anim.SetTrigger("Play");
                break;
        }
    }
}
