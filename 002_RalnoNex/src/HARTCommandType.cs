namespace RalnoNex
{
    /// <summary>
    /// The connection commands SetupHART passes to TestHART in the "Hart Connection Command" extra:
    /// 0 connects by short address, 11 by tag and 21 by long tag.
    /// </summary>
    public enum HARTCommandType
    {
        CommandZero = 0,
        CommandEleven = 11,
        CommandTwentyOne = 21
    }
}
