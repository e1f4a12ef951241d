/*
 * Picks the value for newly spawned items at random.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridSpawner : MonoBehaviour, IGridSpawnerEvents
    {
        
        public int GenerateNextNumber()
        {
            // The integer Range(1, 100) yields 1 to 99: 40 values give 2, 40 give 4 and the
            // remaining 19 give 8.
            var randomNumber = UnityEngine.Random.Range(1, 100);
            if (randomNumber <= 40)
                return 2;//40% 2
            if (randomNumber <= 80)
                return 4;//40% 4
            return 8;
        }
    }
}
