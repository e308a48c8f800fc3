/*
 * A component holding the race entries in a list, empty by default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CorgiRaceKit
{
    public class RaceList : MonoBehaviour
    {
        public List<RaceSetup> Race = new List<RaceSetup>();
    }
}
