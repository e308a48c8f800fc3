/*
 * One serializable race entry carrying only its challenge number.
 */
using System;

namespace CorgiRaceKit
{
    [Serializable]
    public class RaceSetup
    {
        public int Challenge_ID;
    }
}
