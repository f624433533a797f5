using System.Collections.Generic;
using UnityEngine;

namespace Pokemon
{
    // Random hero names for the new-game screen: for a boy (1) or a girl (0).
    public class RandomName : MonoBehaviour
    {
        [SerializeField]
        private List<string> boyNames = new List<string>();
        [SerializeField]
        private List<string> girlNames = new List<string>();

        public string GetRandomName(int gender)
        {
            List<string> names = gender == 1 ? boyNames : girlNames;
            return names[Random.Range(0, names.Count)];
        }
    }
}
