/*
 * Orders priority levels by value from Idle at 0 up to RealTime at 5, with Unknown set apart at 6.
 */
namespace RemoteMaster
{
    internal enum PriorityClass
    {
        Idle = 0,
        BelowNormal = 1,
        Normal = 2,
        AboveNormal = 3,
        High = 4,
        RealTime = 5,
        Unknown = 6
    }
}
