/*
 * Bit flags A to D, each a distinct power of two so they combine without overlap; for example, A|C
 * is 5 and B|D is 10.
 */
using System;

namespace QuaraVio.Core.Util
{
    [Flags]
    public enum ControlGroup
    {
        A = 1,
        B = 2,
        C = 4,
        D = 8
    }
}
