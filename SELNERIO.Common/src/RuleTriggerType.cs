/*
 * Trigger sources with explicit values 1 and 2, so zero matches neither member.
 */
using System;

namespace SELNERIO.Common
{
    public enum RuleTriggerType
    {
        DateTime = 1,
        ZWaveDevice = 2
    }
}
