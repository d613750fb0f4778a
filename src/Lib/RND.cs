/*
 * Random coin flip: it logs the roll and returns true above 0.5.
 */
using UnityEngine;

namespace Lib
{
    public class RND
    {
        public static bool FlipCoin()
        {
            float f = UnityEngine.Random.value;
            Debug.Log(f);
            return f > .5;
        }
    }
}
