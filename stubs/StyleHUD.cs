// Stand-in for the game's style meter: AddPoints is what the plug-in patches.
using System.Runtime.CompilerServices;
using UnityEngine;

public class StyleHUD : MonoBehaviour
{
    // Not inlined, so that the patch is seen by every caller.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddPoints(int points, string stat)
    {
    }
}
