/*
 * Enums for how an audio item picks its sub-items, and whether each sub-item is a clip or an item.
 */
using System;

public enum AudioPickSubItemMode
{
   Disabled = 0,
   Random = 1,
   RandomNotSameTwice = 2,
   Sequence = 3,
   SequenceWithRandomStart = 4,
   AllSimultaneously = 5,
   TwoSimultaneously = 6,
   StartLoopSequenceWithFirst = 7
}

public enum AudioSubItemType
{
   Clip = 0,
   Item = 1
}
